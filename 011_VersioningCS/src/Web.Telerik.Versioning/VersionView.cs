/*
 * Server control that shows one version of an item, taking the item id and version number from the
 * request values sfvrsid and sfvrsver. Control state then keeps them, together with ProviderName,
 * across postbacks. CreateChildControls loads the version through a VersionManager and
 * instantiates ItemTemplate, or a default list. It then writes each data entry into the
 * ITextControl whose key matches the entry's Key, using ReadData to turn the value into text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telerik.Web.UI;
using System.Diagnostics.CodeAnalysis;

namespace Telerik.Versioning.WebControls
{
	/// <summary>
	/// <see cref="VersionView"/> control displays a particular version of a versioned item.
	/// </summary>
	[ToolboxData("<{0}:VersionView runat=\"server\"></{0}:VersionView>")]
	public class VersionView : CompositeControl
	{
		/// <summary>
		/// Builds one list item per data entry, each holding a LiteralControl whose ID is the entry
		/// key, so Fields can find it. It reads the owner's item, so it must run after GetItem has
		/// set it.
		/// </summary>
		private class DefaultTemplate : ITemplate
		{
			#region ITemplate Members

			public void InstantiateIn(Control container)
			{
				VersionView container_ = ((Container)container).Owner;

				HtmlGenericControl list = new HtmlGenericControl("ul");

				foreach (IVersionData dataItem in container_.item.Data)
				{
					HtmlGenericControl item = new HtmlGenericControl("li");
					list.Controls.Add(item);
					LiteralControl literal = new LiteralControl();
					literal.ID = dataItem.Key;
					item.Controls.Add(literal);
				}

				container.Controls.Add(list);
			}

			#endregion
		}

		private class Container : GenericContainer<VersionView>
		{
			/// <summary>
			/// Gets a dictionary of the required <see cref="ITextControl"/> controls collection.
			/// </summary>
			public Dictionary<string, Control> Fields
			{
				get
				{
					// Built once per container from every ITextControl in it; CreateChildControls
					// looks entries up here by data key.
					if (fields == null)
						fields = FindControls<ITextControl>();
					return fields;
				}
			}
			private Dictionary<string, Control> fields;

			public Container(VersionView owner) : base(owner) { }
		}

		private Guid itemId;
		private IVersionItem item;
		private int version;
		private string providerName;
		private ITemplate template;
		private Container container;
		private VersionManager manager;

		/// <summary>
		/// Gets or sets the name of version provider, which will be used.
		/// </summary>
		[Category("Data")]
		public string ProviderName
		{
			get { return providerName; }
			set { providerName = value; ChildControlsCreated = false; }
		}

		/// <summary>
		/// Gets or sets the item template.
		/// </summary>
		[TemplateContainer(typeof(VersionList), BindingDirection.TwoWay)]
		[PersistenceMode(PersistenceMode.InnerProperty), Browsable(false), DefaultValue(null)]
		public ITemplate ItemTemplate
		{
			get { return template; }
			set { template = value; }
		}

		protected override HtmlTextWriterTag TagKey
		{
			get { return HtmlTextWriterTag.Div; }
		}

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			base.AddAttributesToRender(writer);

			if (!string.IsNullOrEmpty(CssClass))
				writer.AddAttribute(HtmlTextWriterAttribute.Class, CssClass);
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			if (Page != null)
			{
				Page.RegisterRequiresControlState(this);

				var req = Page.Request;
				// new Guid and int.Parse throw on values they cannot parse. On postback,
				// LoadControlState runs after Init and overwrites what was read here.
				string id = req["sfvrsid"];

				if (!string.IsNullOrEmpty(id))
					itemId = new Guid(id);

				string ver = req["sfvrsver"];

				if (!string.IsNullOrEmpty(ver))
					version = int.Parse(ver);
			}
		}

		protected override object SaveControlState()
		{
			return new object[] { providerName, itemId, version };
		}

		protected override void LoadControlState(object savedState)
		{
			if (savedState != null)
			{
				object[] state = (object[])savedState;
				providerName = (string)state[0];
				itemId = (Guid)state[1];
				version = (int)state[2];
			}
		}

		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
		protected override void CreateChildControls()
		{
			Controls.Clear();
			// Without an item id or with version 0 the control renders no content and no lookup is
			// made.
			if (itemId == Guid.Empty || version == 0)
				return;

			container = new Container(this);

			if (manager == null || manager.Provider.Name != providerName)
				manager = new VersionManager(providerName);

			item = manager.GetItem(itemId, version);
			// A missing version leaves the control empty; the container is never added.
			if (item == null)
				return;

			if (template == null)
				template = new DefaultTemplate();

			template.InstantiateIn(container);

			foreach (var dataItem in item.Data)
			{
				Control field;
				
				// Entries without a matching control are skipped, and controls without a matching
				// entry keep their own text.
				if (container.Fields.TryGetValue(dataItem.Key, out field))
					((ITextControl)field).Text = ReadData(dataItem);
			}

			Controls.Add(container);
		}

		/// <summary>
		/// A null value becomes an empty string; anything else uses its ToString. Being virtual, it
		/// can be overridden to format values differently.
		/// </summary>
		protected virtual string ReadData(IVersionData data)
		{
			if (data.Data != null)
				return data.Data.ToString();
			else
				return string.Empty;
		}
	}
}
