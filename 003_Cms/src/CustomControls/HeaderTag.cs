/*
 * Renders one editable header tag as a table: a delete link plus a nested TagAttributes grid fed
 * from an HtmlAttributes_WB data source. During data binding it takes the first data item as a
 * HeaderControl and keeps its ID and tag name in control state. It then fills the data source with
 * attribute rows, either created fresh from the parent's tag definition or taken from the
 * control's stored attributes in ordinal order. Deletion is handed to the parent HeaderTags by
 * index, and saving to the TagAttributes child.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Cms.Resources;
using System.IO;
using System.ComponentModel;
using Telerik.Cms.Web.UI;

namespace Telerik.Cms.Web.UI
{
	public class HeaderTag : CompositeDataBoundControl
	{
		private HeaderTags parent;
		private TagAttributes attributes;
		private string tagName;
		private int index;
		private Guid controlID;

		/// <summary>
		///Gets or set the transaction ID that should be used when creating, editing
		/// </summary>
		[
		Themeable(false),
		Category("Data"),
		DefaultValue(""),
		WebSysDescription("WebTransactionID")
		]
		public virtual string WebTransactionID
		{
			get
			{
				// Returns an empty string when nothing was stored.
				object id = ViewState["WebTransactionID"];
				if (id != null)
					return (string)id;
				else
					return string.Empty;
			}
			set
			{
				ViewState["WebTransactionID"] = value;
			}
		}

		/// <summary>
		/// The index becomes the delete command argument; the parent owns the list of tags.
		/// </summary>
		public HeaderTag(int index, HeaderTags parent)
		{
			this.index = index;
			this.parent = parent;
		}

		public Guid ControlID
		{
			get
			{
				return controlID;
			}
		}

		internal Dictionary<string, HeaderTagAttribute> GetAttributes()
		{
			// Looks up the tag definition by tagName, which is set during binding or restored from
			// control state and is null before either.
			return ((Tag)parent.Tags[tagName]).Attributes;
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// Control state keeps controlID and tagName across postbacks even when view state is
			// disabled.
			if (this.Page != null)
				this.Page.RegisterRequiresControlState(this);
		}

		protected override object SaveControlState()
		{
			return new object[] { controlID, tagName };
		}

		protected override void LoadControlState(object savedState)
		{
			// The order must match SaveControlState: index 0 is the Guid, index 1 the tag name.
			object[] lArr = (object[])savedState;
			controlID = (Guid)lArr[0];
			tagName = (string)lArr[1];
		} 

		protected override HtmlTextWriterTag TagKey
		{
			get
			{
				return HtmlTextWriterTag.Table;
			}
		}

		protected override int CreateChildControls(System.Collections.IEnumerable dataSource, bool dataBinding)
		{
			// The result is 0 or 1, because only the first data item is used.
			int count = 0;
			HeaderControl control = null;

			if (dataSource != null)
			{
				System.Collections.IEnumerator enumer = dataSource.GetEnumerator();
				if (enumer.MoveNext())
				{
					count = 1;
					control = (HeaderControl)enumer.Current;
				}
			}

			HtmlAttributes_WB wb = new HtmlAttributes_WB();
			wb.ID = "htmlAttrWb";
			// Passes the transaction ID on so attribute rows are created in the same transaction.
			wb.WebTransactionID = WebTransactionID;

			Controls.Add(wb);

			HtmlGenericControl thead = new HtmlGenericControl("thead");

			Controls.Add(thead);

			HtmlGenericControl tr = new HtmlGenericControl("tr");
			thead.Controls.Add(tr);

			HtmlGenericControl th = new HtmlGenericControl("th");
			th.Attributes.Add("class", "tagName");
			th.InnerText = Messages.Tag;

			tr.Controls.Add(th);

			th = new HtmlGenericControl("th");
			th.InnerText = Messages.Attributes;

			tr.Controls.Add(th);

			HtmlGenericControl tbody = new HtmlGenericControl("tbody");

			Controls.Add(tbody);

			tr = new HtmlGenericControl("tr");

			tbody.Controls.Add(tr);

			HtmlGenericControl cell = new HtmlGenericControl("th");

			tr.Controls.Add(cell);

			HtmlGenericControl header = new HtmlGenericControl("h5");
			cell.Controls.Add(header);

			LinkButton btnRemove = new LinkButton();
			btnRemove.Text = Messages.DeleteTag;
			btnRemove.CommandName = "Delete";
			btnRemove.CssClass = "Delete";
			btnRemove.CommandArgument = index.ToString();
			btnRemove.Command += new CommandEventHandler(btnRemove_Command);

			cell.Controls.Add(btnRemove);

			HtmlGenericControl cell2 = new HtmlGenericControl("td");

			tr.Controls.Add(cell2);

			attributes = new TagAttributes(this);
			// The grid finds its data source by ID, which is why wb is added to Controls before
			// it.
			attributes.DataSourceID = wb.ID;

			cell2.Controls.Add(attributes);

			// The header text and attribute rows are filled only while data binding; when children
			// are recreated on postback the h5 stays empty.
			if (dataBinding && control != null)
			{
				HtmlControl applicableControl = (HtmlControl)control.LoadControl();

				controlID = control.ID;
				tagName = applicableControl.TagName;

				header.InnerText = applicableControl.TagName;

				wb.Query = new HtmlAttributes();

				if (((Norrinex.ORMapper.Base.IOdbClass)control).CurrentState == Norrinex.ORMapper.Base.OdbObjectStates.Transient && control.Attributes.Count == 0
					|| control.Attributes.Count == 0)
				{
					// Creates one HtmlAttribute per key of the tag definition, numbered in key
					// order (keys "name", "content" get ordinals 0 and 1), each created in wb's
					// transaction and added to its query.
					int i = 0;
					foreach (string key in GetAttributes().Keys)
					{
						HtmlAttribute item = new HtmlAttribute();

						item.Control = control;
						item.Name = key;
						item.Ordinal = i;

						wb.Transaction.Transaction.Create(item);

						wb.Query.Add(item);

						i++;
					}
				}
				else
				{
					// Sorting by Ordinal shows stored attributes in their saved order.
					control.Attributes_static.Sort("Ordinal", System.ComponentModel.ListSortDirection.Ascending);
					wb.Query.AddRange(control.Attributes_static);
				}
			}

			return count;
		}

		void btnRemove_Command(object sender, CommandEventArgs e)
		{
			// Reads back the index stored as the command argument and has the parent remove that
			// tag.
			parent.RemoveAt(int.Parse((string)e.CommandArgument));
		}

		internal void UpdateValues()
		{
			// attributes is assigned only in CreateChildControls, so child controls must exist
			// before this or Update is called.
			attributes.UpdateValues();
		}

		public void Update()
		{
			attributes.Update();
		}
	}
}
