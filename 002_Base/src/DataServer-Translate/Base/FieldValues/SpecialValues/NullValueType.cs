/*
 * Marks a query property that is tested against database null. The attribute persists as DBNull
 * and rejects any query condition other than equality or inequality. Its generator skips the
 * view-save and query-result phases and hands every other phase to the base generator.
 */
using System;
using System.Reflection;

using Norrinex.ORMapper.Remoting;

namespace Norrinex.ORMapper.Base.Special
{
	public class NullValueAttribute : FieldValueAttribute
	{
		public override Norrinex.ORMapper.Base.Generator.PropertyGenerator PropertyGenerator()
		{
			return new NullQueryGenerator(this);
		}

		[Translatable]
		private const string errNoClass = "NullValueAttribute is designed only for queries";

		[Translatable]
		private const string errSupportedCondition = "Only '==' and '!=' conditions are supported.";

		/// <summary>
		/// Returns, rather than throws, an exception for the first QueryConditionAttribute on the
		/// property type whose condition is neither EQ nor NE. It returns null when every such
		/// attribute passes or there are none.
		/// </summary>
		public override Exception Validate(){
			foreach (QueryConditionAttribute attr in PropertyType.GetCustomAttributes(typeof(QueryConditionAttribute), true))
			{
				if (attr.Condition != QueryCondition.EQ && attr.Condition != QueryCondition.NE)
					return new FendatoException("errSupportedCondition", errSupportedCondition);

			}
			return null;
		}

		public override Type GetPersistType() {
			return typeof(global::System.DBNull);
		}

		public class NullQueryGenerator : global::Norrinex.ORMapper.Base.Generator.PropertyGen
		{
			#region PropietyGenerator class

			internal NullQueryGenerator(NullValueAttribute attr) : base (attr, typeof(global::System.DBNull))
			{
			}

			/// <summary>
			/// Because of these early returns, nothing is emitted for saving the value or for
			/// reading it back from a query result.
			/// </summary>
			public override void InitializePhase(Norrinex.ORMapper.Base.Generator.GeneratorPhase phase, Norrinex.ORMapper.Base.Generator.IGenerateReport report)
			{
				if (phase is Norrinex.ORMapper.Base.Generator.DefineViewSave)
				{
					return; // Do nothing.
				}
				if (phase is Norrinex.ORMapper.Base.Generator.DefineQueryGetResult)
				{
					return; // DON'T generate anything on the query object.
				}
				base.InitializePhase (phase, report);
			}
			#endregion PropietyGenerator class
		}

	}
}
