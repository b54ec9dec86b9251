/*
 * Declares five stored-procedure query classes over User, each paired with a designer class for
 * the toolbox. Each query class keeps its filter values in private fields behind virtual
 * properties, and the attributes on those properties name the database field and the comparison to
 * use. Its static GetResults creates an instance, sets every property, then calls the inherited
 * LoadAll and returns the loaded query. nn_SaveQueryData writes the same values by property name
 * after the base class's data, passing Guid and DateTime values through ValueToDS and strings
 * unchanged. The query classes are hidden from the toolbox, and each _TB class appears there
 * instead, reporting its query type through ActualType.
 */
namespace Telerik.DataAccess.AspnetProviders {
using System.ComponentModel;

        /// <summary>
        /// Binds the class to the procedure named in ProcedureName and sets MaxRows to 1, which
        /// none of the other query attributes here set.
        /// </summary>
        [Norrinex.ORMapper.Base.QueryProcedureAttribute("GetUserByNameQry", ProcedureName="telerik_GetUserByName", MaxRows=1)]
        [ToolboxItem(false)]
        public class GetUserByNameQry : Norrinex.ORMapper.Base.QueryProcedure<User> {
            /// <summary>
            /// Holds the application filter that the Application property below declares as an
            /// equality condition on ApplicationId.
            /// </summary>
            private global::System.Guid _fld__Application;

            private string _fld__UserName;

            public GetUserByNameQry() {
            }

            [Norrinex.ORMapper.Base.QueryConditionAttribute(global::Norrinex.ORMapper.Base.QueryCondition.EqualProp, ConditionField="ApplicationId")]
            [Norrinex.ORMapper.Base.GuidValueAttribute()]
            public virtual global::System.Guid Application {
                get {
                    return _fld__Application;
                }
                set {
                    _fld__Application = value;
                }
            }
            
            /// <summary>
            /// Declared as an equality condition on LoweredUserName with a string length of 256.
            /// The setter stores the value exactly as given and does no conversion.
            /// </summary>
            [Norrinex.ORMapper.Base.QueryConditionAttribute(global::Norrinex.ORMapper.Base.QueryCondition.EqualProp, ConditionField="LoweredUserName")]
            [Norrinex.ORMapper.Base.StringValueAttribute(Length=256)]
            public virtual string UserName {
                get {
                    return _fld__UserName;
                }
                set {
                    _fld__UserName = value;
                }
            }
            
            /// <summary>
            /// Runs the base serialization first, then adds one entry per condition property. Each
            /// entry is keyed by the property's name and tagged with its CLR type. The Guid is
            /// converted with GuidValueAttribute.ValueToDS, while the string is passed through as
            /// held.
            /// </summary>
            protected override void nn_SaveQueryData(Norrinex.ORMapper.Base.OdbQuerySerialization serInfo) {
                base.nn_SaveQueryData(serInfo);
                serInfo.SetValue("Application", this, global::Norrinex.ORMapper.Base.GuidValueAttribute.ValueToDS(_fld__Application), global::Norrinex.ORMapper.Base.GuidValueAttribute.ValueToDS(_fld__Application), typeof(global::System.Guid));
                serInfo.SetValue("UserName", this, _fld__UserName, _fld__UserName, typeof(string));
            }
            
            /// <summary>
            /// Factory that builds and runs the query in one call. The caller gets back the query
            /// instance itself, with LoadAll already done, rather than a separate result list.
            /// </summary>
            public static GetUserByNameQry GetResults(global::System.Guid p__Application, string p__UserName) {
                GetUserByNameQry query = new GetUserByNameQry();
                query.Application = p__Application;
                query.UserName = p__UserName;
                // LoadAll is called only after both conditions are assigned, so the load sees the
                // application and user name values passed in.
                query.LoadAll();
                return query;
            }
        }
        
        /// <summary>
        /// Designer entry for GetUserByNameQry. The query class is marked ToolboxItem(false), so
        /// this class is the one that appears in the toolbox, through QueryToolBoxItem.
        /// </summary>
        [ToolboxItem(typeof(Norrinex.ORMapper.Base.Designer.QueryToolBoxItem))]
        public class GetUserByNameQry_TB : Norrinex.ORMapper.Base.Designer.Query {

