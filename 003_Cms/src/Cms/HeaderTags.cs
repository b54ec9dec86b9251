/*
 * Renders a page's or template's header tags as an ordered list that can be edited. Each
 * HeaderControl from the data source gets its own list item holding a HeaderTag, followed by a
 * "commands" item with one add button per key in Tags. Adding or removing a tag first pushes the
 * values of the existing HeaderTags, then changes the data source's transaction and query, then
 * marks the control for rebinding. The Tag subclasses describe the base, meta and link elements
 * and their attributes, and each one builds its attribute set on first use.
 */
namespace Telerik.Cms.Web.UI
{
	using System;
using System.Collections;
using Norrinex.ORMapper.Base;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

	[ToolboxData("<{0}:HeaderTags runat=server></{0}:HeaderTags>")]
	public class HeaderTags : CompositeDataBoundControl
	{
		/// <summary>
		/// Built on first read of Tags; its keys are also the CommandName values of the add
		/// buttons.
		/// </summary>
		private Hashtable _tagsHash;

		private Repeater addTagCommands;
		
		/// <summary>
		/// Rebuilt by each CreateChildControls call and null before the first one, so DataBind,
		/// UpdateValues and Update work only after child controls exist.
		/// </summary>
		private List<HeaderTag> tags;

		/// <summary>
		/// Each constructor sets just one of parent and tmpParent; that one supplies the
		/// WebTransactionID and the source page or template.
		/// </summary>
		private PageProperties parent;
		
		private TemplatesProperties tmpParent;
		public HeaderTags(TemplatesProperties tmpParent)
		{
			this.tmpParent = tmpParent;
		}
		public HeaderTags(PageProperties parent)
		{
			this.parent = parent;
		}
		
		protected override HtmlTextWriterTag TagKey
		{
			get
			{
				return HtmlTextWriterTag.Ol;
			}
		}

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			// Assigning the default to CssClass, not only to the writer, keeps "tags" as the
			// property value for later renders.
			if ( string.IsNullOrEmpty(CssClass))
				CssClass = "tags";
			writer.AddAttribute(HtmlTextWriterAttribute.Class, CssClass);
		}

		/// <summary>
		/// Returns the number of data items. For example, three HeaderControls give HeaderTags with
		/// indexes 0, 1 and 2 and a return value of 3, and the commands item always comes after
		/// them.
		/// </summary>
		protected override int CreateChildControls(IEnumerable dataSource, bool dataBinding)
		{
			int num = 0;
			tags = new List<HeaderTag>();

			if ( dataSource != null )
			{
				IEnumerator enumerator = dataSource.GetEnumerator();
				while ( enumerator.MoveNext() ) 
				{
					HeaderControl dataItem = (HeaderControl)enumerator.Current;
					HtmlGenericControl listItemLiteral = new HtmlGenericControl("li");
					Controls.Add(listItemLiteral);
					// The running index given to each HeaderTag is the position RemoveAt later
					// uses against the data source's query.
					HeaderTag page = new HeaderTag(num, this);
					if ( parent != null )
						page.WebTransactionID = parent.WebTransactionID;
					else if ( tmpParent != null )
						page.WebTransactionID = tmpParent.WebTransactionID;
					// A one-element list binds each HeaderTag to only its own item.
					List<HeaderControl> lst = new List<HeaderControl>(1);
					lst.Add(dataItem);
					page.DataSource = lst;
					tags.Add(page);
					listItemLiteral.Controls.Add(page);
					++num;
				}
			}

			HtmlGenericControl li = new HtmlGenericControl("li");
			li.Attributes.Add("class","commands");
			Controls.Add(li);
			HtmlGenericControl span = new HtmlGenericControl("span");
			span.InnerText = Telerik.Cms.Resources.Messages.AddTag;
			li.Controls.Add(span);
			HtmlGenericControl ul = new HtmlGenericControl("ul");
			li.Controls.Add(ul);

			addTagCommands = new Repeater();
			addTagCommands.ID = "addTagCommands";
			addTagCommands.ItemTemplate = new TagButtonTemplate();
			addTagCommands.ItemCommand += new RepeaterCommandEventHandler(addTagCommands_ItemCommand);
			ul.Controls.Add(addTagCommands);
			// The repeater is bound only during data binding; when controls are recreated without
			// binding, it rebuilds its items from view state, and that keeps the button commands
			// working on postback.
			if ( dataBinding )
			{
				addTagCommands.DataSource = Tags.Keys;
				addTagCommands.DataBind();
			}
			return num;
		}

