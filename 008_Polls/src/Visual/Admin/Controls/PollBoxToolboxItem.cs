using System.Drawing.Design;
using Telerik.Polls.Resources;

namespace Telerik.Polls.WebControls
{
    public class PollBoxToolboxItem : ToolboxItem
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="PollBoxToolboxItem"/> class.
        /// </summary>
        public PollBoxToolboxItem() : base(typeof(PollBox))
        {
            this.DisplayName = Messages.PollBox_DisplayName;
            this.Description = Messages.PollBox_Description;
        } 
    }
}