            /// <summary>
            /// Returns the query class this toolbox entry represents, so the designer can work with
            /// GetUserByNameQry while the toolbox shows this class.
            /// </summary>
            public override global::System.Type ActualType() {
                return typeof(GetUserByNameQry);
            }
            
            public GetUserByNameQry_TB() {
            }
        }

        /// <summary>
        /// Unlike GetUserByNameQry, this query has a single condition and sets no MaxRows in its
        /// attribute.
        /// </summary>
        [ToolboxItem(false)]
        [Norrinex.ORMapper.Base.QueryProcedureAttribute("GetAllUsersQry", ProcedureName="telerik_GetAllUsers")]
        public class GetAllUsersQry : Norrinex.ORMapper.Base.QueryProcedure<User> {
            private global::System.Guid _fld__Application;

            public GetAllUsersQry() {
            }

            [Norrinex.ORMapper.Base.QueryConditionAttribute(global::Norrinex.ORMapper.Base.QueryCondition.EqualProp, ConditionField="ApplicationId")]
            [Norrinex.ORMapper.Base.GuidValueAttribute()]
            public virtual global::System.Guid Application {
                get {
                    return _fld__Application;
                }
                set {
                    _fld__Application = value;
                }
            }
            
            /// <summary>
            /// Writes only the Application entry, because Application is this query's only
            /// condition property.
            /// </summary>
            protected override void nn_SaveQueryData(Norrinex.ORMapper.Base.OdbQuerySerialization serInfo) {
                base.nn_SaveQueryData(serInfo);
                serInfo.SetValue("Application", this, global::Norrinex.ORMapper.Base.GuidValueAttribute.ValueToDS(_fld__Application), global::Norrinex.ORMapper.Base.GuidValueAttribute.ValueToDS(_fld__Application), typeof(global::System.Guid));
            }
            
            /// <summary>
            /// Sets the one condition, then calls LoadAll and returns the loaded query.
            /// </summary>
            public static GetAllUsersQry GetResults(global::System.Guid p__Application) {
                GetAllUsersQry query = new GetAllUsersQry();
                query.Application = p__Application;
                query.LoadAll();
                return query;
            }
        }
        
        /// <summary>
        /// Toolbox counterpart of GetAllUsersQry, which is itself hidden by ToolboxItem(false).
        /// </summary>
        [ToolboxItem(typeof(Norrinex.ORMapper.Base.Designer.QueryToolBoxItem))]
        public class GetAllUsersQry_TB : Norrinex.ORMapper.Base.Designer.Query {

            public override global::System.Type ActualType() {
                return typeof(GetAllUsersQry);
            }
            
            public GetAllUsersQry_TB() {
            }
        }

        /// <summary>
        /// Same shape as GetUserByNameQry except that it sets no MaxRows and the user name
        /// condition uses Beginswith instead of EqualProp.
        /// </summary>
        [Norrinex.ORMapper.Base.QueryProcedureAttribute("FindUsersByNameQry", ProcedureName="telerik_FindUsersByName")]
        [ToolboxItem(false)]
        public class FindUsersByNameQry : Norrinex.ORMapper.Base.QueryProcedure<User> {
            private global::System.Guid _fld__Application;

            private string _fld__UserName;

            public FindUsersByNameQry() {
            }

            [Norrinex.ORMapper.Base.QueryConditionAttribute(global::Norrinex.ORMapper.Base.QueryCondition.EqualProp, ConditionField="ApplicationId")]
            [Norrinex.ORMapper.Base.GuidValueAttribute()]
            public virtual global::System.Guid Application {
                get {
                    return _fld__Application;
                }
                set {
                    _fld__Application = value;
                }
            }
            
            /// <summary>
            /// Declared as a Beginswith condition on LoweredUserName. For example, a UserName of
            /// "jo" is meant to select rows whose LoweredUserName starts with "jo", such as "john",
            /// rather than only the exact value "jo".
            /// </summary>
            [Norrinex.ORMapper.Base.QueryConditionAttribute(global::Norrinex.ORMapper.Base.QueryCondition.Beginswith, ConditionField="LoweredUserName")]
            [Norrinex.ORMapper.Base.StringValueAttribute(Length=256)]
            public virtual string UserName {
                get {
                    return _fld__UserName;
                }
                set {
                    _fld__UserName = value;
                }
            }
            
