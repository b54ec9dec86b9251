/*
 * Renders a poll as a div that holds either a voting form or a results box, and records votes
 * through a PollManager. CreateChildControls picks the branch: results appear when the visitor's
 * IP is still blocked and no redirect URL is set, or when view state says results were already
 * shown. Otherwise it builds one fieldset and one list control per question, optional validator
 * labels, a vote button and an optional vote total with a results link. Button_Click reads the
 * list controls and labels that CreateChildControls built, records the visitor IP through
 * CheckVisitorStatus, and then increments voter and answer counts. The lazily created manager is
 * shared by every method, and its transaction is committed after each step.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Telerik.Polls;
using Telerik.Web.UI;
using Telerik.WebControls;
using Telerik.Security;
using Telerik.Security.WebControls;
using Telerik.Polls.Resources;
using System.Web.UI.HtmlControls;
using System.Web.UI.Design;
using Telerik.Web.Design;

namespace Telerik.Polls.WebControls
{
    /// <summary>
    /// Designer metadata: the ToolboxData template is the markup inserted when the control is
    /// dropped on a page, with {0} replaced by the tag prefix.
    /// </summary>
    [
    System.ComponentModel.ToolboxItem(typeof(PollBoxToolboxItem)),
    ToolboxData("<{0}:PollBox runat=server></{0}:PollBox>"),
    DefaultProperty("PollId")
    ]
    public class PollBox : CompositeControl
    {
        /// <summary>
        /// Minutes that a recorded IP address blocks another vote. CheckVisitorStatus adds this
        /// value to the stored vote date.
        /// </summary>
        private int ipReleaseTimeOut = 120;
        private bool ipBlocking = true;
        private bool showTotalVotesPreview = true;
        private bool showTitle = true;
        private bool showResultsLink = true;
        private bool validation = true;
        /// <summary>
        /// Plain fields like this one are not stored in view state, so a value assigned in code
        /// must be assigned again on every request.
        /// </summary>
        private string buttonText = "Vote!";
        private string radioButtonListCssClass = "RadioButtonListCssClass";
        private string checkBoxListCssClass = "CheckBoxListCssClass";
        /// <summary>
        /// Empty means no redirect. In that case CreateChildControls shows the results box to an IP
        /// that is still blocked.
        /// </summary>
        private string redirectionURL = string.Empty;
        /// <summary>
        /// Composite format string; {0} receives poll.VoterNumber.
        /// </summary>
        private string totalVotersText = "Total of voters : {0}";

        /// <summary>
        /// Set only by the Manager property. CreateChildControls reads the field directly, but only
        /// after a Manager call has filled it.
        /// </summary>
        PollManager manager;

        RadAjaxPanel ajaxPanel;
        ResultsBox resultsBox;
        /// <summary>
        /// Parallel to listControls; both are indexed by the question's position after sorting.
        /// </summary>
        Label[] validatorLabels;
        ListControl[] listControls;
        /// <summary>
        /// Used only in design mode, in place of the Ajax panel.
        /// </summary>
        HtmlGenericControl notAjaxDiv;

        /// <summary>
        /// If the PollId is not set the controll wouldn't be showing.
        /// </summary>
        [
        WebEditor("Telerik.Polls.WebControls.PollBoxEditor, Telerik.Polls"),
        WebSysDescription("D0001"),
        Bindable(true),
        Category("Appearance")
        ]
        public Guid PollId
        {
            get
            {
                // ViewState returns null when the value was never set, so the result is Guid.Empty
                // and no voting form is built.
                Object id = ViewState["PollId"];
                return (id == null) ? Guid.Empty : (Guid)id;
            }
            set
            {
                ViewState["PollId"] = value;
            }
        }

        /// <summary>
        /// If the ProviderName is not set the controll will use the default provider for the Polls.
        /// </summary>
        [        
        ThemeableAttribute(false),
        WebSysDescription("D0000"),
        Category("Data"),
        DefaultValue("")
        ]        
        public String ProviderName
        {
            get
            {
                String providerName = (String)ViewState["ProviderName"];
                // An unset name comes back as an empty string, and that empty string is what the
                // Manager property passes to PollManager.
                return (providerName == null) ? string.Empty : providerName;
            }
            set
            {
                ViewState["ProviderName"] = value;
            }
        }

        /// <summary>
        /// Gets/Sets the ButtonText for the button that submits the Questions.
        /// </summary>
        [
        WebSysDescription("D0002"),
        Bindable(true),
        Category("Text"),
        DefaultValue("Vote!")
        ]
        public string ButtonText
        {
            get { return buttonText; }
            set { buttonText = value; }
        }

        /// <summary>
        /// If you want your users to be redirected somewhere after the vote, you can set the RedirctionURL
        /// </summary>
        [
        WebSysDescription("D0003"),
        Bindable(true),
        Category("General"),
        DefaultValue("")
        ]
        public string RedirectionURL
        {
            get { return redirectionURL; }
            set { redirectionURL = value; }
        }

        /// <summary>
        /// With this property you could block your visitor's ip address after voting, for a specific time
        /// set with the IPReleaseTimeOut property. If you set this property to false, the content will never
        /// be unvailable for the same ip address.
        /// </summary>
        [
        Bindable(true),
        Category("Security"),
        DefaultValue(true)
        ]
        public bool IPBlocking
        {
            get { return ipBlocking; }
            set { ipBlocking = value; }
        }

        /// <summary>
        /// If you set this property to true, after every vote user can see how many votes are allready made.
        /// </summary>
        [
        Bindable(true),
        Category("General"),
        DefaultValue(true)
        ]
        public bool ShowTotalVotesPreview
        {
            get { return showTotalVotesPreview; }
            set { showTotalVotesPreview = value; }
        }

        /// <summary>
        /// Sets the format of the message showed for total votes
        /// </summary>
        [
        Bindable(true),
        Category("Text"),
        DefaultValue("Total of voters : {0}")
        ]
        public string TotalVotersText
        {
            get { return totalVotersText; }
            set { totalVotersText = value; }
        }

        /// <summary>
        /// Set this property to false if you want to remove the Title from the control
        /// </summary>
        [
        Bindable(true),
        Category("General"),
        DefaultValue(true)
        ]
        public bool ShowTitle
        {
            get { return showTitle; }
            set { showTitle = value; }
        }

        /// <summary>
        /// If you enable the IPBlocking property, you can adjust for how long user will be blocked,
        /// after he voted.
        /// </summary>
        [
        Bindable(true),
        Category("Security"),
        DefaultValue(120)
        ]
        public int IPReleaseTimeOut
        {
            get { return ipReleaseTimeOut; }
            set { ipReleaseTimeOut = value; }
        }

        /// <summary>
        /// With this property you could load your own RadioButtonList's CssClass
        /// </summary>
        [
        Bindable(true),
        Category("Appearance"),
        DefaultValue("RadioButtonListCssClass")
        ]
        public string RadioButtonListCssClass
        {
            get { return radioButtonListCssClass; }
            set { radioButtonListCssClass = value; }
        }

        /// <summary>
        /// With this property you could load your own CheckBoxList's CssClass
        /// </summary>
        [
        Bindable(true),
        Category("Appearance"),
        DefaultValue("CheckBoxListCssClass")
        ]
        public string CheckBoxListCssClass
        {
            get { return checkBoxListCssClass; }
            set { checkBoxListCssClass = value; }
        }

        [
        PersistenceMode(PersistenceMode.InnerProperty),
        Browsable(true),
        NotifyParentProperty(true)
        ]
        public ResultsBox ResultsBox
        {
            // The box is created on first access and takes PollId at that moment; changing PollId
            // later does not reach an existing box.
            get
            {
                if (resultsBox == null)
                {
                    resultsBox = new ResultsBox();
                    resultsBox.PollId = PollId;
                }
                return resultsBox;
            }
            set
            {
                resultsBox = value;
            }
        }

        /// <summary>
        /// Has an effect only when ShowTotalVotesPreview is also true, because the link is built
        /// inside that branch.
        /// </summary>
        public bool ShowResultsLink
        {
            get { return showResultsLink; }
            set { showResultsLink = value; }
        }

        /// <summary>
        /// When false, no labels are created, validatorLabels keeps null entries, and Button_Click
        /// skips the check.
        /// </summary>
        public bool Validation
        {
            get { return validation; }
            set { validation = value; }
        }

        /// <summary>
        /// On first access this creates the container and adds it to Controls, so every child added
        /// through this property renders inside it. Design mode gets a plain div; at run time a
        /// RadAjaxPanel is used.
        /// </summary>
        Control AjaxPanel
        {
            get
            {
                if (this.DesignMode)
                {
                    if (notAjaxDiv == null)
                    {
                        notAjaxDiv = new HtmlGenericControl("div");
                        Controls.Add(notAjaxDiv);
                    }
                    return notAjaxDiv;
                }
                else
                {
                    if (ajaxPanel == null)
                    {
                        ajaxPanel = new RadAjaxPanel();
                        ajaxPanel.ID = "pollBoxAjaxPanel";
                        // Posts Ajax requests back to the URL of the current request, query string
                        // included.
                        ajaxPanel.AjaxUrl = Page.Request.RawUrl;
                        Controls.Add(ajaxPanel);
                    }
                    return ajaxPanel;
                }
            }
        }

        PollManager Manager
        {
            get
            {
                if (manager == null)
                {
                    // Created on first use with the current ProviderName, so the provider name
                    // must be set before any code touches Manager.
                    manager = new PollManager(ProviderName);
                }
                return manager;
            }
        }

        /// <summary>
        /// Kept in view state so that once results are shown, every later postback takes the
        /// results branch of CreateChildControls. It is false when never set.
        /// </summary>
        bool IsResultsBoxRendered
        {
            get 
            {
                Object isRendered = ViewState["isResultsBoxRendered"];
                return (isRendered != null) ? (bool)isRendered : false; 
            }
            set 
            {
                ViewState["isResultsBoxRendered"] = value;
            }
        }

        #region Rendering Procedures

        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Div;
            }
        }

        /// <summary>
        /// Writes only the class attribute. An empty CssClass is replaced with PollBox, and the
        /// control keeps that value.
        /// </summary>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (String.IsNullOrEmpty(this.CssClass))
                this.CssClass = "PollBox";

            writer.AddAttribute(HtmlTextWriterAttribute.Class, this.CssClass);
        }

        protected override void CreateChildControls()
        {
            // CheckVisitorStatus(false) only checks the IP and stores nothing. Example: an IP
            // voted 30 minutes ago, the timeout is 120 and no redirect is set, so the results box
            // is shown and the results view count rises by one.
            if ((CheckVisitorStatus(false) && String.IsNullOrEmpty(redirectionURL)) || IsResultsBoxRendered)
            {
                ShowResultsBox();
                Manager.IncrementResultsViews(PollId, 1);
                manager.Transaction.Commit();
            }
            else
                if (PollId != Guid.Empty && Manager.GetPollById(PollId) != null)
                {
                    // Reached only when PollId is set and the manager finds that poll. The poll is
                    // looked up again here to use it.
                    Poll poll = Manager.GetPollById(PollId);
                    
                    if (ShowTitle == true)
                    {
                        HtmlGenericControl pollTitle = new HtmlGenericControl("h4");
                        pollTitle.ID = "pollTitle";
                        pollTitle.InnerText = poll.Title;
                        AjaxPanel.Controls.Add(pollTitle);
                    }
                    
                    // Sorting first makes index i match the display order. Both arrays are sized
                    // to the question count.
                    poll.Questions.Sort("SortOrder", System.ComponentModel.ListSortDirection.Ascending);
                    validatorLabels = new Label[poll.Questions.Count];
                    listControls = new ListControl[poll.Questions.Count];

                    int i = 0;
                    foreach (Question question in poll.Questions)
                    {
                        HtmlGenericControl fieldSet = new HtmlGenericControl("fieldset");                        
                        // The index suffix keeps the IDs of the generated elements unique among
                        // the children.
                        fieldSet.ID = "questionField" + i.ToString();
                        AjaxPanel.Controls.Add(fieldSet);
                        
                        HtmlGenericControl questionText = new HtmlGenericControl("h5");
                        questionText.ID = "questionText" + i.ToString();
                        questionText.InnerText = question.Text;
                        fieldSet.Controls.Add(questionText);

                        listControls[i] = null;

                        // Checkbox and RadioButton lists use Flow layout, which renders items
                        // without a wrapping table. A drop-down needs no layout setting.
                        switch (question.Layout)
                        {
                            case QuestionLayout.Checkbox:
                                listControls[i] = new CheckBoxList();
                                ((CheckBoxList)listControls[i]).RepeatLayout = RepeatLayout.Flow;
                                break;
                            case QuestionLayout.DropDownList:
                                listControls[i] = new DropDownList();
                                break;
                            case QuestionLayout.RadioButton:
                                listControls[i] = new RadioButtonList();
                                ((RadioButtonList)listControls[i]).RepeatLayout = RepeatLayout.Flow;
                                break;
                        }

                        // Using the question's ID gives the control the same ID on every request,
                        // so posted selections bind back to it while the question set is
                        // unchanged.
                        listControls[i].ID = question.ID.ToString();
                        fieldSet.Controls.Add(listControls[i]);
                        listControls[i].SelectedIndexChanged += new EventHandler(List_SelectedIndexChanged);

                        // Answers are shown by SortOrder. Each item's value is the answer ID as a
                        // string, which Button_Click parses back with new Guid.
                        question.Answers.Sort("SortOrder", System.ComponentModel.ListSortDirection.Ascending);
                        listControls[i].DataSource = question.Answers;
                        listControls[i].DataTextField = "Text";
                        listControls[i].DataValueField = "ID";
                        listControls[i].DataBind();
                        // radio buttons and check boxes write their text as it is
                        if (!(listControls[i] is DropDownList))
                            foreach (ListItem answerItem in listControls[i].Items)
                                answerItem.Text = HttpUtility.HtmlEncode(answerItem.Text);
                        
                        // Each label is added to the panel after its question's fieldset, not
                        // inside it, and stays hidden until Button_Click finds that question
                        // unanswered.
                        if (Validation == true)
                        {
                            validatorLabels[i] = new Label();
                            validatorLabels[i].ID = "validator" + i.ToString();
                            validatorLabels[i].Text = Messages.PollBoxValidation;
                            validatorLabels[i].Visible = false;
                            validatorLabels[i].Attributes.Add("class", "validator");
                            AjaxPanel.Controls.Add(validatorLabels[i]);
                        }
                        i++;
                    }

                    // The only submit control in the form; its click runs validation and counting
                    // in Button_Click.
                    Button button = new Button();
                    button.ID = "voteButton";
                    button.Attributes.Add("class", "button");
                    button.Text = ButtonText;
                    button.Click += new EventHandler(Button_Click);
                    AjaxPanel.Controls.Add(button);

                    // The total and the results link are both built only inside this branch.
                    if (ShowTotalVotesPreview == true)
                    {
                        Literal literal = new Literal();
                        literal.ID = "literal";
                        literal.Text = "<br />";
                        AjaxPanel.Controls.Add(literal);

                        HtmlGenericControl voteInfo = new HtmlGenericControl("span");
                        voteInfo.ID = "voteInfo";
                        // Example: with the default text and VoterNumber 15, the span shows "Total
                        // of voters : 15". InnerText is HTML-encoded on render.
                        voteInfo.InnerText = string.Format(TotalVotersText, poll.VoterNumber);
                        AjaxPanel.Controls.Add(voteInfo);

                        if (ShowResultsLink == true)
                        {
                            LinkButton resultsLink = new LinkButton();
                            resultsLink.ID = "resultsLink";
                            resultsLink.Attributes.Add("class", "results");
                            resultsLink.Text = Messages.Results;
                            // Lets the results link post back without triggering page validators.
                            resultsLink.CausesValidation = false;
                            resultsLink.Command += new CommandEventHandler(resultsLink_Command);
                            AjaxPanel.Controls.Add(resultsLink);
                        }
                    }
                }
        }

        private void resultsLink_Command(object sender, CommandEventArgs e)
        {
            // Besides replacing the form, this sets the view-state flag, so later requests take
            // the results branch and count a results view.
            ShowResultsBox();
        }               

        void Button_Click(object sender, EventArgs e)
        {
            // Walks the labels and list controls by the same index and checks every question
            // before returning. All unanswered questions are marked at once, and labels for
            // answered ones are hidden again.
            if (Validation == true)
            {
                int validatorCounter = 0;
                bool containError = false;
                foreach (Label label in validatorLabels)
                {
                    if (listControls[validatorCounter].SelectedItem == null)
                    {
                        label.Visible = true;
                        containError = true;
                    }
                    else
                        label.Visible = false;

                    validatorCounter++;
                }
                if (containError == true)
                    return;
            }

            // True means the IP voted within the timeout, so nothing is counted. When it returns
            // false, the call has also recorded the IP with the current time.
            if (CheckVisitorStatus(true))
                return;
            // Counted once per vote, however many answers are selected.
            Manager.IncrementVoterCount(PollId, 1);

            // Passing false leaves the response running, so the commit and the answer counting
            // below still happen after the redirect is issued.
            if (!String.IsNullOrEmpty(RedirectionURL))
                this.Context.Response.Redirect(RedirectionURL, false);
            else
            {
                ShowResultsBox();
            }
            // Commits the IP record and the voter count before any answer is counted.
            Manager.Transaction.Commit();

            // A CheckBoxList counts every checked item. Drop-down and radio lists count only their
            // single SelectedValue, and are skipped when nothing is selected. Each control's
            // increments are committed before moving to the next one.
            foreach (ListControl listControl in listControls)
            {
                if (listControl is CheckBoxList)
                {
                    CheckBoxList cb = (CheckBoxList)listControl;
                    foreach (ListItem li in cb.Items)
                    {
                        if (li.Selected == true)
                            Manager.IncrementAnswerCount(new Guid(li.Value), 1);
                    }
                }
                else
                {
                    ListControl lc = listControl;
                    if (!String.IsNullOrEmpty(lc.SelectedValue))
                        Manager.IncrementAnswerCount(new Guid(lc.SelectedValue), 1);
                }
                Manager.Transaction.Commit();
            }
        }

        /// <summary>
        /// Clearing the panel removes the title, fieldsets, labels and button, so only the results
        /// box renders inside the panel.
        /// </summary>
        private void ShowResultsBox()
        {
            AjaxPanel.Controls.Clear();
            AjaxPanel.Controls.Add(this.ResultsBox);
            IsResultsBoxRendered = true;            
        }

        /// <summary>
        /// Returns true only when IP blocking is on and the visitor's IP has a record younger than
        /// IPReleaseTimeOut minutes. With storeStatus set, an expired or missing record is replaced
        /// by a new one dated now. With blocking off, it returns false and stores nothing.
        /// </summary>
        private bool CheckVisitorStatus(bool storeStatus)
        {
            bool returnStatus = false;
            if (ipBlocking == true)
            {
                bool ipisMissing = false;
                // A forwarded-for header value takes precedence. REMOTE_ADDR is used only when
                // that header is empty or absent.
                string ip = Context.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];

                if (string.IsNullOrEmpty(ip))
                {
                    ip = Context.Request.ServerVariables["REMOTE_ADDR"];
                }
                try
                {
                    IpAddress address = Manager.GetIPAddress(PollId, ip);
                    // Example: vote date 10:00 and timeout 120. At 11:59 the method returns true.
                    // At 12:01 with storeStatus true, the old record is deleted and a new one is
                    // created below.
                    if (DateTime.Now > address.VoteDate.AddMinutes(IPReleaseTimeOut))
                    {
                        if (storeStatus == true)
                        {
                            Manager.DeleteIPAddress(PollId, ip);
                            ipisMissing = true;
                        }
                    }
                    else
                        returnStatus = true;
                }
                catch
                {
                    // Any exception from the lookup, including a missing record, is treated as "no
                    // record", so the visitor is not blocked.
                    ipisMissing = true;
                }
                // Checking with storeStatus false, as CreateChildControls does, never writes a
                // record.
                if (ipisMissing == true && storeStatus == true)
                {
                    IpAddress newIPAddress = new IpAddress();
                    newIPAddress.PollID = PollId;
                    newIPAddress.Address = ip;
                    newIPAddress.VoteDate = DateTime.Now;
                    Manager.CreateIpAddress(newIPAddress);
                }
            }
            return returnStatus;
        }

        private void List_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        #endregion        
    }
}
