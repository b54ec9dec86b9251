/*
 * Builds the editing row for one poll answer: an ordered list holding a numbered, labeled text box
 * for the answer text, a vote count when the answer is already known to the poll manager, and a
 * color picker in a drop-down panel for the answer's chart color. The Answer passed in is the data
 * item, and the text box and color picker change events write their values back into it. The index
 * passed in serves as data item index, display index, label number and sort order.
 * CreateChildControls creates the child controls and hooks up those events.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.Polls.Resources;
using Telerik.Web.UI;

namespace Telerik.Polls.WebControls
{       
    internal class AnswerField : CompositeControl, IDataItemContainer
    {
        /// <summary>
        /// Set only in CreateChildControls, and the event handlers read it from there.
        /// </summary>
        TextBox answerText;
        Answer answer;
        int index;
        string oldColor = string.Empty;
        ColorPicker colorPicker;
        PollManager manager;

        public AnswerField(int index, Answer data)
        {
            this.index = index;
            this.answer = data;
        }

        public Answer DataItem
        {
            get { return this.answer; }
        }

        object IDataItemContainer.DataItem { get { return this.answer; } }
        int IDataItemContainer.DataItemIndex { get { return this.index; } }
        int IDataItemContainer.DisplayIndex { get { return this.index; } }

        /// <summary>
        /// Created on first use, which happens only when CreateChildControls has an answer to look
        /// up.
        /// </summary>
        private PollManager Manager
        {
            get
            {
                if (manager == null)
                    manager = new PollManager();
                return manager;
            }
        }
        
        /// <summary>
        /// Left empty so no outer wrapper tag is written and the markup starts directly with the ol
        /// element.
        /// </summary>
        public override void RenderBeginTag(System.Web.UI.HtmlTextWriter writer)
        {
        }

        public override void RenderEndTag(System.Web.UI.HtmlTextWriter writer)
        {
        }
        protected override void CreateChildControls()
        {
            HtmlGenericControl parentBox = new HtmlGenericControl("ol");
            this.Controls.Add(parentBox);
            
            HtmlGenericControl answerBox = new HtmlGenericControl("li");
            parentBox.Controls.Add(answerBox);

            FieldLabel answerBoxLabel = new FieldLabel();
            answerBox.Controls.Add(answerBoxLabel);

            HtmlGenericControl answerBoxStrong = new HtmlGenericControl("strong");
            // Formatted twice: the inner call puts index + 1 into the resource text, so index 0
            // shows as answer 1; the outer call then fills any remaining {0} with the raw index.
            answerBoxStrong.InnerText = string.Format(string.Format(Messages.AnswerLabel, index +1),index);
            answerBoxLabel.Controls.Add(answerBoxStrong);

            answerText = new TextBox();
            answerText.MaxLength = 200;
            // Prefixed with this control's ID so each answer row gets a distinct text box ID,
            // which the label and validator then target.
            answerText.ID = this.ID + "ansTxt";
            answerText.TextChanged += new EventHandler(answerText_TextChanged);
            if (answer != null)
                answerText.Text = answer.Text;
            answerBox.Controls.Add(answerText);

            answerBoxLabel.TargetID = answerText.ID;

            // Only the first answer of the question whose grandparent control ID ends in
            // "questionFieldLI0" must be filled in; it validates in the "pollContent" group.
            if (index == 0 && this.Parent.Parent.ID.EndsWith("questionFieldLI0"))
            {
                RequiredFieldValidator textValidator = new RequiredFieldValidator();
                textValidator.ControlToValidate = answerText.ID;
                textValidator.ErrorMessage = Messages.FillQuestionBox;
                textValidator.Display = ValidatorDisplay.Dynamic;
                textValidator.CssClass = "validator";
                textValidator.ValidationGroup = "pollContent";
                answerBox.Controls.Add(textValidator);
            }    

            // Votes are shown only when the manager returns an answer for this ID.
            if (answer != null && Manager.GetAnswerById(answer.ID) != null)
            {
                HtmlGenericControl votesBox = new HtmlGenericControl("li");
                votesBox.Attributes.Add("class", "votes");
                parentBox.Controls.Add(votesBox);

                Label votesLabel = new Label();
                votesLabel.CssClass = "votes";
                votesBox.Controls.Add(votesLabel);

                HtmlGenericControl votesText = new HtmlGenericControl("strong");
                votesText.InnerText = Messages.Votes;
                votesLabel.Controls.Add(votesText);
                votesLabel.Controls.Add(new LiteralControl(" " + answer.VoteCount));
            }
            
            //Add color selector
            HtmlGenericControl colorsBox = new HtmlGenericControl("li");
            colorsBox.Attributes.Add("class", "colors");
            parentBox.Controls.Add(colorsBox);

            colorPicker = new ColorPicker();
            colorPicker.ID = "colorPicker";

            DropDownPanel source = new DropDownPanel();
            source.ID = "1dropDownPanel";
            source.Collapsed = true;
            source.Text = Messages.ChartColor;
            // This overrides the assignment above, so the panel starts expanded.
            source.Collapsed = false;
            source.Controls.Add(colorPicker);
            colorsBox.Controls.Add(source);

            colorPicker.ColorChanged += new EventHandler(colorPicker_ColorChanged);

            // A ChartColor of 0 counts as unset and leaves the picker's default, so transparent
            // black (ARGB 0) can't be loaded back.
            if (answer != null && answer.ChartColor != 0)
            {
                colorPicker.Color = System.Drawing.Color.FromArgb(answer.ChartColor);
            }
        }

        void colorPicker_ColorChanged(object sender, EventArgs e)
        {
            if (answer != null)
                answer.ChartColor = colorPicker.Color.ToArgb();
        }

        void answerText_TextChanged(object sender, EventArgs e)
        {
            if (answer != null)
            {
                answer.Text = answerText.Text;
                // The sort order follows the row position, so editing the text also fixes where
                // the answer is placed.
                answer.SortOrder = index;
            }
        }
        void answerText_Validate(object sender, EventArgs e)
        {            
            if (answer!= null)
            {
                // Clearing the text removes the answer instead of storing an empty one.
                if(string.IsNullOrEmpty(answerText.Text))
                    answer.Delete();
                else
                answer.Text = answerText.Text;
            }
        }
    }
}