            /// <summary>
            /// Writes Application and then UserName, keyed by their property names. The string goes
            /// through unchanged.
            /// </summary>
            protected override void nn_SaveQueryData(Norrinex.ORMapper.Base.OdbQuerySerialization serInfo) {
                base.nn_SaveQueryData(serInfo);
                serInfo.SetValue("Application", this, global::Norrinex.ORMapper.Base.GuidValueAttribute.ValueToDS(_fld__Application), global::Norrinex.ORMapper.Base.GuidValueAttribute.ValueToDS(_fld__Application), typeof(global::System.Guid));
                serInfo.SetValue("UserName", this, _fld__UserName, _fld__UserName, typeof(string));
            }
            
            /// <summary>
            /// Assigns both conditions before LoadAll, as in the other GetResults methods, then
            /// returns the loaded query.
            /// </summary>
            public static FindUsersByNameQry GetResults(global::System.Guid p__Application, string p__UserName) {
                FindUsersByNameQry query = new FindUsersByNameQry();
                query.Application = p__Application;
                query.UserName = p__UserName;
                query.LoadAll();
                return query;
            }
        }
        
        /// <summary>
        /// Toolbox entry that maps to FindUsersByNameQry through ActualType.
        /// </summary>
        [ToolboxItem(typeof(Norrinex.ORMapper.Base.Designer.QueryToolBoxItem))]
        public class FindUsersByNameQry_TB : Norrinex.ORMapper.Base.Designer.Query {

            public override global::System.Type ActualType() {
                return typeof(FindUsersByNameQry);
            }
            
            public FindUsersByNameQry_TB() {
            }
        }

        /// <summary>
        /// Filters users by application and by an email prefix, using the same layout as
        /// FindUsersByNameQry.
        /// </summary>
        [Norrinex.ORMapper.Base.QueryProcedureAttribute("FindUsersByEmailQry", ProcedureName="telerik_FindUsersByEmail")]
        [ToolboxItem(false)]
        public class FindUsersByEmailQry : Norrinex.ORMapper.Base.QueryProcedure<User> {
            private global::System.Guid _fld__Application;

            /// <summary>
            /// Backs the Email property, whose attribute compares it against LoweredEmail rather
            /// than a field named Email.
            /// </summary>
            private string _fld__Email;
            
            public FindUsersByEmailQry() {
            }

            [Norrinex.ORMapper.Base.QueryConditionAttribute(global::Norrinex.ORMapper.Base.QueryCondition.EqualProp, ConditionField="ApplicationId")]
            [Norrinex.ORMapper.Base.GuidValueAttribute()]
            public virtual global::System.Guid Application {
                get {
                    return _fld__Application;
                }
                set {
                    _fld__Application = value;
                }
            }
            
            /// <summary>
            /// Declared as a Beginswith condition, so the value acts as a prefix of LoweredEmail.
            /// The length is declared as 256, matching the user name conditions.
            /// </summary>
            [Norrinex.ORMapper.Base.QueryConditionAttribute(global::Norrinex.ORMapper.Base.QueryCondition.Beginswith, ConditionField="LoweredEmail")]
            [Norrinex.ORMapper.Base.StringValueAttribute(Length=256)]
            public virtual string Email {
                get {
                    return _fld__Email;
                }
                set {
                    _fld__Email = value;
                }
            }
            
            protected override void nn_SaveQueryData(Norrinex.ORMapper.Base.OdbQuerySerialization serInfo) {
                base.nn_SaveQueryData(serInfo);
                serInfo.SetValue("Application", this, global::Norrinex.ORMapper.Base.GuidValueAttribute.ValueToDS(_fld__Application), global::Norrinex.ORMapper.Base.GuidValueAttribute.ValueToDS(_fld__Application), typeof(global::System.Guid));
                // The key is "Email" to match the property name. Like the user name strings, the
                // value is not run through a ValueToDS converter.
                serInfo.SetValue("Email", this, _fld__Email, _fld__Email, typeof(string));
            }
            
            /// <summary>
            /// Sets Application and Email in that order, calls LoadAll, and returns the loaded
            /// query.
            /// </summary>
            public static FindUsersByEmailQry GetResults(global::System.Guid p__Application, string p__Email) {
                FindUsersByEmailQry query = new FindUsersByEmailQry();
                query.Application = p__Application;
                query.Email = p__Email;
                query.LoadAll();
                return query;
            }
        }
        
