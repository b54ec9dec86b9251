/*
 * Runs a polls admin panel as one div whose children are rebuilt for one of four modes: a poll
 * list with an optional welcome screen, an insert form, an edit form, or a single-poll view. The
 * current mode travels between requests in control state and the selected poll id in view state,
 * so CreateChildControls can rebuild the same screen on postback. Command handlers from the list,
 * the editor and the panel's buttons switch the mode and rebuild the children at once, and every
 * mode builder clears the old children first. Create and edit permissions decide whether the add
 * and edit links appear.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.WebControls;
using Telerik.Web.UI;
using Telerik.Security;
using Telerik.Security.WebControls;
using Telerik.Polls.Resources;
using System.Drawing.Design;

namespace Telerik.Polls.WebControls
{
    public class ControlPanel : CompositeControl, IControlPanel
    {
        /// <summary>
        /// Working copy of the selected poll id; the PollId property seeds view state from it on
        /// first read, and the builders copy view state back into it.
        /// </summary>
        Guid pollId;
        String title;
        String status;
        /// <summary>
        /// Persisted only through control state, and it selects which builder CreateChildControls
        /// runs.
        /// </summary>
        DisplayMode displayMode;
        /// <summary>
        /// The list, editor and pollBox references point at children of the most recently built
        /// mode and are set only when that mode is built.
        /// </summary>
        PollsList list;
        PollEditor editor;
        PollBox pollBox;
        /// <summary>
        /// Copied from the editor when it completes and handed to the next list that is built.
        /// </summary>
        Boolean isItemInserted = false;
        PollManager manager;
        /// <summary>
        /// Only createFirstPoll_Command sets this to true, and while true it keeps the welcome
        /// screen hidden even when there are no polls.
        /// </summary>
        Boolean showWelcomScreen;
        /// <summary>
        /// Set by the delete and editor-complete handlers and exposed as SuccessMessage.
        /// </summary>
        String message;

        public PollsQueryFilter FilterQuery
        {
            // Returns null when nothing was stored, and the list then receives null as its filter.
            get { return (PollsQueryFilter)ViewState["queryFilter"]; }
            set { ViewState["queryFilter"] = value; }
        }
        
        public String Title
        {
            get
            {
                // Title is assigned by the mode builders, so the children must exist before it is
                // read.
                EnsureChildControls();
                return title;
            }
        }
        
        public String SuccessMessage
        {
            get { return message; }
        }

        public String FailureMessage
        {
            get { return String.Empty; }
        }
        
        public String Status
        {
            get
            {
                EnsureChildControls();
                return status;
            }
        }

        PollsPermission GetPermission(Rights right)
        {
            // Any right other than Create, Edit or Delete maps to a permission for Rights.None.
            switch (right)
            {
                case Rights.Create: return new PollsPermission(Rights.Create);
                case Rights.Edit: return new PollsPermission(Rights.Edit);
                case Rights.Delete: return new PollsPermission(Rights.Delete);
                default: return new PollsPermission(Rights.None);
            }
        }

        PollManager Manager
        {
            get
            {
                // Lazily created once per control instance and reused by every later call.
                if (manager == null)
                {
                    manager = new PollManager();
                }
                return manager;
            }
        }

        Boolean IsItemInserted
        {
            get { return isItemInserted; }
            set { isItemInserted = value; }
        }

        public Guid PollId
        {
            get
            {
                // On first access the field value, Guid.Empty unless already set, is written into
                // view state, so later reads return that stored value until the setter replaces
                // it.
                if (ViewState["pollId"] == null)
                {
                    ViewState["pollId"] = pollId;
                }
                return (Guid)ViewState["pollId"];
            }
            set
            {
                ViewState["pollId"] = value;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Without this registration ASP.NET would not call SaveControlState and
            // LoadControlState, and the mode would reset to List on every postback.
            Page.RegisterRequiresControlState(this);
        }

        protected override Object SaveControlState()
        {
            // Only the display mode is saved, as the single element of the array that
            // LoadControlState reads back at index 0.
            Object[] controlState = new Object[]
		    {
			    displayMode
		    };
            return controlState;
        }

        public void ListPolls()
        {
            displayMode = DisplayMode.List;
            CreateListControls();
        }

        protected override void LoadControlState(Object savedState)
        {
            Object[] controlState = (Object[])savedState;
            displayMode = (DisplayMode)controlState[0];
        }

        /// <summary>
        /// The first member, List, is the default, so a fresh request with no saved state shows the
        /// list.
        /// </summary>
        enum DisplayMode : byte { List, Insert, Edit, View }

        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Div;
            }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // A class is chosen only when none is set; once assigned, later renders within this
            // instance keep it. For example, Edit or Insert gives "singleItem", and List or View
            // gives "allItems".
            if (String.IsNullOrEmpty(this.CssClass))
            {                
                if (displayMode == DisplayMode.Edit || displayMode == DisplayMode.Insert)
                    this.CssClass = "singleItem";
                else
                    this.CssClass = "allItems";
            }

            writer.AddAttribute(HtmlTextWriterAttribute.Class, this.CssClass);
        }

        protected override void CreateChildControls()
        {
            if (Page != null)
            {
                // A query string of addPoll=true forces the insert form whatever mode was
                // restored; any other value leaves the restored mode alone.
                if (!String.IsNullOrEmpty(Page.Request.QueryString["addPoll"]))
                {
                    if (Page.Request.QueryString["addPoll"] == "true")
                        displayMode = DisplayMode.Insert;
                }
            }  

            switch (displayMode)
            {
                case DisplayMode.List:
                    CreateListControls();
                    PollsQueryFilter filter = new PollsQueryFilter();
                    
                    // With zero polls and the flag false, the welcome screen shows and the list is
                    // hidden. With, say, three polls, the welcome controls are still added but
                    // invisible, and the list shows.
                    if (Manager.GetPolls(filter).Count == 0 && !showWelcomScreen)
                        CreateWelcomeScreen(true);
                    else 
                        CreateWelcomeScreen(false);

                    if (Manager.GetPolls(filter).Count == 0)
                        list.Visible = false;
                    else
                        list.Visible = true;
                    break;
                case DisplayMode.Insert:
                    CreateInsertControls();
                    break;
                case DisplayMode.Edit:
                    CreateEditControls();
                    break;
                case DisplayMode.View:
                    CreateViewControls();
                    break;
            }
        }

        private void CreateViewControls()
        {
            title = Messages.ViewPoll;
            // Mono keeps control state by registration order: the discarded view gives up its places
            Telerik.Web.UI.ControlHelper.ReleaseControlState(this);
            Controls.Clear();
            
            // CausesValidation is off on both links so they work even when the page holds invalid
            // input.
            LinkButton backButton = new LinkButton();
            backButton.ID = "backButton";
            backButton.Text = Messages.BackToAllPolls;
            backButton.CausesValidation = false;
            backButton.Command += new CommandEventHandler(back_Command);
            Controls.Add(backButton);

            // The edit link appears only if the edit permission check passes against the owner of
            // the displayed poll.
            if (GetPermission(Rights.Edit).CheckDemand(Manager.GetPollById(PollId).Owner))
            {
                Literal literal = new Literal();
                literal.ID = "literal";
                literal.Text = " " + Messages.Or + " ";
                Controls.Add(literal);

                LinkButton editButton = new LinkButton();
                editButton.ID = "editButton";
                editButton.Text = Messages.EditThisPoll;
                editButton.CausesValidation = false;
                editButton.Command += new CommandEventHandler(edit_Command);
                Controls.Add(editButton);
            }

            pollBox = new PollBox();
            pollBox.ID = "pollBox";
            pollBox.PollId = this.PollId;

            // The results box gets the same id, so voting and results refer to one poll.
            pollBox.ResultsBox.PollId = this.PollId;

            Controls.Add(pollBox);
        }

        private void back_Command(Object sender, CommandEventArgs e)
        {
            displayMode = DisplayMode.List;
            CreateListControls();
        }

        private void edit_Command(Object sender, CommandEventArgs e)
        {
            displayMode = DisplayMode.Edit;
            // The editor field exists only after CreateEditControls runs, so the owner and Edit
            // call must come after it.
            CreateEditControls();
            editor.PollOwner = Manager.GetPollById(PollId).Owner;
            editor.Edit(PollId);
        }


        private void CreateListControls()
        {
            title = Messages.ModuleTitle;
            Telerik.Web.UI.ControlHelper.ReleaseControlState(this);
            Controls.Clear();
            // Reading PollId both syncs the field and, on first access, pins the current field
            // value into view state.
            pollId = PollId;

            // The add link is rendered only for users who pass the create check.
            if (GetPermission(Rights.Create).CheckDemand())
            {
                HtmlGenericControl div = new HtmlGenericControl("div");
                div.Attributes.Add("class", "ToolsAll");
                Controls.Add(div);

                LinkButton addButton = new LinkButton();
                addButton.CssClass = "CmsButLeft new";
                addButton.ID = "addPolls";
                div.Controls.Add(addButton);
                addButton.Command += new CommandEventHandler(addPoll_Command);

                HtmlGenericControl strong = new HtmlGenericControl("strong");
                strong.Attributes.Add("class", "CmsButRight light");
                strong.InnerText = Messages.AddPolls;
                addButton.Controls.Add(strong);              
            }

            list = new PollsList();
            list.FilterQuery = this.FilterQuery;
            // Must be set before the list is used, so that a just-completed insert is reflected in
            // how the list shows itself.
            list.IsItemInserted = this.IsItemInserted;
            list.EditCommand += new GridCommandEventHandler(list_EditCommand);
            list.View += new GridCommandEventHandler(list_View);
            list.Delete += new EventHandler(list_Delete);
            Controls.Add(list);
        }

        void list_Delete(object sender, EventArgs e)
        {
            message = Messages.PollDeleteMessage;
        }

        private void CreateWelcomeScreen(Boolean visible)
        {
            // Every welcome element is always added and only toggled by Visible, so the control
            // tree has the same shape whichever branch chose the flag. These elements follow the
            // list in rendering order.
            HtmlGenericControl welcomeHeader = new HtmlGenericControl("h1");
            welcomeHeader.ID = "welcomeHeader";
            welcomeHeader.InnerText = Messages.WelcomeHeader;
            welcomeHeader.Visible = visible;
            Controls.Add(welcomeHeader);

            HtmlGenericControl welcomeText = new HtmlGenericControl("span");
            welcomeText.InnerText = Messages.WelcomeText;
            // The span is nested in the header, so it is shown or hidden with the header.
            welcomeHeader.Controls.Add(welcomeText);

            HtmlGenericControl whatIsPollHeader = new HtmlGenericControl("h2");
            whatIsPollHeader.ID = "whatIsPollHeader";
            whatIsPollHeader.InnerText = Messages.WhatIsPollHeader;
            whatIsPollHeader.Visible = visible;
            Controls.Add(whatIsPollHeader);

            HtmlGenericControl whatIsPollPar = new HtmlGenericControl("p");
            whatIsPollPar.ID = "whatIsPollPar";
            whatIsPollPar.InnerText = Messages.WhatIsPollPar;
            whatIsPollPar.Visible = visible;
            Controls.Add(whatIsPollPar);

            HtmlGenericControl createPollHeader = new HtmlGenericControl("h2");
            createPollHeader.ID = "createPollHeader";
            createPollHeader.Visible = visible;
            Controls.Add(createPollHeader);

            // The create link sits inside createPollHeader, so it appears only when that header is
            // visible and the create check passes.
            if (GetPermission(Rights.Create).CheckDemand())
            {
                LinkButton addButton = new LinkButton();
                addButton.Text = Messages.CreatePollHeader;
                createPollHeader.Controls.Add(addButton);
                addButton.Command += new CommandEventHandler(addPoll_Command);
            }

            HtmlGenericControl createPollPar = new HtmlGenericControl("p");
            createPollPar.ID = "createPollPar";
            createPollPar.InnerText = Messages.CreatePollPar;
            createPollPar.Visible = visible;
            Controls.Add(createPollPar);

            Image exampleImage = new Image();
            exampleImage.ImageUrl = this.Page.ClientScript.GetWebResourceUrl(GetType(), "Telerik.Polls.Resources.example.gif");
            Controls.Add(exampleImage);
            exampleImage.Visible = visible;
        }

        private void createFirstPoll_Command(Object sender, CommandEventArgs e)
        {
            showWelcomScreen = true;
            displayMode = DisplayMode.Insert;
            CreateInsertControls();
        }

        void list_View(Object source, GridCommandEventArgs e)
        {
            // GetItem maps the grid row index to a poll id, and storing it through PollId lets a
            // postback rebuild the view for the same poll.
            pollId = list.GetItem(e.Item.ItemIndex);
            this.PollId = pollId;
            displayMode = DisplayMode.View;
            CreateViewControls();
        }

        private void CreateInsertControls()
        {
            title = Messages.AddPolls;
            CreateEditor();
        }

        private void CreateEditControls()
        {
            title = Messages.EditPolls;
            CreateEditor();
        }

        void CreateEditor()
        {
            // Insert and edit share this builder. The fixed ID keeps the editor's naming the same
            // whichever mode created it.
            Telerik.Web.UI.ControlHelper.ReleaseControlState(this);
            Controls.Clear();
            pollId = PollId;

            editor = new PollEditor();
            editor.ID = "pollEditor";
            editor.Complete += new EventHandler(Editor_Complete);
            Controls.Add(editor);
        }

        private void list_EditCommand(Object source, GridCommandEventArgs e)
        {
            // Cancels the grid's own edit handling so that the panel's editor replaces the list.
            e.Canceled = true;
            pollId = list.GetItem(e.Item.ItemIndex);
            this.PollId = pollId;
            displayMode = DisplayMode.Edit;
            CreateEditControls();
            editor.PollOwner = Manager.GetPollById(pollId).Owner;
            editor.Edit(pollId);
        }

        private void Editor_Complete(Object sender, EventArgs e)
        {
            displayMode = DisplayMode.List;
            // Copied before CreateListControls because the new list reads IsItemInserted when it
            // is built.
            IsItemInserted = editor.IsItemInserted;
            CreateListControls();
            message = editor.Message;

            // The editor's own message takes priority; the generic saved text is used only for an
            // insert that returned no message.
            if (String.IsNullOrEmpty(message) && IsItemInserted)
                message = Messages.PollSavedMessage;
        }

        private void addPoll_Command(Object sender, CommandEventArgs e)
        {
            // Demands create permission again when the command arrives, in addition to the
            // CheckDemand that decided whether the button was rendered.
            GetPermission(Rights.Create).Demand();
            displayMode = DisplayMode.Insert;
            CreateInsertControls();
            editor.Insert();
        }
    }
}
