/*
 * Design-time toolbox entry for the LoadWorkflows query, where ActualType reports LoadWorkflows as
 * the query class this entry represents.
 */
using Norrinex.ORMapper.Base.Designer;
using Norrinex.Base.Generator;

using System;

namespace Telerik.Workflow {
    [System.ComponentModel.ToolboxItem(typeof(Norrinex.ORMapper.Base.Designer.QueryToolBoxItem))]
    public partial class LoadWorkflows_TB : Norrinex.ORMapper.Base.Designer.Query {
        public override System.Type ActualType() {
            return typeof(Telerik.Workflow.LoadWorkflows);
        }
    }
}
