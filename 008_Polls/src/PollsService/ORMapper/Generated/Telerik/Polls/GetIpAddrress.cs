/*
 * A query that runs the procedure sf_Polls_GetIpAddress to find the IpAddress rows whose Address
 * and PollID both equal the given arguments. The two arguments are stored in plain fields, written
 * into the query data by nn_SaveQueryData, and set by GetResults before it loads. GetIpAddress_TB
 * only reports the real query type for the toolbox.
 */
#pragma warning disable 1591

namespace Telerik.Polls {
    using System;
    
    
    /// <summary>
    ///RowSet-Type GetIpAddress.
    ///</summary>
    [Norrinex.ORMapper.Base.QueryProcedureAttribute("GetIpAddress", ProcedureName="sf_Polls_GetIpAddress")]
    [System.ComponentModel.ToolboxItem(false)]
    public class GetIpAddress : Norrinex.ORMapper.Base.QueryProcedure<IpAddress> {
        
        /// <summary>
        /// These hold the argument values only. Unlike the row class, there is no original copy and
        /// no change event.
        /// </summary>
        private string _fld__IpAddress;
        
        private System.Guid _fld__PollID;
        
        /// <summary>
        ///Default Constructor
        ///</summary>
        public GetIpAddress() {
        }
        
        /// <summary>
        ///Property for query argument IpAddress.
        ///</summary>
        [Norrinex.ORMapper.Base.QueryConditionAttribute(Norrinex.ORMapper.Base.QueryCondition.Equal, ConditionField="Address")]
        [Norrinex.ORMapper.Base.StringValueAttribute(Length=16)]
        public virtual string IpAddress {
            get {
                return this._fld__IpAddress;
            }
            set {
                // The setter stores the value without any check.
                this._fld__IpAddress = value;
            }
        }
        
        /// <summary>
        ///Property for query argument PollID.
        ///</summary>
        [Norrinex.ORMapper.Base.GuidValueAttribute()]
        [Norrinex.ORMapper.Base.QueryConditionAttribute(Norrinex.ORMapper.Base.QueryCondition.Equal, ConditionField="PollID")]
        public virtual System.Guid PollID {
            get {
                return this._fld__PollID;
            }
            set {
                this._fld__PollID = value;
            }
        }
        
        protected override void nn_SaveQueryData(Norrinex.ORMapper.Base.OdbQuerySerialization serInfo) {
            base.nn_SaveQueryData(serInfo);
            // The same value is passed as both current and original, since a query argument has no
            // earlier value.
            serInfo.SetValue("IpAddress", this, this._fld__IpAddress, this._fld__IpAddress, typeof(string));
            // The Guid goes through ValueToDS, as in the row class's save.
            serInfo.SetValue("PollID", this, Norrinex.ORMapper.Base.GuidValueAttribute.ValueToDS(this._fld__PollID), Norrinex.ORMapper.Base.GuidValueAttribute.ValueToDS(this._fld__PollID), typeof(System.Guid));
        }
        
        /// <summary>
        ///Query Wrapper.
        ///</summary>
        public static GetIpAddress GetResults(string p__IpAddress, System.Guid p__PollID) {
            // Both arguments are set before LoadAll, so the load runs with them. For example,
            // GetResults(address, pollId) returns the rows recorded for that address on that poll.
            GetIpAddress query = new GetIpAddress();
            query.IpAddress = p__IpAddress;
            query.PollID = p__PollID;
            query.LoadAll();
            return query;
        }
    }
    
    /// <summary>
    ///RowSet-Type GetIpAddress for toolbox.
    ///</summary>
    [System.ComponentModel.ToolboxItem(typeof(Norrinex.ORMapper.Base.Designer.QueryToolBoxItem))]
    public class GetIpAddress_TB : Norrinex.ORMapper.Base.Designer.Query {
        
        /// <summary>
        /// The toolbox entry stands in for GetIpAddress and reports that type.
        /// </summary>
        public override System.Type ActualType() {
            return typeof(GetIpAddress);
        }
        
        /// <summary>
        ///Default Constructor
        ///</summary>
        public GetIpAddress_TB() {
        }
    }
}

#pragma warning restore 1591
