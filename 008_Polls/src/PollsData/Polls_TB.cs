/*
 * Toolbox entry for the design surface that points to the Polls query class, the one bound to the
 * sf_Polls_Polls procedure.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Drawing.Design;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Design;
using Norrinex.ORMapper.WebBinding;
using Norrinex.ORMapper.Base.Designer;
using System.ComponentModel.Design.Serialization;


namespace Telerik.Polls
{
    [ToolboxItem(typeof(QueryToolBoxItem))]
    public class Polls_TB : Norrinex.ORMapper.Base.Designer.Query
    {
        public override  Type ActualType()
        {
            // Only the type is returned and no instance is built, so no query runs here.
            return typeof(Polls);
        }
       
      
    }
}
