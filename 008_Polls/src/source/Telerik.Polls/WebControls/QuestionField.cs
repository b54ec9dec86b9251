/*
 * Builds the editing form for one poll question and writes the user's edits back onto the bound
 * Question object. The form is a fieldset holding a multi-line text box for the question, a
 * drop-down of layouts and a nested AnswerFields list, plus an add-answer link when the poll owner
 * passes the edit or create permission check. On postback, the text and layout change handlers
 * copy values into the Question. DataBind sorts the question's answers and rebinds the list; it
 * runs at the end of CreateChildControls and again after each added answer. The index given to the
 * constructor feeds child IDs and the sort order, and index 0 alone gets a required-field
 * validator.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Web;
using System.Security;
using System.Security.Permissions;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Norrinex.ORMapper.Base;
using Telerik.Polls;
using Telerik.Polls.Resources;
using Telerik.Web.UI;

namespace Telerik.Polls.WebControls
{
    public class QuestionField : CompositeControl, IDataItemContainer, INamingContainer
    {
        /// <summary>
        /// Created only when a question is present; DataBind reads it only under the same null
        /// check.
        /// </summary>
        AnswerFields answers;
        DropDownList questionLayout;
        TextBox questionText;
        Question question;
        int index;

        public QuestionField(int index, Question data)
        {
            this.index = index;
            this.question = data;
        }

        public Question DataItem
        {
            get
            {
                return this.question;
            }
        }

        #region IDataItemContainer Members

        object IDataItemContainer.DataItem
        {
            get
            {
                return this.question;
            }
        }

        /// <summary>
        /// Data item index and display index both return the constructor's index.
        /// </summary>
        int IDataItemContainer.DataItemIndex
        {
            get
            {
                return this.index;
            }
        }

        int IDataItemContainer.DisplayIndex
        {
            get
            {
                return index;
            }
        }

        #endregion

        /// <summary>
        /// Maps Create, Edit and Delete to a permission for that right; any other right yields a
        /// permission for Rights.None.
        /// </summary>
        private PollsPermission GetPermission(Rights right)
        {
            switch (right)
            {
                case Rights.Create:
                case Rights.Edit:
                case Rights.Delete:
                    return new PollsPermission(right);
                default:
                    return new PollsPermission(Rights.None);
            }
        }

        /// <summary>
        /// Left empty, together with RenderEndTag, so no wrapping tag is written and the child
        /// fieldset and div render directly.
        /// </summary>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
        }

        protected override void CreateChildControls()
        {
            // The first field gets the fixed ID "qFld0", so its children are named from it, for
            // example "qFld0_quest" and "qFld0_ol".
            if (index == 0)
                this.ID = "qFld0";
            //Outer container
            HtmlGenericControl queContainer = new HtmlGenericControl("fieldset");
            queContainer.Attributes.Add("class", "question");
            this.Controls.Add(queContainer);

            //ol
            HtmlGenericControl ol = new HtmlGenericControl("ol");
            ol.ID = this.ID + "_ol";
            queContainer.Controls.Add(ol);

            HtmlGenericControl li = new HtmlGenericControl("li");
            ol.Controls.Add(li);

            //Question text
            FieldLabel label = new FieldLabel();

            HtmlGenericControl label2 = new HtmlGenericControl("strong");
            label2.InnerText = Messages.QuestionLabel;
            label.Controls.Add(label2);

            li.Controls.Add(label);

            questionText = new TextBox();
            questionText.ID = this.ID + "_quest";
            li.Controls.Add(questionText);

            questionText.TextMode = TextBoxMode.MultiLine;
            questionText.TextChanged += new EventHandler(questionText_TextChanged);
            // Set after the text box has its ID, so the label points at the final ID.
            label.TargetID = questionText.ID;

            if (question != null)
                questionText.Text = question.Text;

            // Only the first question is required; the validator joins the "pollContent" group.
            if (index == 0)
            {
                //RequiredFieldValidator
                RequiredFieldValidator questionValidator = new RequiredFieldValidator();
                questionValidator.ControlToValidate = questionText.ID;
                questionValidator.ErrorMessage = Messages.FillAnswerBox;
                questionValidator.Display = ValidatorDisplay.Dynamic;
                questionValidator.CssClass = "validator";
                questionValidator.ValidationGroup = "pollContent";
                li.Controls.Add(questionValidator);
            }

            HtmlGenericControl example = new HtmlGenericControl("span");
            example.InnerText = Messages.QuestionExample;
            example.Attributes.Add("class", "example");
            li.Controls.Add(example);

            HtmlGenericControl symbolLimitSpan = new HtmlGenericControl("span");
            // The span shares the text box's naming container, so its client ID is the text box's
            // client ID plus "Span", which the script below relies on.
            symbolLimitSpan.ID = questionText.ID + "Span";
            li.Controls.Add(symbolLimitSpan);


            string limitText = "limitTextareaLength(this.id, '{0}', '{1}', '{2}');";
            // For a text box whose client ID is "x", this writes limitTextareaLength(this.id,
            // '200', 'xSpan', ''), capping the text at 200 characters and reporting into the span.
            questionText.Attributes.Add("onkeydown", string.Format(limitText, 200, questionText.ClientID + "Span", ""));
            questionText.Attributes.Add("onkeyup", string.Format(limitText, 200, questionText.ClientID + "Span", ""));
            //End question

            //Question type
            HtmlGenericControl select = new HtmlGenericControl("li");
            select.Attributes.Add("class", "select");
            ol.Controls.Add(select);

            string listID = this.ID + "_ddList";

            LabelHelpBox questionHelp = new LabelHelpBox();
            questionHelp.CssClass = "HelpBox";
            questionHelp.HelpBoxCssClass = "HelpBox";
            questionHelp.LabelText = Messages.AnswersTypeText;
            questionHelp.TargetID = listID;
            questionHelp.HelpText = "(?)";
            questionHelp.Controls.Add(new LiteralControl(Messages.TypeOfAnswersHelpAlternateText));

            select.Controls.Add(questionHelp);

            questionLayout = new DropDownList();
            questionLayout.ID = listID;
            questionLayout.SelectedIndexChanged += new EventHandler(questionLayout_SelectedIndexChanged);

            // Each item shows the resource string looked up by the enum name and posts the name
            // itself as its value.
            string[] layoutNames = Enum.GetNames(typeof(QuestionLayout));
            int len = layoutNames.Length;

            for (int i = 0; i < len; i++)
            {
                string name = layoutNames[i];
                questionLayout.Items.Add(new ListItem(Messages.ResourceManager.GetString(name), name));
            }

            if (question != null)
                questionLayout.Items[(int)question.Layout].Selected = true;

            select.Controls.Add(questionLayout);

            //End question type

            //Answers panel
            HtmlGenericControl lastLi = new HtmlGenericControl("li");
            lastLi.Attributes.Add("class", "last");
            ol.Controls.Add(lastLi);

            HtmlGenericControl answerContainer = new HtmlGenericControl("fieldset");
            // Both branches give the same result, for example "questionFieldLI3" for index 3 and
            // "questionFieldLI0" for index 0.
            if (index == 0)
                answerContainer.ID = "questionFieldLI0";
            else
                answerContainer.ID = "questionFieldLI" + index;

            answerContainer.Attributes.Add("class", "answers");
            lastLi.Controls.Add(answerContainer);

            if (question != null)
            {
                answers = new AnswerFields();
                answerContainer.Controls.Add(answers);
            }

            // The link appears only when either the Edit or the Create check passes against the
            // poll's owner.
            if (question != null && (this.GetPermission(Rights.Edit).CheckDemand(question.Poll.Owner) ||
                this.GetPermission(Rights.Create).CheckDemand(question.Poll.Owner)))
            {
                LinkButton addAnswer = new LinkButton();
                addAnswer.CausesValidation = false;
                addAnswer.Text = Messages.AddAnswerField;
                addAnswer.Command += new CommandEventHandler(addAnswer_Command);
                addAnswer.CssClass = "actions answer";
                lastLi.Controls.Add(addAnswer);
            }

            //Bottom div
            HtmlGenericControl bottomWrap = new HtmlGenericControl("div");
            // These fixed IDs can repeat across question fields because each field is its own
            // naming container.
            bottomWrap.ID = "bottomWrapDiv";
            this.Controls.Add(bottomWrap);
            bottomWrap.Attributes.Add("class", "bottom");

            HtmlGenericControl bottomDiv = new HtmlGenericControl("div");
            bottomDiv.ID = "bottomDiv";
            bottomWrap.Controls.Add(bottomDiv);

            this.DataBind();
        }

        void questionLayout_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (question != null)
                question.Layout = (QuestionLayout)Enum.Parse(Type.GetType("Telerik.Polls.QuestionLayout"), questionLayout.SelectedItem.Value);
        }

        void questionText_TextChanged(object sender, EventArgs e)
        {
            // Mono writes a multi-line box's text after an indented line break, and the browser posts the indent back
            if (question != null)
            {
                question.Text = questionText.Text.TrimStart();
                // Stores the field's position as the question's sort order each time its text
                // changes.
                question.SortOrder = index;
            }
        }

        public override void DataBind()
        {
            if (question != null)
            {
                // Sorting before binding makes the answer fields appear in ascending SortOrder.
                question.Answers.Sort("SortOrder", System.ComponentModel.ListSortDirection.Ascending);

                this.answers.DataSource = question.Answers;
                this.answers.DataBind();
            }
        }

        private void addAnswer_Command(object sender, CommandEventArgs e)
        {
            // Create is tried first; if it throws, Edit is demanded instead, and a failure there
            // propagates and stops the answer from being added.
            try
            {
                this.GetPermission(Rights.Create).Demand();
            }
            catch (System.Security.SecurityException)
            {
                this.GetPermission(Rights.Edit).Demand();
            }

            Answer answer = new Answer();
            // The answer is created inside the question's current transaction.
            OdbClass.Create(answer, ((IOdbClass)question).CurrentTransaction);
            answer.Question = question;
            // The new answer gets SortOrder equal to the collection count minus one; with three
            // answers that gives 2, the last zero-based position.
            answer.SortOrder = question.Answers.Count - 1;

            // Rebinding re-sorts and redraws the answer list so the new answer appears.
            this.DataBind();
        }
    }
}
