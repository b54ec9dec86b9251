/*
 * Binds the stored procedure sf_Polls_GetAllAnswers as a query that yields Answer objects, plus a
 * designer toolbox entry whose ActualType points back to that query class.
 */
using System;
using System.ComponentModel;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Base.Designer;

namespace Telerik.Polls
{
	#region Telerik.Polls.GetAllAnswers
	/// <summary>
	/// Represents a GetAllAnswers object in the Polls database.
	/// </summary>
	[ToolboxItem(false)]
	[QueryProcedureAttribute("GetAllAnswers",ProcedureName="sf_Polls_GetAllAnswers")]	
	public class GetAllAnswers: QueryProcedure<Answer>
	{		
		/// <summary>
		/// Adds no parameters of its own; saving defers entirely to the base query data.
		/// </summary>
		protected override void nn_SaveQueryData(OdbQuerySerialization serInfo)
		{
			base.nn_SaveQueryData(serInfo);
			
		}
	}
	
	[ToolboxItem(typeof(Norrinex.ORMapper.Base.Designer.QueryToolBoxItem))]
	public class GetAllAnswers_TB: Norrinex.ORMapper.Base.Designer.Query
	{
		public override Type ActualType()
		{
			return typeof(GetAllAnswers);
		}

	}
	#endregion
}
