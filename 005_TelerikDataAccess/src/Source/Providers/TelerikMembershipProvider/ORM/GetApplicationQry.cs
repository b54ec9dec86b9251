/*
 * Defines the by-name application lookup that GetApplication uses. It binds to the stored
 * procedure named in its attribute with at most one row, and its Name parameter is compared for
 * equality against LoweredApplicationName, so callers pass a lower-cased name. A companion class
 * exposes the query type to the designer toolbox.
 */
#pragma warning disable 1591

namespace Telerik.DataAccess.AspnetProviders {
    
    [global::System.ComponentModel.ToolboxItem(false)]
    [global::Norrinex.ORMapper.Base.QueryProcedureAttribute("GetApplicationQry", ProcedureName="telerik_GetApplication", MaxRows=1)]
    public class GetApplicationQry : global::Norrinex.ORMapper.Base.QueryProcedure<Application> {
        /// <param  name="@Name" />
        private string _fld__Name;
        
        public GetApplicationQry() {
        }
        
        /// <param  name="@Name" />
        [global::Norrinex.ORMapper.Base.QueryConditionAttribute(global::Norrinex.ORMapper.Base.QueryCondition.EQ, ConditionField="LoweredApplicationName")]
        [global::Norrinex.ORMapper.Base.StringValueAttribute(Length=256)]
        public virtual string Name {
            get {
                return this._fld__Name;
            }
            set {
                this._fld__Name = value;
            }
        }
        
        
        protected override void nn_SaveQueryData(global::Norrinex.ORMapper.Base.OdbQuerySerialization serInfo) {
            base.nn_SaveQueryData(serInfo);
            // Name has no separate original copy, so the same value is sent as both current and
            // original.
            serInfo.SetValue("Name", this, this._fld__Name, this._fld__Name, typeof(string));
        }
        
        /// <summary>
        /// Builds, fills and returns a query in one call. It does not lower-case the name, unlike
        /// GetApplication.
        /// </summary>
        public static GetApplicationQry GetResults(string p__Name) {
            GetApplicationQry qry = new GetApplicationQry();
            qry.Name = p__Name;
            qry.LoadAll();
            return qry;
        }
    }
    
    [global::System.ComponentModel.ToolboxItem(typeof(global::Norrinex.ORMapper.Base.Designer.QueryToolBoxItem))]
    public class GetApplicationQry_TB : global::Norrinex.ORMapper.Base.Designer.Query {
        public override System.Type ActualType() {
            return typeof(GetApplicationQry);
        }
        
        public GetApplicationQry_TB() {
        }
    }
}
#pragma warning restore 1591
