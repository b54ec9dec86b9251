/*
 * Binds the sf_LoadWorkflows stored procedure to WorkflowInstance results filtered by equality on
 * Status and Type, whose values nn_SaveQueryData writes into the query data after the base data.
 */
using System.Runtime.CompilerServices;
using System;
using Norrinex.ORMapper.Base;

namespace Telerik.Workflow {
    [Norrinex.ORMapper.Base.QueryProcedureAttribute("LoadWorkflows", ProcedureName="sf_LoadWorkflows")]
    [System.ComponentModel.ToolboxItem(false)]
    public partial class LoadWorkflows : Norrinex.ORMapper.Base.QueryProcedure<Telerik.Workflow.WorkflowInstance> {
        public LoadWorkflows() {
        }
        
        [Norrinex.ORMapper.Base.EnumValueAttribute()]
        [Norrinex.ORMapper.Base.QueryConditionAttribute(Norrinex.ORMapper.Base.QueryCondition.Equals, ConditionField="Status")]
        public virtual System.Nullable<Telerik.Workflow.WorkflowStatus> Status {
            get;
            set;
        }
        
        /// <summary>
        /// Declared with a string length of 256 for the Type condition.
        /// </summary>
        [Norrinex.ORMapper.Base.QueryConditionAttribute(Norrinex.ORMapper.Base.QueryCondition.Equals, ConditionField="Type")]
        [Norrinex.ORMapper.Base.StringValueAttribute(Length=256)]
        public virtual string Type {
            get;
            set;
        }
        
        protected override void nn_SaveQueryData(Norrinex.ORMapper.Base.OdbQuerySerialization serInfo) {
            base.nn_SaveQueryData(serInfo);
            // Status goes out as its int value, or null when unset, always with declared type int.
            serInfo.SetValue("Status", this, (Status.HasValue ? ((object)((int)(Status.Value))) : null), typeof(int));
            // Type is passed as is, so a null Type is sent as null typed string.
            serInfo.SetValue("Type", this, Type, typeof(string));
        }
    }
}
