// Stand-in for Telerik RadControls (Telerik.WebControls): RadDateInput and RadDatePicker, text boxes for
// a date. The picker renders an HTML date input (the browser shows its calendar), the date input a text
// input; the posted text is parsed into SelectedDate (DateTime.MinValue when empty).
using System;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	[ValidationProperty("Text")]
	public class RadDateInput : TextBox
	{
		internal virtual string InputType { get { return "text"; } }

		public DateTime SelectedDate
		{
			get
			{
				DateTime date;
				string text = Text.Trim();
				if (DateTime.TryParseExact(text, new[] { "yyyy-MM-dd", "yyyy-MM-dd HH:mm", "yyyy-MM-dd HH:mm:ss" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
					|| DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out date))
					return date;
				return DateTime.MinValue;
			}
			set { Text = Format(value); }
		}

		/// <summary>True when no date is entered.</summary>
		public bool IsEmpty { get { return SelectedDate == DateTime.MinValue; } }

		/// <summary>
		/// The formats are fixed here, while the library's date input formats its text through its
		/// DateFormat and DisplayDateFormat properties.
		/// </summary>
		internal virtual string Format(DateTime value)
		{
			if (value == DateTime.MinValue)
				return string.Empty;
			return value.ToString(value.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		}

		protected override void Render(HtmlTextWriter writer)
		{
			if (Page != null)
			{
				Page.VerifyRenderingInServerForm(this);
				Page.ClientScript.RegisterForEventValidation(UniqueID);
			}
			writer.AddAttribute(HtmlTextWriterAttribute.Type, InputType);
			writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
			writer.AddAttribute(HtmlTextWriterAttribute.Value, Text);
			if (ReadOnly)
				writer.AddAttribute(HtmlTextWriterAttribute.ReadOnly, "readonly");
			string css = CssClass;
			CssClass = (GetType().Name + " " + css).Trim();
			AddStyledAttributes(writer);
			CssClass = css;
			writer.RenderBeginTag(HtmlTextWriterTag.Input);
			writer.RenderEndTag();
		}

		private void AddStyledAttributes(HtmlTextWriter writer)
		{
			if (ID != null)
				writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
			if (!Enabled)
				writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
			if (!string.IsNullOrEmpty(ToolTip))
				writer.AddAttribute(HtmlTextWriterAttribute.Title, ToolTip);
			if (HasAttributes)
				Attributes.AddAttributes(writer);
			ControlStyle.AddAttributesToRender(writer, this);
		}
	}

	public class RadDatePicker : RadDateInput
	{
		private readonly RadCalendar calendar = new RadCalendar();

		/// <summary>The look of the picker's calendar.</summary>
		public RadCalendar Calendar { get { return calendar; } }

		internal override string InputType { get { return "date"; } }

		internal override string Format(DateTime value)
		{
			return value == DateTime.MinValue ? string.Empty : value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			RadHelper.RegisterSkin(this, calendar.SkinsPath, calendar.Skin);
		}
	}

	/// <summary>
	/// Only the skin name and path are kept here, for RegisterSkin; the library's RadCalendar is a
	/// full calendar control with its own rendering and settings.
	/// </summary>
	public class RadCalendar
	{
		public string Skin { get; set; }
		public string SkinsPath { get; set; }
	}
}
