/*
 * Loads CmsUrl records through the sf_GetUrls procedure, filtered by equality on Application and
 * Active. Callers set both conditions and then call LoadAll, which GetResults does in one step.
 * CmsUrls_TB exposes the query type to the designer toolbox. CmsUrls_WB holds a CmsUrls instance
 * as the bound query of a web control.
 */
using System;
using System.ComponentModel;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Base.Designer;
using Norrinex.ORMapper.Base.Reflection;
using Norrinex.ORMapper.WebBinding.Design;
using System.ComponentModel.Design;
using System.Web.UI;
namespace Telerik.Cms
{
	/// <summary>
	///	Represents the CmsUrls query.
	/// </summary>
	[QueryProcedure("CmsUrls", ProcedureName="sf_GetUrls",WebBinder=true)]
	[ToolboxItem(false)]
	public class CmsUrls : QueryProcedure<CmsUrl>
	{
		private System.String _fld__Application;
		private System.Int32 _fld__Active;

		public CmsUrls()
		{
		}
		/// <summary>
		/// Unlike Active, this condition is marked Optional, and its string is declared with a
		/// length of 50.
		/// </summary>
		[StringValue(Length=50)]
		
		[QueryCondition(QueryCondition.Equals, ConditionField="Application", Optional=true)]
		public virtual System.String Application
		{
			get
			{
				return this._fld__Application;
			}
			set
			{
				this._fld__Application = value;
			}
		}
		[IntegerValue()]
		
		[QueryCondition(QueryCondition.Equals, ConditionField="Active")]
		public virtual System.Int32 Active
		{
			get
			{
				return this._fld__Active;
			}
			set
			{
				this._fld__Active = value;
			}
		}
		protected override void nn_SaveQueryData(OdbQuerySerialization serInfo)
		{
			base.nn_SaveQueryData(serInfo);
			serInfo.SetValue("Application", this, this._fld__Application, this._fld__Application, typeof(System.String));
			// Active goes through IntegerValueAttribute.ValueToDS before it is recorded, while
			// Application is passed unchanged.
			serInfo.SetValue("Active", this, IntegerValueAttribute.ValueToDS(_fld__Active), IntegerValueAttribute.ValueToDS(_fld__Active), typeof(System.Int32));
		}
		/// <summary>
		/// Both conditions are assigned before LoadAll, so the loaded rows reflect these arguments.
		/// </summary>
		public static CmsUrls GetResults(System.String p__Application, System.Int32 p__Active)
		{
			CmsUrls query = new CmsUrls();
			query.Application = p__Application;
			query.Active = p__Active;
			query.LoadAll();
			return query;
		}
	}
		[ToolboxItem(typeof(QueryToolBoxItem))]
		public class CmsUrls_TB : Query
		{
			public override Type	ActualType()
			{
				return typeof(CmsUrls);
			}
		}
		[	Designer(typeof(WebQueryDesigner), typeof(IDesigner)),
			ToolboxData("<{0}:CmsUrls_WB runat=server></{0}:CmsUrls_WB>")]
		public class CmsUrls_WB : Norrinex.ORMapper.WebBinding.WebQuery
		{
			[Browsable(false)]
			public CmsUrls Query
			{
				get
				{
					return (CmsUrls)(object)base.BaseQuery;
				}
				set
				{
					base.BaseQuery = (IBindingList)value;
				}
			}
			protected override IOdbView CreateInstance()
			{
				// Gives the web query a CmsUrl as its row type.
				return new CmsUrl();
			}
		}
}