		/// <summary>
		/// e.CommandName is a Tags key, because btn_DataBinding sets each button's CommandName to
		/// its data item, which is a key.
		/// </summary>
		private void addTagCommands_ItemCommand(object sender, RepeaterCommandEventArgs e)
		{
			HeaderControls_WB ds = GetDataSource1();
			PageBase p;
			if ( tmpParent != null )
				p = tmpParent.GetSourceTemplate();
			else
				p = parent.GetSourcePage();
						
			Transaction tr = ds.Transaction.Transaction;
			// Existing edits are pushed before the query grows, so rebinding does not lose values
			// typed into the current tags.
			UpdateValues();
			// For example, the "meta" key gives a MetaTag, and its HeaderControl is created from
			// the HtmlMeta type and not from a name.
			HeaderControl hc = ((Tag)Tags[e.CommandName]).CreateHeaderControl();
			hc.Page = p;
			tr.Create(hc);
			ds.Query.Add(hc);
			RequiresDataBinding = true;
		}

		internal class TagButtonTemplate : ITemplate 
		{
			#region ITemplate Members
			void System.Web.UI.ITemplate.InstantiateIn(System.Web.UI.Control container)
			{
				HtmlGenericControl li = new HtmlGenericControl("li");
				container.Controls.Add(li);
				LinkButton btn = new LinkButton();
				btn.CssClass = "AddTag";
				btn.DataBinding += new EventHandler(btn_DataBinding);
				li.Controls.Add(btn);
			}

			private void btn_DataBinding(object sender, EventArgs e)
			{
				LinkButton btn = (LinkButton)sender;
				RepeaterItem item = (RepeaterItem)btn.NamingContainer;
				// The data item is one of the Tags keys, so the same string becomes both the
				// caption and the command.
				btn.Text = (string)item.DataItem;
				btn.CommandName = (string)item.DataItem;
			}
			#endregion
		}

		#region HeaderTag

		internal void RemoveAt(int index)
		{
			HeaderControls_WB ds = GetDataSource1();
			PageBase p;
			if ( parent != null )
				p = parent.GetSourcePage();
			else if ( tmpParent != null )
				p = tmpParent.GetSourceTemplate();
			Transaction tr = ds.Transaction.Transaction;
			UpdateValues();
			// Relies on the query's order matching the order in which CreateChildControls
			// enumerated the items.
			HeaderControl c = ((Collection<HeaderControl>)ds.Query)[index];
			tr.Delete(c);
			ds.Query.Remove(c);
			RequiresDataBinding = true;
		}

		public override void DataBind()
		{
			base.DataBind();
			// Each HeaderTag was given its own data source in CreateChildControls, so each one is
			// bound separately after the base binding.
			foreach ( HeaderTag tag in tags )
			{
				tag.DataBind();
			}
		}

		private void UpdateValues()
		{
			foreach ( HeaderTag tag in tags )
			{
				tag.UpdateValues();
			}
			RequiresDataBinding = true;
		}

		public Hashtable Tags
		{
			get 
			{
				if ( _tagsHash == null )
				{
					_tagsHash = new Hashtable();
					_tagsHash.Add("base", new BaseTag());
					_tagsHash.Add("meta", new MetaTag());
					_tagsHash.Add("link", new LinkTag());
				}
				return _tagsHash;
			}
		}

		private HeaderControl CreateHeaderControl(string tagName)
		{
			HeaderControl hc = new HeaderControl(tagName);
			return hc;
		}

		public void Update()
		{
			foreach ( HeaderTag tag in tags )
			{
				tag.Update();
			}
			RequiresDataBinding = true;
		}

