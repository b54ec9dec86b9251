/*
 * Describes a query over WorkflowInstance records that matches their ID field against WorkflowID,
 * tied by its attributes to a named database procedure; its parameter data is written by extending
 * the base query's save step.
 */
using System.Runtime.CompilerServices;
using System;
using Norrinex.ORMapper.Base;

namespace Telerik.Workflow {
    [Norrinex.ORMapper.Base.QueryProcedureAttribute("GetWorkflow", ProcedureName="sf_GetWorkflow")]
    [System.ComponentModel.ToolboxItem(false)]
    public partial class GetWorkflow : Norrinex.ORMapper.Base.QueryProcedure<Telerik.Workflow.WorkflowInstance> {
        public GetWorkflow() {
        }
        
        [Norrinex.ORMapper.Base.QueryConditionAttribute(Norrinex.ORMapper.Base.QueryCondition.Equals, ConditionField="ID")]
        [Norrinex.ORMapper.Base.GuidValueAttribute()]
        public virtual System.Guid WorkflowID {
            get;
            set;
        }
        
        protected override void nn_SaveQueryData(Norrinex.ORMapper.Base.OdbQuerySerialization serInfo) {
            base.nn_SaveQueryData(serInfo);
            // The base data is saved first, then WorkflowID is added under its own name as a Guid,
            // so the procedure receives the ID being searched for.
            serInfo.SetValue("WorkflowID", this, WorkflowID, typeof(System.Guid));
        }
    }
}
