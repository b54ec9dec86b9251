using System;
using System.ComponentModel;
using Norrinex.ORMapper.Base;

namespace Telerik.Cms
{
	/// <summary>
	///		Defines data and behaviour for collections of objets of type PageTemplate.
	///		Note that we use indirection via a "non-multi" language, C#.
	///	</summary>
	[QueryProcedure("ActiveTemplates", ProcedureName="sf_ActiveTemplates")]
	[ToolboxItem(false)]
	public class ActiveTemplates: QueryProcedure<PageTemplate>
	{
		private String _fld__Application;
		private Int32 _fld__Broken;

		/// <summary>
		///		Constructor for class ActiveTemplates.
		/// </summary>
		public ActiveTemplates()
		{
		}


		/// <summary>
		///		Accessor (get/set) for property Application.
		/// </summary>
		[QueryCondition(QueryCondition.Equal, ConditionField="Application", Optional = true)]
		[Norrinex.ORMapper.Base.StringValue(Length=50)]
		public virtual String Application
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

		/// <summary>
		///		Accessor (get/set) for property Broken.
		/// </summary>
		[QueryCondition(QueryCondition.Equal, ConditionField="Broken")]
		[Norrinex.ORMapper.Base.IntegerValue]
		public virtual Int32 Broken
		{
			get
			{
				return this._fld__Broken;
			}
			set
			{
				this._fld__Broken = value;
			}
		}

		/// <summary>
		///		Virtual helper to save condition and result data.
		/// </summary>
		protected override void nn_SaveQueryData(Norrinex.ORMapper.Base.OdbQuerySerialization serInfo)
		{
			base.nn_SaveQueryData(serInfo);
			serInfo.SetValue("Application", this, this._fld__Application, this._fld__Application, typeof(System.String));
			serInfo.SetValue("Broken", this, Norrinex.ORMapper.Base.IntegerValueAttribute.ValueToDS(this._fld__Broken), Norrinex.ORMapper.Base.IntegerValueAttribute.ValueToDS(this._fld__Broken), typeof(System.Int32));
		}

		/// <summary>
		///		Get results of ActiveTemplates.
		/// </summary>
		public static ActiveTemplates GetResults(System.String p__Application, System.Int32 p__Broken)
		{
			ActiveTemplates query = new ActiveTemplates();
			query.Application = p__Application;
			query.Broken = p__Broken;
			query.LoadAll();		// Execute query.
			return query;
		}
	}
	/// <summary>
	///		Toolbox item for class ActiveTemplates.
	/// </summary>
	[ToolboxItem(typeof(Norrinex.ORMapper.Base.Designer.QueryToolBoxItem))]
	public class ActiveTemplates_TB: Norrinex.ORMapper.Base.Designer.Query
	{

		/// <summary>
		///		Return query class.
		/// </summary>
		public override Type ActualType()
		{
			return typeof(ActiveTemplates);
		}
	}
}