		/// <summary>
		/// Uses the DataSourceID control when one is set and the DataSource property otherwise;
		/// either way the result must be a HeaderControls_WB or the cast throws.
		/// </summary>
		private HeaderControls_WB GetDataSource1() 
		{
			if ( IsBoundUsingDataSourceID )
				return (HeaderControls_WB)GetDataSource();
			else
				return (HeaderControls_WB)DataSource;
		}

		private void Refresh() 
		{
			RequiresDataBinding = true;
		}
		#endregion
	}

	#region Tags
	/// <summary>
	/// Attributes calls the subclass's AddAttributes only when the dictionary is first created.
	/// AddAttibute writes into that field, so it works only inside that call, and a repeated
	/// attribute name makes Dictionary.Add throw.
	/// </summary>
	abstract class Tag
	{
		private Dictionary<string, HeaderTagAttribute> attributes;

		public abstract string Name{get;}

		protected abstract void AddAttributes();

		public Dictionary<string, HeaderTagAttribute> Attributes
		{
			get
			{
				if ( attributes == null )
				{
					attributes = new Dictionary<string, HeaderTagAttribute>();
					AddAttributes();
				}
				return attributes;
			}
		}

		/// <summary>
		/// Creates the control by tag name; MetaTag and LinkTag override this to create it from a
		/// control type.
		/// </summary>
		public virtual HeaderControl CreateHeaderControl()
		{
			return new HeaderControl(Name);
		}

		protected void AddAttibute(HeaderTagAttribute attr)
		{
			attributes.Add(attr.Name, attr);
		}
	}

	class BaseTag : Tag
	{
		public override string Name
		{
			get{return "base";}
		}
		protected override void AddAttributes()
		{
			AddAttibute(new HeaderTagAttribute("href"));
			AddAttibute(new HeaderTagAttribute("target", "_blank", "_parent", "_self", "_top"));
		}
	}

	class MetaTag : Tag
	{
		public override string Name
		{
			get{return "meta";}
		}
		protected override void AddAttributes()
		{
			Dictionary<string, HeaderTagAttribute> attributes = new Dictionary<string, HeaderTagAttribute>();
			AddAttibute(new HeaderTagAttribute("name", "author", "description", "keywords", "generator", "revised"));
			AddAttibute(new HeaderTagAttribute("content"));
			AddAttibute(new HeaderTagAttribute("http-equiv","content-type","expires","refresh","set-cookie"));
			AddAttibute(new HeaderTagAttribute("scheme"));
		}

		/// <summary>
		/// return meta as <see cref="HeaderControl"/>
		/// </summary>
		public override HeaderControl CreateHeaderControl()
		{
			return new HeaderControl(typeof(HtmlMeta));
		}
	}

	class LinkTag : Tag
	{
		public override string Name
		{
			get{return "link";}
		}
		protected override void AddAttributes()
		{
			AddAttibute(new HeaderTagAttribute("type","text/css","text/javascript","image/gif"));
			AddAttibute(new HeaderTagAttribute("href"));
			AddAttibute(new HeaderTagAttribute("rel","alternate","appendix","bookmark","chapter","contents",
												"copyright","glossary","help","home","index","next","prev","section",
												"start","stylesheet","subsection"));
			AddAttibute(new HeaderTagAttribute("title"));
			AddAttibute(new HeaderTagAttribute("hreflang"));
			AddAttibute(new HeaderTagAttribute("charset"));
			AddAttibute(new HeaderTagAttribute("media","screen","tty","tv","projection","handheld","print","braille","aural","all"));
			AddAttibute(new HeaderTagAttribute("rev","alternate","appendix","bookmark","chapter","contents",
												"copyright","glossary","help","home","index","next","prev","section",
												"start","stylesheet","subsection"));
			AddAttibute(new HeaderTagAttribute("target","_blank","_parent","_self","_top"));
		}

		/// <summary>
		/// return link <see cref="HeaderControl"/>
		/// </summary>
		public override HeaderControl CreateHeaderControl()
		{
			return new HeaderControl(typeof(HtmlLink));
		}
	}
	#endregion
}
