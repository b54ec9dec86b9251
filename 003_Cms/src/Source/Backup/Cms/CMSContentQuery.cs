/*
 * Runs the sf_CmsContentQuery procedure to load CmsContent rows, with an optional filter on
 * Application. CmsContentQuery_TB makes the query available to the designer toolbox by reporting
 * CmsContentQuery as its actual type.
 */
namespace Telerik.Cms
{ 
 using System;
 using System.ComponentModel;
 using Norrinex.ORMapper.Base;

 [QueryProcedure("CmsContentQuery", ProcedureName="sf_CmsContentQuery", WebBinder=true)]
 [ToolboxItem(false)]
 public class CmsContentQuery : QueryProcedure<CmsContent>
 {
  private string _fld__Application;

  public CmsContentQuery()
  {
  }

  #region Query Properties

  [StringValue(Length=50)]
  [QueryCondition(QueryCondition.EqualTo, Optional=true, ConditionField="Application")]
  public virtual string Application
  {
   get {
    return _fld__Application;
   }
   set {
    _fld__Application = value;
   }
  }
  #endregion

  #region Serialization Functions

  protected override void nn_SaveQueryData(OdbQuerySerialization serInfo)
  {
   base.nn_SaveQueryData(serInfo);
   // A query parameter has no separate original value, so the same field is passed as both the
   // current and the original value.
   serInfo.SetValue("Application", this, _fld__Application, _fld__Application, typeof(String));
  }
  #endregion

  /// <summary>
  /// Creates a query, sets the Application filter, loads all matching rows and returns the filled
  /// query.
  /// </summary>
  public static CmsContentQuery GetResults(string p__Application)
  {
   CmsContentQuery _query = new CmsContentQuery();
   _query.Application = p__Application;
   _query.LoadAll();
   return _query;
  }
 }
 [ToolboxItem(typeof(Norrinex.ORMapper.Base.Designer.QueryToolBoxItem))]
 public class CmsContentQuery_TB : Norrinex.ORMapper.Base.Designer.Query
 {
  public override Type ActualType()
  {
   return typeof(CmsContentQuery);
  }
 }
}
