/*
 * A query without arguments that runs the procedure sf_Polls_GetAllIps and yields IpAddress rows.
 * GetResults is the entry point. GetAllIps_TB is a toolbox companion that only reports the real
 * query type.
 */
#pragma warning disable 1591

namespace Telerik.Polls {
    using System;
    
    
    /// <summary>
    ///RowSet-Type GetAllIps.
    ///</summary>
    [Norrinex.ORMapper.Base.QueryProcedureAttribute("GetAllIps", ProcedureName="sf_Polls_GetAllIps")]
    [System.ComponentModel.ToolboxItem(false)]
    public class GetAllIps : Norrinex.ORMapper.Base.QueryProcedure<IpAddress> {
        
        /// <summary>
        ///Default Constructor
        ///</summary>
        public GetAllIps() {
        }
        
        protected override void nn_SaveQueryData(Norrinex.ORMapper.Base.OdbQuerySerialization serInfo) {
            // No query arguments exist, so only the base data is written.
            base.nn_SaveQueryData(serInfo);
        }
        
        /// <summary>
        ///Query Wrapper.
        ///</summary>
        public static GetAllIps GetResults() {
            // A fresh query is built and fully loaded on every call, so each call runs the
            // procedure again.
            GetAllIps query = new GetAllIps();
            query.LoadAll();
            return query;
        }
    }
    
    /// <summary>
    ///RowSet-Type GetAllIps for toolbox.
    ///</summary>
    [System.ComponentModel.ToolboxItem(typeof(Norrinex.ORMapper.Base.Designer.QueryToolBoxItem))]
    public class GetAllIps_TB : Norrinex.ORMapper.Base.Designer.Query {
        
        /// <summary>
        /// The toolbox entry stands in for GetAllIps and reports that type.
        /// </summary>
        public override System.Type ActualType() {
            return typeof(GetAllIps);
        }
        
        /// <summary>
        ///Default Constructor
        ///</summary>
        public GetAllIps_TB() {
        }
    }
}

#pragma warning restore 1591
