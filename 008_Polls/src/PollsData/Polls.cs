using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Base.Designer;
using Norrinex.ORMapper.WebBinding;
using Norrinex.ORMapper.WebBinding.Design;

namespace Telerik.Polls
{
   [QueryProcedure("Polls", ProcedureName = "sf_Polls_Polls", WebBinder = true)]
   [ToolboxItem(false)]
    public  class Polls : QueryProcedure<Poll>
	{
        public Polls()
        {
        }
        protected override void nn_SaveQueryData(OdbQuerySerialization serInfo)
        {
            base.nn_SaveQueryData(serInfo);
        }
        /// <summary>
		/// Returns instance of the Polls query class with loaded query result
		/// </summary>
		/// <returns>Instance of the Polls query class with loaded query result</returns>
        public static Polls GetResults()
        {
            Polls q = new Polls();
            q.LoadAll();
            return q;
		}
 }
}
