/*
 * Wraps a single JobType record as the root item of a web control with designer support. Root
 * reads and writes the inherited BaseItem as a JobType. The CreateInstance override supplies a
 * fresh JobType.
 */
using Norrinex.ORMapper.Base;
using System.Web.UI;
using Norrinex.ORMapper.WebBinding;
using System.ComponentModel;
using System.ComponentModel.Design;
using Norrinex.ORMapper.WebBinding.Design;


namespace Telerik.Samples.Jobs.Data
{
  /// <summary>
  /// Root class container for designer support
  /// </summary>
    [ToolboxData("<{0}:JobType_WB runat=server></{0}:JobType_WB>")]
    [Designer(typeof(WebRootDesigner), typeof(IDesigner))]
  public class  JobType_WB : WebRoot
  {

    #region Methods
    [Browsable(false)]
    public JobType Root
    {
      // The cast throws InvalidCastException if BaseItem holds an item that is not a JobType.
      get { return (JobType)BaseItem; }
      set { BaseItem = value;}
    }

    protected override IOdbView CreateInstance()
    {
      return (new JobType());
    }

    #endregion

  }
}
