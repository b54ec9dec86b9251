using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Cms.Web.UI
{
	/// <summary>
	/// Public helper control for dynamically rendering exceptions
	/// </summary>
	[DefaultProperty("Text")]
	[ToolboxData("<{0}:ExceptionControl runat=server></{0}:ExceptionControl>")]
	public class ExceptionControl : WebControl
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="e">The exception that caused this control to be initialized.</param>
		public ExceptionControl(Exception e)
		{
			if (e == null)
				throw new ArgumentNullException("e");

			// Only the message text is kept across postbacks; the exception object itself is never
			// saved in control state.
			this.message = e.Message;
			this.exception = e;
		}

		private string message;
		private Exception exception;

		/// <summary>
		/// Gets the exception that caused this control to be initialized.
		/// </summary>
		public Exception Exception
		{
			get
			{
				return exception;
			}
		}

		/// <summary>
		/// OnInit event handler
		/// </summary>
		/// <param name="e">Supplicable EventArgs</param>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// Without this registration the page never calls SaveControlState or LoadControlState,
			// so the message would not survive a postback.
			if (this.Page != null)
				this.Page.RegisterRequiresControlState(this);
		}

		/// <summary>
		/// Loads the control state. See MSDN for more info.
		/// </summary>
		/// <param name="savedState">The saved state.</param>
		protected override void LoadControlState(object savedState)
		{
			object[] state = (object[])savedState;
			// Replaces the constructor's message with the one saved by SaveControlState, whose
			// first element is the message.
			message = (string)state[0];
		}

		/// <summary>
		/// Overrides the save control state method in order to support state persistence of the property values in control state. Sometimes the page is rendered without an exception present in the current page load, leading to a non-rendered exception control. This is not thet ase through postbacks.
		/// </summary>
		/// <returns>Object collection to save control state.</returns>
		protected override object SaveControlState()
		{
			return new object[] { message };
		}

		/// <summary>
		/// Renders the contents.
		/// </summary>
		/// <param name="output">The output.</param>
		protected override void RenderContents(HtmlTextWriter output)
		{
			// Encoded because exception messages may contain markup characters.
			output.Write(System.Web.HttpUtility.HtmlEncode(message));
		}
	}
}
