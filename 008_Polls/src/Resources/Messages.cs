namespace Telerik.Polls.Resources {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // The texts of the polls (Messages.resx beside this file): the names the polls' controls read;
    // Checkbox, DropDownList, RadioButton and the WebSysDescription keys are read through ResourceManager.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Messages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Messages() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Telerik.Polls.Resources.Messages", typeof(Messages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add an answer.
        /// </summary>
        internal static string AddAnswerField {
            get {
                return ResourceManager.GetString("AddAnswerField", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add a new question.
        /// </summary>
        internal static string AddNewQuestion {
            get {
                return ResourceManager.GetString("AddNewQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Create a poll.
        /// </summary>
        internal static string AddPolls {
            get {
                return ResourceManager.GetString("AddPolls", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All polls.
        /// </summary>
        internal static string AllPolls {
            get {
                return ResourceManager.GetString("AllPolls", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Shows the polls of all users.
        /// </summary>
        internal static string AllPollsToolTip {
            get {
                return ResourceManager.GetString("AllPollsToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Answer {0}.
        /// </summary>
        internal static string AnswerLabel {
            get {
                return ResourceManager.GetString("AnswerLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Type of answers.
        /// </summary>
        internal static string AnswersTypeText {
            get {
                return ResourceManager.GetString("AnswersTypeText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to delete this poll?.
        /// </summary>
        internal static string AreYouSureDelete {
            get {
                return ResourceManager.GetString("AreYouSureDelete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Back to all polls.
        /// </summary>
        internal static string BackToAllPolls {
            get {
                return ResourceManager.GetString("BackToAllPolls", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        internal static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Chart colour.
        /// </summary>
        internal static string ChartColor {
            get {
                return ResourceManager.GetString("ChartColor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0}. {1}%.
        /// </summary>
        internal static string ChartLabelFormat {
            get {
                return ResourceManager.GetString("ChartLabelFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Click a poll to select it.
        /// </summary>
        internal static string ClickPollToSelect {
            get {
                return ResourceManager.GetString("ClickPollToSelect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Create a poll.
        /// </summary>
        internal static string CreatePollHeader {
            get {
                return ResourceManager.GetString("CreatePollHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Give the poll a title, then add its questions and their answers..
        /// </summary>
        internal static string CreatePollPar {
            get {
                return ResourceManager.GetString("CreatePollPar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Creation date.
        /// </summary>
        internal static string CreationDate {
            get {
                return ResourceManager.GetString("CreationDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete this poll.
        /// </summary>
        internal static string DeletePoll {
            get {
                return ResourceManager.GetString("DeletePoll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit a poll.
        /// </summary>
        internal static string EditPolls {
            get {
                return ResourceManager.GetString("EditPolls", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit this poll.
        /// </summary>
        internal static string EditThisPoll {
            get {
                return ResourceManager.GetString("EditThisPoll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter the title of the poll.
        /// </summary>
        internal static string EmptyPollTitle {
            get {
                return ResourceManager.GetString("EmptyPollTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter the question.
        /// </summary>
        internal static string FillAnswerBox {
            get {
                return ResourceManager.GetString("FillAnswerBox", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter at least one answer.
        /// </summary>
        internal static string FillQuestionBox {
            get {
                return ResourceManager.GetString("FillQuestionBox", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filters.
        /// </summary>
        internal static string Filters {
            get {
                return ResourceManager.GetString("Filters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to From.
        /// </summary>
        internal static string FromDate {
            get {
                return ResourceManager.GetString("FromDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Info.
        /// </summary>
        internal static string Info {
            get {
                return ResourceManager.GetString("Info", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The end of the period must not be before its start.
        /// </summary>
        internal static string InvalidDatePeriod {
            get {
                return ResourceManager.GetString("InvalidDatePeriod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0}.
        /// </summary>
        internal static string LabelFormat {
            get {
                return ResourceManager.GetString("LabelFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Polls.
        /// </summary>
        internal static string ModuleTitle {
            get {
                return ResourceManager.GetString("ModuleTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to My polls.
        /// </summary>
        internal static string MyPolls {
            get {
                return ResourceManager.GetString("MyPolls", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Shows the polls you created.
        /// </summary>
        internal static string MyPollsToolTip {
            get {
                return ResourceManager.GetString("MyPollsToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No polls have been created yet..
        /// </summary>
        internal static string NoPollsCreated {
            get {
                return ResourceManager.GetString("NoPollsCreated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to or.
        /// </summary>
        internal static string Or {
            get {
                return ResourceManager.GetString("Or", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Owner.
        /// </summary>
        internal static string Owner {
            get {
                return ResourceManager.GetString("Owner", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The poll has been added..
        /// </summary>
        internal static string PollAddedMessage {
            get {
                return ResourceManager.GetString("PollAddedMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please choose an answer.
        /// </summary>
        internal static string PollBoxValidation {
            get {
                return ResourceManager.GetString("PollBoxValidation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Shows a poll to the visitors, who vote on it and see its results.
        /// </summary>
        internal static string PollBox_Description {
            get {
                return ResourceManager.GetString("PollBox_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Poll.
        /// </summary>
        internal static string PollBox_DisplayName {
            get {
                return ResourceManager.GetString("PollBox_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The poll has been deleted..
        /// </summary>
        internal static string PollDeleteMessage {
            get {
                return ResourceManager.GetString("PollDeleteMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Poll details.
        /// </summary>
        internal static string PollDetails {
            get {
                return ResourceManager.GetString("PollDetails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The poll has been saved..
        /// </summary>
        internal static string PollSavedMessage {
            get {
                return ResourceManager.GetString("PollSavedMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Polls for a period.
        /// </summary>
        internal static string PostsForDate {
            get {
                return ResourceManager.GetString("PostsForDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Example: What do you think of our new site?.
        /// </summary>
        internal static string QuestionExample {
            get {
                return ResourceManager.GetString("QuestionExample", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Question.
        /// </summary>
        internal static string QuestionLabel {
            get {
                return ResourceManager.GetString("QuestionLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Questions and answers.
        /// </summary>
        internal static string QuestionsAndAnswersLabel {
            get {
                return ResourceManager.GetString("QuestionsAndAnswersLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Release blocked addresses.
        /// </summary>
        internal static string ReleaseBlockedIps {
            get {
                return ResourceManager.GetString("ReleaseBlockedIps", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lets the addresses that have voted vote again.
        /// </summary>
        internal static string ReleaseBlockedIpsToolTip {
            get {
                return ResourceManager.GetString("ReleaseBlockedIpsToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reset the vote counters.
        /// </summary>
        internal static string ResetVoteCounters {
            get {
                return ResourceManager.GetString("ResetVoteCounters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sets the votes of every answer and the number of voters to zero.
        /// </summary>
        internal static string ResetVoteCountersToolTip {
            get {
                return ResourceManager.GetString("ResetVoteCountersToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Results.
        /// </summary>
        internal static string Results {
            get {
                return ResourceManager.GetString("Results", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save changes.
        /// </summary>
        internal static string SaveChanges {
            get {
                return ResourceManager.GetString("SaveChanges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Create this poll.
        /// </summary>
        internal static string SavePoll {
            get {
                return ResourceManager.GetString("SavePoll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select a poll.
        /// </summary>
        internal static string SelectPoll {
            get {
                return ResourceManager.GetString("SelectPoll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show.
        /// </summary>
        internal static string Show {
            get {
                return ResourceManager.GetString("Show", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title.
        /// </summary>
        internal static string Title {
            get {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title.
        /// </summary>
        internal static string TitleGrid {
            get {
                return ResourceManager.GetString("TitleGrid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to To.
        /// </summary>
        internal static string ToDate {
            get {
                return ResourceManager.GetString("ToDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Total of voters.
        /// </summary>
        internal static string TotalOfVoters {
            get {
                return ResourceManager.GetString("TotalOfVoters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Total votes.
        /// </summary>
        internal static string TotalVotes {
            get {
                return ResourceManager.GetString("TotalVotes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to How the visitors choose an answer: one of radio buttons, any of check boxes, or one item of a drop-down list.
        /// </summary>
        internal static string TypeOfAnswersHelpAlternateText {
            get {
                return ResourceManager.GetString("TypeOfAnswersHelpAlternateText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to View a poll.
        /// </summary>
        internal static string ViewPoll {
            get {
                return ResourceManager.GetString("ViewPoll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Votes:.
        /// </summary>
        internal static string Votes {
            get {
                return ResourceManager.GetString("Votes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Polls.
        /// </summary>
        internal static string WelcomeHeader {
            get {
                return ResourceManager.GetString("WelcomeHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  - ask your visitors what they think.
        /// </summary>
        internal static string WelcomeText {
            get {
                return ResourceManager.GetString("WelcomeText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to What is a poll?.
        /// </summary>
        internal static string WhatIsPollHeader {
            get {
                return ResourceManager.GetString("WhatIsPollHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A poll asks the visitors of your site one or more questions. Each visitor votes once, and everyone sees the results as percentages..
        /// </summary>
        internal static string WhatIsPollPar {
            get {
                return ResourceManager.GetString("WhatIsPollPar", resourceCulture);
            }
        }
    }
}
