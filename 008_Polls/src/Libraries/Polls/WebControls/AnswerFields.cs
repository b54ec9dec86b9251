/*
 * Builds one AnswerField child control per item of the bound data, passing each item as an Answer
 * together with its zero-based position, and renders without an outer wrapper tag.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;

namespace Telerik.Polls.WebControls
{
	[ToolboxData("<{0}:AnswerFields runat=server></{0}:AnswerFields>")]	
	public class AnswerFields : CompositeDataBoundControl 
	{
        /// <summary>
        /// Left empty so no wrapper element surrounds the answer fields.
        /// </summary>
        public override void RenderBeginTag(System.Web.UI.HtmlTextWriter writer)
        {
        }

        public override void RenderEndTag(System.Web.UI.HtmlTextWriter writer)
        {
        }
		protected override int CreateChildControls(System.Collections.IEnumerable dataSource, bool dataBinding)
		{
            int index = 0;
			if(dataSource != null)
			{
				System.Collections.IEnumerator enumerator = dataSource.GetEnumerator();

				while(enumerator.MoveNext())
				{
                    // Each item is cast to Answer, so an item of any other type throws
                    // InvalidCastException here.
                    AnswerField answer = new AnswerField(index,(Answer)enumerator.Current);
                    this.Controls.Add(answer);
                    index++;
				}
			}
			// The count of children created, which is 0 for a null or empty source.
			return index;
		}
	}
}
