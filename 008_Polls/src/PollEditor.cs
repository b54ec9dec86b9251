/*
 * A web control for creating or editing a poll's title and its questions, and, for an existing
 * poll, for deleting it, resetting its vote counts or releasing its blocked IP addresses.
 * CreateChildControls first adds a web transaction control and a poll binder that refers to it by
 * ID. Manager, DataBind, Commit and Rollback all work through that one transaction. Callers use
 * Insert or Edit, which roll back pending work, load a poll into the binder and bind its
 * questions. The mode is kept in control state and decides the layout, the buttons and the
 * permission checks in OnPreRender and the command handlers, which raise Complete when they
 * finish.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telerik.Framework;
using Telerik.Web.UI;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Security.Principal;
using System.Security;
using Telerik.Polls.Resources;
using Telerik.Security;
using Telerik.WebControls;


namespace Telerik.Polls.WebControls
{
    [ToolboxData("<{0}:AddEditPoll runat=server></{0}:AddEditPoll>")]
    public class PollEditor : CompositeControl
    {      
        #region Fields
        /// <summary>
        /// Raised through OnComplete after the Update or Cancel command and after a poll is
        /// deleted.
        /// </summary>
        public event EventHandler Complete;

        /// <summary>
        /// Created lazily by the Manager property and tied to webTran's transaction.
        /// </summary>
        private PollManager manager;        
        /// <summary>
        /// Holds the current poll as Root; it finds its transaction through WebTransactionID.
        /// </summary>
        private Poll_WB pollBinder;             
        private Norrinex.ORMapper.WebBinding.WebTransaction webTran;
        /// <summary>
        /// Kept across postbacks by SaveControlState and LoadControlState; Insert and Edit set it,
        /// and Cancel resets it to Insert.
        /// </summary>
        private Modes mode;
        /// <summary>
        /// ok is only created when the create/edit permission check in CreateChildControls passes,
        /// so it can stay null.
        /// </summary>
        private LinkButton linkButton, ok;
        private TextBox txtTitle;
        private QuestionFields questions;
        private HtmlGenericControl okStrong;
        private RadAjaxPanel panel;
        private HtmlGenericControl statusDiv;

        /// <summary>
        /// CreateInfoDiv builds four pairs; FillStatusDiv gives text to the first three.
        /// </summary>
        private HtmlGenericControl[] dts = new HtmlGenericControl[4],
                                     dds = new HtmlGenericControl[4];
        private HtmlGenericControl ddOwner;
        /// <summary>
        /// Set to true by the Update command, whether the poll was new or edited.
        /// </summary>
        private bool isItemInserted;
        /// <summary>
        /// Only set when a poll is saved in Insert mode.
        /// </summary>
        private string message;
        private HtmlGenericControl helpDiv;
        /// <summary>
        /// Read only in CreateChildControls, so it affects which buttons appear only if set before
        /// the child controls are built.
        /// </summary>
        private string pollOwner;
        #endregion //Fields

        #region Properties

        [Themeable(false),
        WebSysDescription("D0000")
        ,CategoryAttribute("Data"),DefaultValue("")]
        public string ProviderName
        {
            get
            {
                // ViewState yields null when the value was never set, and that is returned as an
                // empty string.
                string s = (string)ViewState["ProviderName"];
                return s == null ? String.Empty : s;
            }
            set
            {
                ViewState["ProviderName"] = value;
            }
        }

        public string Message
        {
            get { return message; }
        }

        public PollManager Manager
        {
            get
            {
                // webTran is created in CreateChildControls, so the child controls must exist
                // before the manager can take its transaction.
                if (manager == null)
                {
                    EnsureChildControls();
                    manager = new PollManager(
                        ProviderName, webTran.Transaction);
                }
                return manager;
            }
        }

        public Poll Poll
        {
            get
            {
                // Building the child controls creates pollBinder, which both accessors use.
                EnsureChildControls();
                return pollBinder.Root;
            }
            set
            {
                EnsureChildControls();
                pollBinder.Root = value;
            }
        }

        public string PollOwner
        {
            set { pollOwner = value; }
        }

        private RadAjaxPanel AjaxPanel
        {
            get
            {
                if (panel == null)
                {
                    panel = new RadAjaxPanel();
                    // Points the panel's AjaxUrl at the raw URL of the current request; this needs
                    // Page to be set.
                    panel.AjaxUrl = this.Page.Request.RawUrl;
                }
                
                return panel;
            }
        }
        #endregion //Properties

        #region Methods
        /// <summary>
        /// Cancel rolls back whatever the transaction holds first. The new poll from the manager
        /// then becomes the binder's root, and DataBind joins it into the transaction.
        /// </summary>
        public void Insert()
        {
            Cancel();
            mode = Modes.Insert;
            this.Poll = Manager.CreatePoll();
            DataBind();
        }

        /// <summary>
        /// Same sequence as Insert, but it loads the stored poll with the given ID and switches to
        /// Edit mode.
        /// </summary>
        public void Edit(Guid pollID)
        {
            Cancel();
            mode = Modes.Edit;
            this.Poll = Manager.GetPollById(pollID);
            DataBind();
        }

        /// <summary>
        /// SortOrder is Count - 1, which is the last position when the new question already counts
        /// in Poll.Questions. With two existing questions Count is 3, so the new one gets 2.
        /// DataBind then re-sorts and rebinds the list.
        /// </summary>
        private void AddNewQuestion()
        {
            Question question = Manager.CreateQuestion();
            question.Poll = this.Poll;
            question.SortOrder = this.Poll.Questions.Count - 1;
            DataBind();
        }

        /// <summary>
        /// Does nothing until the child controls exist. Otherwise it discards the pending
        /// transaction work, clears the poll and returns to Insert mode.
        /// </summary>
        public void Cancel()
        {
            if (pollBinder != null)
            {
                webTran.Transaction.Rollback();
                this.Poll = null;
                mode = Modes.Insert;
            }
        }

        public bool IsItemInserted
        {
            get { return isItemInserted; }
            set { isItemInserted = value; }
        }

        /// <summary>
        /// Create, Edit and Delete each map to a permission for the same right; any other value
        /// maps to Rights.None.
        /// </summary>
        private PollsPermission GetPermission(Rights right)
        {
            switch (right)
            {
                case Rights.Create:
                    return new PollsPermission(Rights.Create);
                case Rights.Edit:
                    return new PollsPermission(Rights.Edit);
                case Rights.Delete:
                    return new PollsPermission(Rights.Delete);
                default:
                    return new PollsPermission(Rights.None);
            }
        }
        #endregion //Methods

        #region Protected methods
        /// <summary>
        /// Registering for control state makes the page call SaveControlState and LoadControlState.
        /// The embedded polls.js resource is added to the page's scripts.
        /// </summary>
        protected override void OnInit(EventArgs e)
        { 
            base.OnInit(e);
            if (Page != null)
            {
                Page.RegisterRequiresControlState(this);

                Page.ClientScript.RegisterClientScriptResource(
                   typeof(PollEditor),
                   "Telerik.Polls.Resources.polls.js");
            }
        }

        /// <summary>
        /// Only the mode is stored here.
        /// </summary>
        protected override object SaveControlState()
        {
            return mode;
        }

        /// <summary>
        /// The cast expects the value that SaveControlState returned.
        /// </summary>
        protected override void LoadControlState(object savedState)
        {
            mode = (Modes) savedState;
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        /// <summary>
        /// When CssClass is empty it becomes "wrapper"; only the class attribute is written here.
        /// </summary>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (String.IsNullOrEmpty(CssClass))
                this.CssClass = "wrapper";
            writer.AddAttribute(HtmlTextWriterAttribute.Class, this.CssClass);
        }

        /// <summary>
        /// The layout depends on mode and permissions. Edit mode adds the info div, the reset and
        /// release buttons and possibly delete, while Insert mode adds the help div.
        /// </summary>
        protected override void CreateChildControls()
        {         
            webTran = new Norrinex.ORMapper.WebBinding.WebTransaction();
            webTran.ID = "webTran1";
            Controls.Add(webTran);

            pollBinder = new Poll_WB();
            // The binder locates the transaction by this ID, so it must match the ID given to
            // webTran above.
            pollBinder.WebTransactionID = webTran.ID;
            this.Controls.Add(pollBinder);

            HtmlGenericControl main = new HtmlGenericControl("div");
            main.Attributes.Add("class", "ItemTools");
            this.Controls.Add(main);

            //linkButton and goback-div
            linkButton = new LinkButton();
            linkButton.CssClass = "actions back";
            linkButton.CausesValidation = false;
            linkButton.Command += new CommandEventHandler(this.Button_Command);
            linkButton.CommandName = "Cancel";
            main.Controls.Add(linkButton);

            // Info Div (on the left)
            if (mode == Modes.Edit)
                CreateInfoDiv();
            else if(mode == Modes.Insert)
                CreateHelpDiv();

            // main part
            HtmlGenericControl mainDiv = new HtmlGenericControl("div");
            mainDiv.Attributes.Add("class", "mainForm");         
            this.Controls.Add(mainDiv);

            // The first use of AjaxPanel creates the panel.
            mainDiv.Controls.Add(this.AjaxPanel);
            AjaxPanel.Attributes.Add("class", "dialog");

            HtmlGenericControl wrap = new HtmlGenericControl("h3");
            wrap.InnerText = Messages.PollDetails;
            AjaxPanel.Controls.Add(wrap);

            //add field set
            HtmlGenericControl fieldSet = new HtmlGenericControl("fieldset");
            AjaxPanel.Controls.Add(fieldSet);

            // add title/ poll info
            HtmlGenericControl ol = new HtmlGenericControl("ol");
            fieldSet.Controls.Add(ol);

            //li
            HtmlGenericControl liPollTitle = new HtmlGenericControl("li");
            ol.Controls.Add(liPollTitle);
           
            //controls
            FieldLabel flblTitle = new FieldLabel();
            flblTitle.Text = Messages.Title;          
            
            txtTitle = new TextBox();
            txtTitle.MaxLength = 200;
            // The validator's ControlToValidate and the label's TargetID both refer to this ID.
            txtTitle.ID = "pollTitle";

            RequiredFieldValidator rfvTitle = new RequiredFieldValidator();
            rfvTitle.ControlToValidate = "pollTitle";
            rfvTitle.ErrorMessage = Messages.EmptyPollTitle;
            rfvTitle.Display = ValidatorDisplay.Dynamic;
            rfvTitle.CssClass = "validator";
            // Only the ok button shares the pollContent group. The other buttons set
            // CausesValidation to false, so only saving requires a title.
            rfvTitle.ValidationGroup = "pollContent";
            
            flblTitle.TargetID = txtTitle.ID;

            //insert controls
            liPollTitle.Controls.Add(flblTitle);         
            liPollTitle.Controls.Add(txtTitle);
            // On postback the typed title is copied into Poll.Title before the command handlers
            // run.
            txtTitle.TextChanged += new EventHandler(txtTitle_TextChanged);
            liPollTitle.Controls.Add(rfvTitle);         

            HtmlGenericControl li = new HtmlGenericControl("li");
            li.Attributes.Add("class", "check");
            ol.Controls.Add(li);
            //end li

            // add the two buttons under the Poll title

            if (mode == Modes.Edit)
            {                
                HtmlGenericControl pollActions = new HtmlGenericControl("div");
                pollActions.Attributes.Add("class", "pollActions");                
                li.Controls.Add(pollActions);

                //resetCounters
                LinkButton resetCounters = new LinkButton();
                resetCounters.Attributes.Add("class", "CmsButLeft light first");
                resetCounters.CausesValidation = false;
                resetCounters.ToolTip = Messages.ResetVoteCountersToolTip;
                resetCounters.Command += new CommandEventHandler(this.resetCounters_Command);

                HtmlGenericControl strongResetCounters = new HtmlGenericControl("strong");
                strongResetCounters.Attributes.Add("class", "CmsButRight light");
                resetCounters.Controls.Add(strongResetCounters);
                strongResetCounters.InnerText = Messages.ResetVoteCounters;               

                //releaseBlockedIps
                LinkButton releaseBlockedIps = new LinkButton();
                releaseBlockedIps.Attributes.Add("class", "CmsButLeft light");
                releaseBlockedIps.CausesValidation = false;
                releaseBlockedIps.ToolTip = Messages.ReleaseBlockedIpsToolTip;
                releaseBlockedIps.Command += new CommandEventHandler(this.releaseBlockedIps_Command);

                HtmlGenericControl strongReleaseBlockedIps = new HtmlGenericControl("strong");
                strongReleaseBlockedIps.Attributes.Add("class", "CmsButRight light");                              
                releaseBlockedIps.Controls.Add(strongReleaseBlockedIps);
                strongReleaseBlockedIps.InnerText = Messages.ReleaseBlockedIps;

                // add to the pollActions div
                pollActions.Controls.Add(resetCounters);
                pollActions.Controls.Add(releaseBlockedIps);
            }
            // End of li content

            // Questions and Answers
            HtmlGenericControl bottomWrapDiv = new HtmlGenericControl("div");
            bottomWrapDiv.ID = "bottomWrapDiv";
            AjaxPanel.Controls.Add(bottomWrapDiv);
            bottomWrapDiv.Attributes.Add("class", "bottom");

            HtmlGenericControl bottomDiv = new HtmlGenericControl("div");
            bottomDiv.ID = "bottomDiv";
            bottomWrapDiv.Controls.Add(bottomDiv);        

            HtmlGenericControl qaInfo = new HtmlGenericControl("h3");
            qaInfo.InnerText = Messages.QuestionsAndAnswersLabel;
            AjaxPanel.Controls.Add(qaInfo);

            questions = new QuestionFields();            
            AjaxPanel.Controls.Add(questions);
            // The add-question link appears when the user holds Create or Edit, or holds Edit for
            // pollOwner when one is set. The same rule governs the save button below.
            if (GetPermission(Rights.Create).CheckDemand()
                    || GetPermission(Rights.Edit).CheckDemand()
                    || (!String.IsNullOrEmpty(pollOwner) && GetPermission(Rights.Edit).CheckDemand(pollOwner)))
            {

                LinkButton addQuestions = new LinkButton();
                addQuestions.Attributes.Add("class", "actions question");
                addQuestions.CausesValidation = false;
                addQuestions.Text = Messages.AddNewQuestion;
                addQuestions.Command += new CommandEventHandler(addQuestion_Command);
                AjaxPanel.Controls.Add(addQuestions);
            }
            //cancel link button
            LinkButton cancel = new LinkButton();
            cancel.CssClass = "cmscclcmd";
            cancel.Text = Messages.Cancel;
            cancel.Command += new CommandEventHandler(this.Button_Command);
            cancel.CommandName = "Cancel";
            cancel.CausesValidation = false;

            HtmlGenericControl buttonArea = new HtmlGenericControl("p");
            buttonArea.Attributes.Add("class", "button_area");
            mainDiv.Controls.Add(buttonArea);

            if (GetPermission(Rights.Create).CheckDemand()
                || GetPermission(Rights.Edit).CheckDemand()
                || (!String.IsNullOrEmpty(pollOwner) && GetPermission(Rights.Edit).CheckDemand(pollOwner)))
            {
                ok = new LinkButton();
                ok.CssClass = "CmsButLeft ok";
                ok.CommandName = "Update";
                ok.Command += new CommandEventHandler(this.Button_Command);
                ok.ValidationGroup = "pollContent";

                okStrong = new HtmlGenericControl("strong");
                okStrong.Attributes.Add("class", "CmsButRight light");
                ok.Controls.Add(okStrong);

                buttonArea.Controls.Add(ok);
            }
           
            
            //control toolbar (delete button and cancel)
            Literal l1 = new Literal();
            l1.Text = "<span class=\"cmsorlbl\">&nbsp;or&nbsp;</span>";

            // Delete is offered only in Edit mode, and only when the Delete demand passes without
            // an owner.
            if (mode == Modes.Edit && GetPermission(Rights.Delete).CheckDemand())
            {
                LinkButton onDelete = new LinkButton();
                onDelete.Command += new CommandEventHandler(this.Delete_Command);
                onDelete.CssClass = "CmsButLeft light";
                buttonArea.Controls.Add(onDelete);
                HtmlGenericControl strongDelete = new HtmlGenericControl("strong");
                strongDelete.Attributes.Add("class", "CmsButRight light");
                onDelete.Controls.Add(strongDelete);
                strongDelete.InnerText = Messages.DeletePoll;               
            }

            buttonArea.Controls.Add(l1);
            buttonArea.Controls.Add(cancel);

            // Binds the question list when a poll is already loaded.
            DataBind();

            // Names the client function to run after each ajax response; the info and help div
            // scripts also assign it to window.onload.
            AjaxPanel.ClientEvents.OnResponseEnd = "OnResponseEnd";
        }


        /// <summary>
        /// Registers a script that exposes the div's client ID as infoDivId. CreateInfoDiv uses the
        /// same type and key, and only one of the two runs per build.
        /// </summary>
        private void CreateHelpDiv()
        {
            helpDiv = new HtmlGenericControl("div");
            helpDiv.ID = "infoDivId";
            helpDiv.Attributes.Add("class", "info");
            Controls.Add(helpDiv);
            helpDiv.InnerHtml = Help.LeftDivHelp;
            if (Page != null)
                Page.ClientScript.RegisterClientScriptBlock(GetType(), "infoDivVariable",
                    "var infoDivId = '" + helpDiv.ClientID + "';window.onload = OnResponseEnd" , true);
        }
        
        private void CreateInfoDiv()
        {
            statusDiv = new HtmlGenericControl("div");
            statusDiv.ID = "infoDivId";
            statusDiv.Attributes.Add("class", "info");
            Controls.Add(statusDiv);

            if (Page != null)
                Page.ClientScript.RegisterClientScriptBlock(GetType(), "infoDivVariable",
                    "var infoDivId = '" + statusDiv.ClientID + "'; window.onload = OnResponseEnd;", true);

            HtmlGenericControl d1 = new HtmlGenericControl("h3");
            d1.InnerText = Messages.Info;
            statusDiv.Controls.Add(d1);

            HtmlGenericControl dl = new HtmlGenericControl("dl");
            statusDiv.Controls.Add(dl);

            HtmlGenericControl dtOwner = new HtmlGenericControl("dt");
            dtOwner.InnerText = Messages.Owner;
            dl.Controls.Add(dtOwner);

            ddOwner = new HtmlGenericControl("dd");
            dl.Controls.Add(ddOwner);

            // The pairs start out empty and are filled by FillStatusDiv during OnPreRender.
            for (int i = 0; i < 4; i++)
            {
                dts[i] = new HtmlGenericControl("dt");
                dl.Controls.Add(dts[i]);
                dds[i] = new HtmlGenericControl("dd");
                dl.Controls.Add(dds[i]);
            }

            statusDiv.Controls.Add(new LiteralControl(Help.LeftDivHelp));
        }

        private void txtTitle_TextChanged(object sender, EventArgs e)
        {
            Poll.Title = txtTitle.Text;            
        }

        /// <summary>
        /// Reloads the poll by ID and demands Delete against its owner; a SecurityException there
        /// stops before anything is deleted. The poll is then joined, deleted and committed, and
        /// Complete is raised.
        /// </summary>
        private void Delete_Command(Object sender, CommandEventArgs e)
        {
            Guid pollID = this.Poll.ID;
            Poll poll = Manager.GetPollById(pollID);
            GetPermission(Rights.Delete).Demand(poll.Owner);

            Manager.Transaction.Join(poll);

            poll.Delete();
            Manager.Transaction.Commit();
            OnComplete(EventArgs.Empty);
        }
        /// <summary>
        /// A failing demand throws here: Create in Insert mode, or Edit against the poll's owner in
        /// Edit mode. In Edit mode the textbox is refilled from the poll's title and the status
        /// list is filled.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            switch (mode)
            {
                case Modes.Insert:
                    GetPermission(Rights.Create).Demand();
                    linkButton.Text = Messages.Cancel;
                    okStrong.InnerText = Messages.SavePoll;
                    break;
                case Modes.Edit:
                    GetPermission(Rights.Edit).Demand(this.Poll.Owner);
                    linkButton.Text = Messages.BackToAllPolls;
                    okStrong.InnerText = Messages.SaveChanges;
                    txtTitle.Text = Poll.Title;
                    FillStatusDiv();
                    break;
            }       
        }

        /// <summary>
        /// Three labels are paired with values by index. Pair 0 gets InnerText, while pairs 1 and 2
        /// get literal controls. The date uses the "d" short-date format of the current culture.
        /// </summary>
        private void FillStatusDiv()
        {
            string[] labelTexts = {
                                      Messages.CreationDate,
                                      Messages.TotalOfVoters,
                                      Messages.TotalVotes
                                  };

            string[] ddTexts = { 
                                   Poll.CreationDate.ToString("d"), 
                                   Poll.VoterNumber.ToString(), 
                                   Poll.Votes.ToString() 
                               };

            for (int i = 0; i < 3; i++)
                if (i == 1 || i == 2)
                {
                    dts[i].Controls.Add(new LiteralControl(labelTexts[i]));                   
                    dds[i].Controls.Add(new LiteralControl(ddTexts[i]));
                }
                else
                {
                    dts[i].InnerText = labelTexts[i];
                    dds[i].InnerText = ddTexts[i];
                }
            ddOwner.InnerText = this.Poll.Owner;
        }

        /// <summary>
        /// Requires Edit rights against the poll's owner, removes the poll's stored IP addresses
        /// and rebinds.
        /// </summary>
        private void releaseBlockedIps_Command(Object sender, CommandEventArgs e)
        {
            if (Poll != null)
            {
                GetPermission(Rights.Edit).Demand(this.Poll.Owner);                
                this.Poll.DeleteIPAddresses();
                this.DataBind();
            }
        }

        /// <summary>
        /// Requires Edit rights against the poll's owner, resets the vote counts and rebinds the
        /// questions.
        /// </summary>
        private void resetCounters_Command(Object sender, CommandEventArgs e)
        {
            if (Poll != null)
            {
                GetPermission(Rights.Edit).Demand(this.Poll.Owner);
                this.Poll.ResetVotes();
                this.DataBind();
            }
        }

        /// <summary>
        /// With no poll loaded nothing happens. Otherwise the poll is joined into webTran's
        /// transaction and its questions are sorted by ascending SortOrder before being bound to
        /// the question list.
        /// </summary>
        public override void DataBind()
        {
            if (Poll != null )
            {
                Norrinex.ORMapper.Base.Transaction tran = webTran.Transaction;
                tran.Join(Poll);
                Poll.Questions.Sort("SortOrder", ListSortDirection.Ascending);               
                questions.DataSource = Poll.Questions;
                questions.DataBind();
            }
        }

        /// <summary>
        /// Create rights are tried first. On SecurityException it falls back to Edit against the
        /// poll's owner, and if that also fails the exception propagates and no question is added.
        /// </summary>
        private void addQuestion_Command(Object sender, CommandEventArgs e)
        {
            try
            {
                GetPermission(Rights.Create).Demand();
            }
            catch (SecurityException)
            {
                GetPermission(Rights.Edit).Demand(this.Poll.Owner);
            }

            AddNewQuestion();                                 
        }

        /// <summary>
        /// Update checks permissions with the same fallback, saves, and sets the inserted flag and
        /// message. Cancel rolls back. Complete is raised for either command name, or any other.
        /// </summary>
        private void Button_Command(Object sender, CommandEventArgs e)
        {

            switch (e.CommandName)
            {
                case "Update":
                    try
                    {
                        GetPermission(Rights.Create).Demand();
                    }
                    catch (SecurityException)
                    {
                        GetPermission(Rights.Edit).Demand(this.Poll.Owner);
                    }

                    UpdatePoll();
                    IsItemInserted = true;
                    if (mode == Modes.Insert)
                        message = Messages.PollAddedMessage;
                    break;

                case "Cancel":
                    Cancel();
                    break;
            }

            OnComplete(EventArgs.Empty);
        }

        /// <summary>
        /// The check is repeated here, so UpdatePoll enforces it on its own. The title is then
        /// copied from the textbox and the transaction is committed, including the poll that
        /// DataBind joined into it.
        /// </summary>
        private void UpdatePoll()
        {
            try
            {
                GetPermission(Rights.Create).Demand();
            }
            catch (SecurityException)
            {
                GetPermission(Rights.Edit).Demand(this.Poll.Owner);

            }

            Poll.Title = txtTitle.Text;
            webTran.Transaction.Commit();
        }

        /// <summary>
        /// Complete is raised only when a handler is attached.
        /// </summary>
        protected void OnComplete(EventArgs e)
        {
            if (Complete != null)
                Complete(this, e);
        }
        #endregion
    }
}
