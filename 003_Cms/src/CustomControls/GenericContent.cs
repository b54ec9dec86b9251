using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Security.Permissions;
using System.ComponentModel;

namespace Telerik.Cms.Web.UI
{
	/// <summary>
	/// GenericContent is a <see cref="Control"/> that can be used to render controls from all levels. 
	/// It api's are similar to these of <see cref="LiteralControl"/>
	/// </summary>
	public class GenericContent : LiteralControl
	{
		/// <summary>
		/// Gets or sets the content which should be rendered.
		/// </summary>
		[Browsable(false)]
		public string Content
		{
			get { return base.Text; }
			set { base.Text = value; }
		}

		/// <summary>
		/// Gets or sets the content which should be rendered.
		/// </summary>
		[Browsable(false)]
		public override string Text
		{
			get { return base.Text; }
			set { base.Text = value; }
		}

		/// <summary>
		/// Renders the control.
		/// </summary>
		/// <param name="writer">The writer.</param>
		public override void RenderControl(HtmlTextWriter writer)
		{
			if (this.DesignMode)
			{
				string org = @"
<div style=""background:red;color:yellow"">
	<strong>The control is deprecated!</strong>
Click <a allowDesignTime=""true"" target=""_blank"" href=""" + ResolveUrl("~/admin/upgrade.aspx") + @""">here</a> to convert all controls in this project to the newer version automatically.
</div>
";
				writer.Write(org);
			}

			base.RenderControl(writer);
		}
	}
}
