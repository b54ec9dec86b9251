/*
 * Binds the sf_AllWorkflows stored procedure to WorkflowInstance results, with an optional Status
 * filter matched by equality and written into the query data.
 */
using System.Runtime.CompilerServices;
using System;
using Norrinex.ORMapper.Base;

namespace Telerik.Workflow {
    [Norrinex.ORMapper.Base.QueryProcedureAttribute("AllWorkflows", ProcedureName="sf_AllWorkflows")]
    [System.ComponentModel.ToolboxItem(false)]
    public partial class AllWorkflows : Norrinex.ORMapper.Base.QueryProcedure<Telerik.Workflow.WorkflowInstance> {
        public AllWorkflows() {
        }
        
        [Norrinex.ORMapper.Base.EnumValueAttribute()]
        [Norrinex.ORMapper.Base.QueryConditionAttribute(Norrinex.ORMapper.Base.QueryCondition.Equals, ConditionField="Status")]
        public virtual System.Nullable<Telerik.Workflow.WorkflowStatus> Status {
            get;
            set;
        }
        
        protected override void nn_SaveQueryData(Norrinex.ORMapper.Base.OdbQuerySerialization serInfo) {
            base.nn_SaveQueryData(serInfo);
            // The enum goes out as its int value with declared type int; an unset Status is sent
            // as null, still typed int.
            serInfo.SetValue("Status", this, (Status.HasValue ? ((object)((int)(Status.Value))) : null), typeof(int));
        }
    }
}