        /// <summary>
        /// Toolbox entry that maps to FindUsersByEmailQry.
        /// </summary>
        [ToolboxItem(typeof(Norrinex.ORMapper.Base.Designer.QueryToolBoxItem))]
        public class FindUsersByEmailQry_TB : Norrinex.ORMapper.Base.Designer.Query {

            public override global::System.Type ActualType() {
                return typeof(FindUsersByEmailQry);
            }
            
            public FindUsersByEmailQry_TB() {
            }
        }

        /// <summary>
        /// The only query here whose second condition is a date. It filters on LastActivityDate
        /// with a greater-or-equal comparison instead of a string match.
        /// </summary>
        [ToolboxItem(false)]
        [Norrinex.ORMapper.Base.QueryProcedureAttribute("GetUsersByActivityQry", ProcedureName="telerik_GetUsersByActivity")]
        public class GetUsersByActivityQry : Norrinex.ORMapper.Base.QueryProcedure<User> {
            private global::System.Guid _fld__Application;

            /// <summary>
            /// As a DateTime field it holds DateTime.MinValue until ActivityDate is set. GetResults
            /// always sets it before loading.
            /// </summary>
            private global::System.DateTime _fld__ActivityDate;

            public GetUsersByActivityQry() {
            }
            
            [Norrinex.ORMapper.Base.QueryConditionAttribute(global::Norrinex.ORMapper.Base.QueryCondition.EqualProp, ConditionField="ApplicationId")]
            [Norrinex.ORMapper.Base.GuidValueAttribute()]
            public virtual global::System.Guid Application {
                get {
                    return _fld__Application;
                }
                set {
                    _fld__Application = value;
                }
            }
            
            /// <summary>
            /// Declared as a GreaterEqual condition on LastActivityDate, so the value is an
            /// inclusive lower bound. It carries DateValueAttribute in place of
            /// StringValueAttribute.
            /// </summary>
            [Norrinex.ORMapper.Base.QueryConditionAttribute(global::Norrinex.ORMapper.Base.QueryCondition.GreaterEqual, ConditionField="LastActivityDate")]
            [Norrinex.ORMapper.Base.DateValueAttribute()]
            public virtual global::System.DateTime ActivityDate {
                get {
                    return _fld__ActivityDate;
                }
                set {
                    _fld__ActivityDate = value;
                }
            }
            
            protected override void nn_SaveQueryData(Norrinex.ORMapper.Base.OdbQuerySerialization serInfo) {
                base.nn_SaveQueryData(serInfo);
                serInfo.SetValue("Application", this, global::Norrinex.ORMapper.Base.GuidValueAttribute.ValueToDS(_fld__Application), global::Norrinex.ORMapper.Base.GuidValueAttribute.ValueToDS(_fld__Application), typeof(global::System.Guid));
                // The date goes through DateValueAttribute.ValueToDS, just as the Guid goes
                // through GuidValueAttribute.ValueToDS, before being stored under "ActivityDate".
                serInfo.SetValue("ActivityDate", this, global::Norrinex.ORMapper.Base.DateValueAttribute.ValueToDS(_fld__ActivityDate), global::Norrinex.ORMapper.Base.DateValueAttribute.ValueToDS(_fld__ActivityDate), typeof(global::System.DateTime));
            }
            
            /// <summary>
            /// Assigns the application and the activity date bound, then calls LoadAll and returns
            /// the loaded query.
            /// </summary>
            public static GetUsersByActivityQry GetResults(global::System.Guid p__Application, global::System.DateTime p__ActivityDate) {
                GetUsersByActivityQry query = new GetUsersByActivityQry();
                query.Application = p__Application;
                query.ActivityDate = p__ActivityDate;
                query.LoadAll();
                return query;
            }
        }
        
        /// <summary>
        /// Toolbox entry that maps to GetUsersByActivityQry through ActualType.
        /// </summary>
        [ToolboxItem(typeof(Norrinex.ORMapper.Base.Designer.QueryToolBoxItem))]
        public class GetUsersByActivityQry_TB : Norrinex.ORMapper.Base.Designer.Query {

            public override global::System.Type ActualType() {
                return typeof(GetUsersByActivityQry);
            }
            
            public GetUsersByActivityQry_TB() {
            }
        }
    }
