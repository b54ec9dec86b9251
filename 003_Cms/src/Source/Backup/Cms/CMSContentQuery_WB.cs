/*
 * A web-bound control that exposes CmsContentQuery through its base query. The Query property
 * casts BaseQuery to CmsContentQuery, and CreateInstance gives the control a new CmsContent to
 * work with.
 */
namespace Telerik.Cms
{ 
 using System.ComponentModel;
 using System.Runtime.CompilerServices;
 using System.Web;
 using System.Web.Caching;
 using System.ComponentModel.Design;
 using System.Web.UI;
 using Norrinex.ORMapper.Base;
 using Norrinex.ORMapper.WebBinding;
 using Norrinex.ORMapper.WebBinding.Design;

 [ToolboxData("<{0}:CmsContentQuery_WB runat=server></{0}:CmsContentQuery_WB>")]
 [Designer(typeof(WebQueryDesigner), typeof(IDesigner))]
 public class CmsContentQuery_WB : WebQuery
 {
  [Browsable(false)]
  public CmsContentQuery Query
  {
   get {
    return (CmsContentQuery) BaseQuery;
   }
   set {
    BaseQuery = value;
   }
  }

  /// <summary>
  /// Returns an empty CmsContent each time it is called.
  /// </summary>
  protected override IOdbView CreateInstance()
  {
   return new CmsContent();
  }
 }
}
