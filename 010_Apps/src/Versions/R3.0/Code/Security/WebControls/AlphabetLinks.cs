/*
 * Builds 27 link buttons, one showing resource text and one for each letter A to Z, and catches
 * their bubbled Letter commands to raise LetterCommand.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Security.WebControls
{
	/// <summary>
	/// Links "All", A .. Z: a click raises LetterCommand with the letter as the command argument.
	/// </summary>
	public class AlphabetLinks : CompositeControl
	{
		private static readonly object LetterCommandKey = new object();

		public event CommandEventHandler LetterCommand
		{
			add { Events.AddHandler(LetterCommandKey, value); }
			remove { Events.RemoveHandler(LetterCommandKey, value); }
		}

		protected override HtmlTextWriterTag TagKey
		{
			get { return HtmlTextWriterTag.Div; }
		}

		protected override void CreateChildControls()
		{
			Controls.Clear();
			AddLink(Resources.Messages.M0001);
			for (char c = 'A'; c <= 'Z'; c++)
				AddLink(c.ToString());
		}

		private void AddLink(string letter)
		{
			LinkButton link = new LinkButton();
			// The ID is "letter" plus the text, e.g. letterB; text longer than one character, like
			// the first link's, gets letterAll.
			link.ID = "letter" + (letter.Length == 1 ? letter : "All");
			link.Text = letter;
			link.CommandName = "Letter";
			link.CommandArgument = letter;
			link.CausesValidation = false;
			Controls.Add(link);
			Controls.Add(new LiteralControl(" "));
		}

		/// <summary>
		/// Commands from the links bubble up here. Returning true stops a Letter command from going
		/// further, while anything else passes up.
		/// </summary>
		protected override bool OnBubbleEvent(object source, EventArgs args)
		{
			CommandEventArgs e = args as CommandEventArgs;
			if (e == null || e.CommandName != "Letter")
				return false;
			CommandEventHandler handler = (CommandEventHandler)Events[LetterCommandKey];
			if (handler != null)
				handler(this, e);
			return true;
		}
	}
}
