/*
 * Renders a bulleted list of poll filters and hands the chosen filter to a ControlPanel, which
 * then lists the polls. The filters are "my polls", "all polls" and a collapsible date-range
 * panel. CreateChildControls builds the links, the date pickers, a validator and a Show button,
 * and keeps the pickers and validator in fields that the event handlers read later. Each handler
 * first resolves the panel through BindToPanel, then builds a PollsQueryFilter, assigns it to the
 * panel's FilterQuery and calls ListPolls. The date handler expands the picked range into one
 * filter date per day.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Collections;
using Telerik.WebControls;
using Telerik.Web.UI;
using Telerik.Polls.Resources;

namespace Telerik.Polls.WebControls
{
	/// <summary>
	/// Used as a filter for PollsList control
	/// </summary>
	public class PollsFilter : CompositeControl, IControlPanelCommand 
	{
        //*****************************
		//Declaration 
        private ControlPanel ctrlPnl;
        /// <summary>
        /// Created in CreateChildControls and read by both the validator and the Show handler, so
        /// those handlers rely on the child controls having been built.
        /// </summary>
        private RadDatePicker fromDate;
        private RadDatePicker toDate;
        /// <summary>
        /// Besides its own server check, the Show handler sets this validator invalid directly when
        /// the range is reversed.
        /// </summary>
        private CustomValidator validator;
        //*****************************

        #region Properties

		/// <summary>
		/// Gets or sets the ID of the ControlPanel
		/// </summary>
		[WebSysDescription("ControlPanelID")]
		[Category("Misc")]
		[DefaultValue("")]
		[Themeable(false)]
		public virtual string ControlPanelID
		{
			get
			{
				// ViewState holds null until the property is set, and the getter maps that to an
				// empty string.
				object obj = this.ViewState["ControlPanelID"];
				if (obj != null)
					return (string)obj;
				// An empty ID makes BindToPanel skip the lookup.
				return string.Empty;
			}
			set
			{
				this.ViewState["ControlPanelID"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the IContorlPanel object with which this filter is registered.
        /// </summary>
		public ControlPanel ControlPanel
		{
			get
			{
				return this.ctrlPnl;
			}
			set
			{
                // A panel assigned here is used as is, and BindToPanel never replaces it with a
                // lookup by ControlPanelID.
                this.ctrlPnl = value;
            }
        }
        #endregion

        //*****************************
        //Overriden methods
		protected override void CreateChildControls()
		{

			//Ul control
            HtmlGenericControl polLlist = new HtmlGenericControl("ul");
            Controls.Add(polLlist);

			//My Polls Link button
            HtmlGenericControl liMy = new HtmlGenericControl("li");
			polLlist.Controls.Add(liMy);

			LinkButton	linkMyPolls = new LinkButton();
			linkMyPolls.Text = Messages.MyPolls;
			linkMyPolls.CommandName="MyPolls";
            linkMyPolls.ToolTip = Messages.MyPollsToolTip;
			// Both links share Polls_Command, which switches on CommandName, so these strings must
			// match its case labels exactly.
			linkMyPolls.Command += new CommandEventHandler(Polls_Command);
			liMy.Controls.Add(linkMyPolls);

			//All Polls Link button
            HtmlGenericControl liAll = new HtmlGenericControl("li");
			polLlist.Controls.Add(liAll);

			LinkButton linkAllPolls = new LinkButton();
			linkAllPolls.Text = Messages.AllPolls;
			linkAllPolls.CommandName="AllPolls";
            linkAllPolls.ToolTip = Messages.AllPollsToolTip;
			linkAllPolls.Command += new CommandEventHandler(Polls_Command);
			liAll.Controls.Add(linkAllPolls);

			//Date Picker controls
            HtmlGenericControl liDatePickers = new HtmlGenericControl("li");
			polLlist.Controls.Add(liDatePickers);

            DropDownPanel dp = new DropDownPanel();
            dp.ID = "datesPanel";
            liDatePickers.Controls.Add(dp);
            // The date pickers start hidden inside the collapsed panel until the user expands it.
            dp.Collapsed = true;
            dp.Text = Messages.PostsForDate;

            HtmlGenericControl fromDateContainer = new HtmlGenericControl("div");
            dp.Controls.Add(fromDateContainer);

            FieldLabel fromLabel = new FieldLabel();
            fromLabel.ID = "fromDateLabel";
            fromDateContainer.Controls.Add(fromLabel);
			fromLabel.Text = Messages.FromDate;

			fromDate = new RadDatePicker();
            fromDate.Calendar.SkinsPath = "~/Admin/Common/Skins/Calendar";
            fromDate.Calendar.Skin = "Sitefinity";
            fromDate.ID = "fromDate";
            fromDateContainer.Controls.Add(fromDate);
            // The label is tied to the picker by its ID, so the ID must be set before this
            // assignment.
            fromLabel.TargetID = fromDate.ID;
            fromDate.Width = Unit.Pixel(150);


            HtmlGenericControl toDateContainer = new HtmlGenericControl("div");
            dp.Controls.Add(toDateContainer);

            FieldLabel toLabel = new FieldLabel();
            toLabel.ID = "toDateLabel";
            toDateContainer.Controls.Add(toLabel);
			toLabel.Text =  Messages.ToDate;

			toDate = new RadDatePicker();
            toDate.Calendar.SkinsPath = "~/Admin/Common/Skins/Calendar";
            toDate.Calendar.Skin = "Sitefinity";
            toDate.ID = "toDate";
            toDateContainer.Controls.Add(toDate);
            toLabel.TargetID = toDate.ID;
            toDate.Width = Unit.Pixel(150);

            validator = new CustomValidator();
            validator.ID = "validator1";
            // Only fromDate is named here, but the check in validator_ServerValidate compares both
            // pickers.
            validator.ControlToValidate = fromDate.ID;
            validator.ServerValidate += new ServerValidateEventHandler(validator_ServerValidate);
            validator.Display = ValidatorDisplay.Dynamic;
            validator.ErrorMessage = Messages.InvalidDatePeriod;
            dp.Controls.Add(validator);

            validator.ValidationGroup = "validateDate";


            //Button show
            Button showPollsByDate = new Button();
            showPollsByDate.CssClass = "btnShow";
			showPollsByDate.Text = Messages.Show;
            // With validation turned off, clicking Show does not run the validator, so
            // showPollsByDate_Command repeats the range check itself.
            showPollsByDate.CausesValidation = false;
            dp.Controls.Add(showPollsByDate);
			showPollsByDate.Command += new CommandEventHandler(showPollsByDate_Command);

            showPollsByDate.ValidationGroup = "validateDate";

        }

        private void validator_ServerValidate(object source, ServerValidateEventArgs args)
        {
            // A range passes when its end is on or after its start: a start on day 5 with an end
            // on day 3 fails, while equal dates pass.
            args.IsValid = toDate.SelectedDate >= fromDate.SelectedDate;
        }

		/// <summary>
		/// Used when user is clicking the button "Show" 
        /// </summary>
        private void showPollsByDate_Command(object sender, CommandEventArgs e)
		{
            if (toDate.SelectedDate >= fromDate.SelectedDate)
            {
                BindToPanel();
                PollsQueryFilter filterQuery = new PollsQueryFilter();

                ArrayList dates = new ArrayList();
                // Both dates are truncated to midnight, so span.Days counts whole calendar days
                // between them: a start on day 1 and an end on day 3 give 2.
                TimeSpan span = toDate.SelectedDate.Date.Subtract(fromDate.SelectedDate.Date);

                // If either picker is empty no dates are added, and the panel gets a filter with
                // an empty Dates list.
                if (!fromDate.IsEmpty && !toDate.IsEmpty)
                {
                    // The bound is inclusive, so the day-1-to-day-3 range yields three dates: days
                    // 1, 2 and 3.
                    for (int i = 0; i <= span.Days; ++i)
                    {
                        DateTime day = fromDate.SelectedDate.AddDays((double)i);
                        dates.Add(day.Date);
                    }
                }

                foreach (DateTime date in dates)
                    filterQuery.Dates.Add(date);

                ctrlPnl.FilterQuery = filterQuery;
                ctrlPnl.ListPolls();
            }
            else
            {
                // Marking the validator invalid makes its InvalidDatePeriod message show for the
                // reversed range, and no listing is requested.
                this.validator.IsValid = false;
            }
		}


		/// <summary>
		/// Used when user is clicking the links "MyPolls" or "AllPolls"
		/// </summary>
		private void Polls_Command(object sender, CommandEventArgs e)
		{
            PollsQueryFilter filterQuery = new PollsQueryFilter();
            BindToPanel();
			// A command name other than the two below leaves the panel's filter and listing
			// untouched, even though the panel has already been resolved.
			switch (e.CommandName)
			{
				case "MyPolls":
                    // Only "my polls" narrows the filter, by setting Owner to the current user's
                    // name. "All polls" passes the filter with nothing set.
                    filterQuery.Owner = Telerik.Security.SecurityHelper.GetCurrentUserName();
                    ctrlPnl.FilterQuery = filterQuery;
                    ctrlPnl.ListPolls();
					break;
				case "AllPolls":
                    ctrlPnl.FilterQuery = filterQuery;
                    ctrlPnl.ListPolls();
					break;
			}
		}

        private void BindToPanel()
        {
            // The lookup runs only while no panel is held and an ID is set. A found panel is
            // cached in the field, so later calls skip the search.
            if (this.ctrlPnl == null && this.ControlPanelID.Length > 0)
                this.ctrlPnl = (ControlPanel)Telerik.Web.UI.ControlHelper.FindControl(this, this.ControlPanelID);
        }
        //*****************************
    }
}
