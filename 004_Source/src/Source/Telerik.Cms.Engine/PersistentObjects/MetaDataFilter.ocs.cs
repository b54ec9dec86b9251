/*
 * Wraps the stored procedure sf_CmsMetaDataFilter as a query over MetaData rows with four optional
 * filter values. Callers set Application, Key, Text and DateTime, then load. nn_SaveQueryData
 * passes the four values to the query serializer. GetResults does the whole sequence in one call.
 * A separate designer class points the toolbox at this query type.
 */
using System;
using System.Data.SqlClient;
using Norrinex.ORMapper.Base;
using System.ComponentModel;

namespace Telerik.Cms.Engine.PersistentObjects 
{
	#region MetaDataFilter query

	/// <summary>
	/// Kept out of the toolbox; MetaDataFilter_TB below is the class the designer shows in its
	/// place.
	/// </summary>
	[ToolboxItem(false)]  
	[QueryProcedureAttribute("MetaDataFilter", ProcedureName="sf_CmsMetaDataFilter")]  
	public class MetaDataFilter : QueryProcedure<MetaData>
	{
		private string _fld__Application;
		private string _fld__Key;
		private string _fld__Text;
		private DateTime _fld__DateTime;  
    
		public MetaDataFilter() 
		{ 
		}
    
		[StringValue(Length=50)]
		[QueryCondition(QueryCondition.MatchFullIgnoreCase, Optional=true, ConditionField="Application")] 
		public virtual string Application
		{
			get 
			{
				return _fld__Application;
			}
			set 
			{
				_fld__Application = value;
			}
		}
    
		[StringValue(Length=50)]
		[QueryCondition(QueryCondition.MatchFullIgnoreCase, Optional=true, ConditionField="KeyValue")] 
		public virtual string Key
		{
			get 
			{
				return _fld__Key;
			}
			set 
			{
				_fld__Key = value;
			}
		}
    
		/// <summary>
		/// Text is matched with Like against ShortText, while the other three properties use full
		/// case-insensitive matches against their own columns.
		/// </summary>
		[StringValue(Length=256)]
		[QueryCondition(QueryCondition.Like, Optional=true, ConditionField="ShortText")] 
		public virtual string Text
		{
			get 
			{
				return _fld__Text;
			}
			set 
			{
				_fld__Text = value;
			}
		}

		[DateValue]
		[QueryCondition(QueryCondition.MatchFullIgnoreCase, Optional=true, ConditionField="DateTimeValue")] 
		public virtual DateTime DateTime
		{
			get 
			{
				return _fld__DateTime;
			}
			set 
			{
				_fld__DateTime = value;
			}
		}
    
		protected override void nn_SaveQueryData(OdbQuerySerialization serInfo)
		{
			base.nn_SaveQueryData(serInfo);
			// Each value is passed twice, as both the current and the original argument.
			serInfo.SetValue("Application", this, _fld__Application, _fld__Application, typeof(System.String));
			serInfo.SetValue("Key", this, _fld__Key, _fld__Key, typeof(System.String));
			serInfo.SetValue("Text", this, _fld__Text, _fld__Text, typeof(System.String));
			// DateTime is a struct, so unlike the strings it is never null here, and it goes
			// through DateValueAttribute.ValueToDS before being passed.
			serInfo.SetValue("DateTime", this, DateValueAttribute.ValueToDS(_fld__DateTime), DateValueAttribute.ValueToDS(_fld__DateTime), typeof(DateTime));
		}
    
		public static MetaDataFilter GetResults(string p__Application, string p__Key, string p__Text, DateTime p__DateTime)
		{
			MetaDataFilter obj = new MetaDataFilter();
			obj.Application = p__Application;
			obj.Key = p__Key;
			obj.Text = p__Text;
			obj.DateTime = p__DateTime;
			// LoadAll is called only after all four properties are set, so the query receives
			// every condition.
			obj.LoadAll();
			return obj;
		}
	}
    
  [ToolboxItem(typeof(Norrinex.ORMapper.Base.Designer.QueryToolBoxItem))]
	public class MetaDataFilter_TB : Norrinex.ORMapper.Base.Designer.Query
	{
    public override Type ActualType()
    {
      return typeof(MetaDataFilter);
    }

    public MetaDataFilter_TB()
    {

    }
  }
  #endregion  
}
