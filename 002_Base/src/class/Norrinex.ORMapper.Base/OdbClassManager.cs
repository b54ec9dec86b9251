using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Collection;
using Norrinex.ORMapper.Exceptions;

namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// This class holds a complete list of all data base classes for use by clients.
	/// </summary>
	public static class OdbClassManager
	{
		#region message texts

		[Translatable] private const string errNoItem = "Collection {0} is not strongly typed.";
		private const string errNoClass = "The database class {0} has not been registered. " +
			"Use DataConnection.Initialize or DataConnection.RegisterAssembly to " +
			"register an assembly.";
		private const string errNoQuery = "The query {0} has not been registered. " +
			"Use DataConnection.Initialize or DataConnection.RegisterAssembly to " +
			"register an assembly.";

		#endregion

		// Table of all registered data base  by name
		static Map<string,OdbClassInfo> classesByClassname = new Map<string,OdbClassInfo>();
		static Map<Type,OdbClassInfo> classesByType = new Map<Type,OdbClassInfo>();

		// Table of all registered queries by name
		static Map<string,OdbQueryInfo> queriesByClassname = new Map<string,OdbQueryInfo>();
		static Map<Type,OdbQueryInfo> queriesByType = new Map<Type,OdbQueryInfo>();
		static List<Assembly> registeredAssemblies = new List<Assembly>();

		/// <summary>
		/// Create a database class definition object for each database class and register
		/// it.  This class is usually called during static DataConnection
		/// initialization.
		/// </summary>
		/// <remarks>
		/// Each database class must be registered by an
		/// assembly.  
		/// </remarks>
		/// <param name="assembly">The assembly of interest</param>
		public static void RegisterAssembly(Assembly assembly)
		{
			object[] arv;
			OdbClassInfo acv;
			object[] crv;
			OdbQueryInfo qr;

			lock (classesByClassname)
			{
				// Several providers register the same assembly: register it once.
				if (registeredAssemblies.Contains(assembly))
					return;
				registeredAssemblies.Add(assembly);

				foreach (Type t in assembly.GetTypes())
				{
					arv = t.GetCustomAttributes(typeof(NViewAttribute), false);
					// Obsolete classes (SNObject) are no database classes any more
					if (arv.Length > 0 && !t.IsDefined(typeof(ObsoleteAttribute), false))
					{
						acv = new OdbClassInfo(t);
						classesByClassname.SetAt(acv.EffectiveClassName, acv);
						classesByType.SetAt(t, acv);
					}
				}

				foreach (Type t in assembly.GetTypes())
				{
					crv = t.GetCustomAttributes(typeof(QueryAttribute), true);
					if (crv.Length > 0 && !t.IsGenericTypeDefinition)
					{
						// Exit if we have already registered this assembly.
						if (queriesByType.KeyPos(t) >= 0)
						{
							return;
						}
                        
						qr = new OdbQueryInfo(t);
						queriesByClassname.SetAt(qr.EffectiveQueryName, qr);
						queriesByType.SetAt(t, qr);
					}
				}

			}		
		}

        public static Type QueryType(Type queryClass)
        {
            PropertyInfo pi = queryClass.GetProperty("Item",
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

            if (pi == null)
            {
                throw new FendatoException("errNoItem", errNoItem, queryClass.FullName);
            }

            return pi.PropertyType; 
        }

        public static bool IsTypedList(Type objectType)
        {
            PropertyInfo pi = objectType.GetProperty("Item",
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

            if (pi == null)
            {
                return false;
            }

            return true;
        }


		/// <summary>
		/// Get OdbClassInfo for a registered class
		/// </summary>
		/// <remarks>
		/// The supplied name is the name of a database class in Pascal case.  For instance,
		/// the class CreditLimits would have a name of "CreditLimits".
		/// </remarks>
		/// <param name="className">Name of the database class</param>
		public static OdbClassInfo GetClassInfo(string className, bool fMustFind)
		{
			OdbClassInfo odbClass = classesByClassname.Lookup(className);

			if (fMustFind && odbClass == null)
			{
				throw new FendatoException("errNoClass", errNoClass, className);
			}

			return odbClass;
		}

		/// <summary>
		/// Get OdbClassInfo for a registered class
		/// </summary>
		/// <param name="classType">Type of the database class</param>
		public static OdbClassInfo GetClassInfo(Type classType, bool fMustFind)
		{
			OdbClassInfo odbClass = classesByType.Lookup(classType);

			if (fMustFind && odbClass == null)
			{
				throw new FendatoException("errNoClass", errNoClass, classType.FullName);
			}

			return odbClass;
		}

		public static List<OdbClassInfo> GetChildClassInfo(Type parentClass)
		{
			return classesByType.FindAll(
				delegate(OdbClassInfo cl) { return cl.ActualClass.BaseType == parentClass; });
		}


		/// <summary>
		/// Information about all classes
		/// </summary>
		public static List<OdbClassInfo> AllClasses
		{
			get
			{
				return classesByType.FindAll(
					delegate(OdbClassInfo cl) { return true; });
			}
		}

		public static List<OdbQueryInfo> AllQueries
		{
			get
			{
				return queriesByClassname.FindAll(
					delegate(OdbQueryInfo cl) { return true; });
			}
		}

		/// <summary>
		/// Get OdbQueryInfo for a registered query
		/// </summary>
		/// <param name="queryName">Name of the query</param>
		public static OdbQueryInfo GetQueryInfo(string queryName, bool fMustFind)
		{
			OdbQueryInfo odbQuery = queriesByClassname.Lookup(queryName);

			if (fMustFind && odbQuery == null)
			{
				throw new FendatoException("errNoQuery", errNoQuery, queryName);
			}

			return odbQuery;
		}

		/// <summary>
		/// Get OdbQueryInfo for a registered query
		/// </summary>
		/// <param name="queryType">Type of the query class</param>
		public static OdbQueryInfo GetQueryInfo(Type queryType, bool fMustFind)
		{
			OdbQueryInfo odbQuery = queriesByType.Lookup(queryType);

			if (fMustFind && odbQuery == null)
			{
				throw new FendatoException("errNoQuery", errNoQuery, queryType.FullName);
			}

			return odbQuery;
		}

		/// <summary>
		/// Find the class in the inheritance chain that carries the data source attribute.
		/// </summary>
		/// <param name="classType">The database class</param>
		public static Type LocateBaseType(Type classType)
		{
			if (classType == typeof(object))
			{
				throw new MetadataException(NNError2.errNNType);
			}

			if (classType.GetCustomAttributes(typeof(DataSourceAttribute), false).Length > 0)
			{
				return classType;
			}

			return LocateBaseType(classType.BaseType);
		}

		/// <summary>
		/// Find the field marked as the given control property, searching the base classes too.
		/// </summary>
		public static FieldValueAttribute LocateControlProperty(Type classType, NControlPropertyTypes controlType, int ordinal)
		{
			foreach (PropertyInfo pi in classType.GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Instance |
				BindingFlags.Public | BindingFlags.NonPublic))
			{
				object[] attribs = pi.GetCustomAttributes(typeof(NControlPropertyAttribute), false);
				if (attribs.Length > 0)
				{
					NControlPropertyAttribute cpa = (NControlPropertyAttribute)attribs[0];
					if (cpa.ControlType == controlType && cpa.Ordinal == ordinal)
					{
						return FieldValueAttribute.GetValueType(classType, pi.Name);
					}
				}
			}

			if (classType.BaseType != null)
			{
				return LocateControlProperty(classType.BaseType, controlType, ordinal);
			}

			return null;
		}

		#region Class list

		/// <summary>
		/// The information about one data base class.
		/// </summary>
		public class OdbClassInfo
		{
			[Translatable] private const string errNoField = "No field named {0}";
			[Translatable] private const string errNoViewUpdate = "View {0} can't be updated.";
			[Translatable] private const string errNoUpdateAccess = "User's current roles don't permit updates to {0}.";
			[Translatable] private const string errLinkName = "The property {0} is not a link in class {1}"; 


			// Cache the the properties
			private FieldValueAttribute modifierProperty;
			private FieldValueAttribute creatorProperty;
			private FieldValueAttribute classTypeProperty;
			private FieldValueAttribute versionProperty;
			private FieldValueAttribute deleteFlagProperty;
			private FieldValueAttribute modifiedProperty;
			private FieldValueAttribute[] primaryKeyProperties;
			private Map<string,FieldValueAttribute[]> foreignKeyProperties;
			private FieldValueAttribute[] fields;

			// The constructor attribute.
			public NViewAttribute NViewInfo;
            public NObjectAttribute NObjectInfo;
			public DataSourceAttribute DataSourceInfo;
			public Type BaseClass;
			public Type ActualClass;

            public override string ToString()
            {
                return ActualClass.Name;
            }

			/// <summary>
			/// Create a OdbClassInfo structure for the class t.
			/// </summary>
			/// <param name="t"></param>
			internal OdbClassInfo(System.Type t)
			{
				
				// Copy the view attribute for faster access
				object[] objAttribs = t.GetCustomAttributes(typeof(NViewAttribute), false);
				NViewInfo = objAttribs[0] as NViewAttribute;
				NObjectInfo = objAttribs[0] as NObjectAttribute;

				// Save the type information
				ActualClass = t;
				BaseClass = OdbClassManager.LocateBaseType(t);

				// Cache the data source
				DataSourceInfo = BaseClass.GetCustomAttributes(typeof(DataSourceAttribute), false)[0] as DataSourceAttribute;

				// Register all fields that contain database infromation attribute mapping
				fields = FieldValueAttribute.GetValueTypes(t);

				// Locate all base fields in the class, including those in base tables
				classTypeProperty = OdbClassManager.LocateControlProperty(t, NControlPropertyTypes.ClassType, 0);
				versionProperty = OdbClassManager.LocateControlProperty(t, NControlPropertyTypes.Version, 0);
				modifiedProperty = OdbClassManager.LocateControlProperty(t, NControlPropertyTypes.Modified, 0);
				modifierProperty = OdbClassManager.LocateControlProperty(t, NControlPropertyTypes.Modifier, 0);
				creatorProperty = OdbClassManager.LocateControlProperty(t, NControlPropertyTypes.Creator, 0);
				deleteFlagProperty = OdbClassManager.LocateControlProperty(t, NControlPropertyTypes.DeleteFlag, 0);

				// This property set is different.  It's possible to have more than
				// one primary key field defined, and they can be in any order.
				List<FieldValueAttribute> primary = new List<FieldValueAttribute>();
				FieldValueAttribute pr;
				int it = 0;
				while ((pr = OdbClassManager.LocateControlProperty(t, NControlPropertyTypes.Identity, it)) != null)
				{
					primary.Add(pr);
					it++;
				}
				primaryKeyProperties = primary.ToArray();
			}

			public string EffectiveClassName
			{
				get
				{
					return this.NViewInfo.EffectiveClassName(this.ActualClass);
				}
			}

			public string TableName
			{
				get
				{
					return this.NObjectInfo.GetTableName(this.ActualClass);
				}
			}

			public string HistoryTableName
			{
				get
				{
					return this.NObjectInfo.GetHistoryTableName(this.ActualClass);
				}
			}

			public string FullViewName
			{
				get
				{
					if (NViewInfo.ViewName != null)
					{
						return NViewInfo.ViewName;
					}

					if (this.IsView)
					{
						return ActualClass.Name;
					}

					if (NObjectInfo.NoProcedures)
					{
						return TableName;
					}

					return TableName + "_view";

				}
			}

			public string FullHistoryViewName
			{
				get
				{
					if (IsView)
					{
						return ActualClass.Name;
					}

					if (NObjectInfo.HistoryViewName != null)
					{
						return NObjectInfo.HistoryViewName;
					}

					return HistoryTableName + "_view";
				}
			}

			public string InsertProcedure
			{
				get
				{
					if (NObjectInfo.InsertProcedure != null)
					{
						return NObjectInfo.InsertProcedure;
					}

					return TableName + "_ins";
				}
			}
			
			public string UpdateProcedure
			{
				get
				{
					if (NObjectInfo.UpdateProcedure != null)
					{
						return NObjectInfo.UpdateProcedure;
					}

					return TableName + "_upd";
				}
			}

			public string DeleteProcedure
			{
				get
				{
					if (NObjectInfo.DeleteProcedure != null)
					{
						return NObjectInfo.DeleteProcedure;
					}

					return TableName + "_del";
				}
			}

			public string PrimaryKeyQueryProcedure
			{
				get
				{
					if (NObjectInfo.PrimaryKeyQueryProcedure != null)
					{
						return NObjectInfo.PrimaryKeyQueryProcedure;
					}

					return TableName + "_pkq";
				}
			}

			public FieldValueAttribute ClassTypeProperty
			{
				get
				{
					return classTypeProperty;
				}
			}

			public FieldValueAttribute VersionProperty
			{
				get
				{
					return versionProperty;	
				}
			}

			public FieldValueAttribute DeleteFlagProperty
			{
				get
				{
					return deleteFlagProperty;
				}
			}

			public FieldValueAttribute ModifiedProperty
			{
				get
				{
					return modifiedProperty;
				}
			}

			public FieldValueAttribute ModifierProperty
			{
				get
				{
					return modifierProperty;
				}
			}

			public FieldValueAttribute CreatorProperty
			{
				get
				{
					return creatorProperty;
				}
			}

			/// <summary>
			/// Return all of the field definitions.
			/// </summary>
			public FieldValueAttribute[] AllFields
			{
				get
				{
					return fields;
				}
			}

			public FieldValueAttribute[] AllDeclaredFields
			{
				get
				{
					List<FieldValueAttribute> fl = new List<FieldValueAttribute>();

					foreach (FieldValueAttribute fv in fields)
					{
						if (ActualClass == BaseClass || fv.DeclaringType == ActualClass)
						{
							fl.Add(fv);
						}
					}

					return fl.ToArray();
				}
			}

			public FieldValueAttribute Find(string fieldName, bool fMustFind)
			{

				foreach (FieldValueAttribute pr in fields)
				{
					if (String.Compare(fieldName, pr.EffectiveFieldName, true) == 0)
					{
						return pr;
					}
				}

				if (fMustFind)
				{
					// Raise an exception because we didn't find the property.
					throw new FendatoException("errNoField", errNoField, fieldName);
				}

				// Don't find the property and not required, return null.
				return null;
			}

			public FieldValueAttribute FindByPropertyName(string propertyName, bool fMustFind)
			{

				foreach (FieldValueAttribute pr in fields)
				{
					if (String.Compare(propertyName, pr.PropertyName, false) == 0)
					{
						return pr;
					}
				}

				if (fMustFind)
				{
					// Raise an exception because we didn't find the property.  It's a
					// MetadataException because it shouldn't be possible to get this.
					throw new MetadataException(NNError2.errFieldName, propertyName, ActualClass.Name);
				}

				// Don't find the property and not required, return null.
				return null;
			}

			public bool IsPrimaryKey(string columnName)
			{
				foreach (FieldValueAttribute pr in this.PrimaryKeyProperties)
				{
					if (String.Compare(pr.EffectiveFieldName, columnName, true) == 0)
					{
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// PrimaryKeyProperties  This array contains all table properties that are marked as
			/// Identity and belong to the primary key.
			/// </summary>
			public FieldValueAttribute[] PrimaryKeyProperties
			{
				get
				{
					return primaryKeyProperties;
				}
			}

			/// <summary>
			/// HistoryPrimaryKeyProperties  This array contains the primary key properties
			/// followed by the version property.
			/// </summary>
			public FieldValueAttribute[] HistoryPrimaryKeyProperties
			{
				get
				{
					if (versionProperty == null)
					{
						throw new MetadataException(NNError2.errNoVersion, this.ActualClass.Name);
					}

					List<FieldValueAttribute> all = new List<FieldValueAttribute>();
					all.AddRange(primaryKeyProperties);
					all.Add(versionProperty);

					return all.ToArray();
				}
			}

			public bool Contains(FieldValueAttribute[] fieldList, FieldValueAttribute field)
			{
				foreach (FieldValueAttribute fieldTest in fieldList)
				{
					if (fieldTest == field)
					{
						return true;
					}
				}

				return false;
			}

			public FieldValueAttribute[] ForeignKeyProperties(string fkLinkName)
			{
				lock (this)
				{
					if (foreignKeyProperties == null)
					{
						foreignKeyProperties = new Map<string,FieldValueAttribute[]>();
					}

					FieldValueAttribute[] prs = foreignKeyProperties.Lookup(fkLinkName);
					if (prs != null)
					{
						return prs;
					}

					LinkToAttribute link = FieldValueAttribute.GetValueType(ActualClass, fkLinkName) as LinkToAttribute;

					if (link == null)
					{
						throw new FendatoException("errLinkName", errLinkName, fkLinkName, this.ActualClass.Name);
					}

					string[] propertyNames = link.LinkFields.Split(',');

					// Allocate the list of property attributes
					prs = new FieldValueAttribute[propertyNames.Length];

					// Put the target property attributes in the array
					for (int it = 0; it < prs.Length; it++)
					{
						prs[it] = FieldValueAttribute.GetValueType(ActualClass, propertyNames[it]);
						if (prs[it] == null)
						{
							throw new FendatoInternalException("Missing linked property {0} in link {2}.{1}", propertyNames[it], ActualClass.FullName, fkLinkName);
						}
					}

					foreignKeyProperties.SetAt(fkLinkName, prs);
					return prs;
				}
			}

			public List<IndexAttribute> Indexes
			{
				get
				{
					List<IndexAttribute> ias = new List<IndexAttribute>();
					foreach (FieldValueAttribute fv in this.AllDeclaredFields)
					{
						foreach (IndexAttribute ia in fv.LocateAttributes<IndexAttribute>())
						{
							if (ia.Order == 0)
							{
								ias.Add(ia);
							}
						}
					}
					return ias;
				}
			}

			public List<FieldValueAttribute> IndexFields(IndexAttribute ia)
			{
				List<FieldValueAttribute> fvs = new List<FieldValueAttribute>();
				List<IndexAttribute> ias = new List<IndexAttribute>();


				foreach (FieldValueAttribute fv in this.AllDeclaredFields)
				{
					foreach (IndexAttribute fa in fv.LocateAttributes<IndexAttribute>())
					{
						if (fa.Index == ia.Index)
						{
							int pos = ias.FindIndex(delegate(IndexAttribute ia2){ return ia2.Order > fa.Order; });
							if (pos >= 0)
							{
								ias.Insert(pos, fa);
								fvs.Insert(pos, fv);
							}
							else
							{
								ias.Add(fa);
								fvs.Add(fv);
							}
						}
					}
				}

				return fvs;
	
			}

			public bool IsView
			{
				get
				{
					return this.NObjectInfo == null;
				}
			}

			public bool IsVirtualView
			{
				get
				{
					return NViewInfo is NDbViewAttribute && ((NDbViewAttribute)NViewInfo).Virtual;
				}
			}

			public List<DBViewClassAttribute> ViewClasses
			{
				get
				{
					// Collect the view attributes
					List<DBViewClassAttribute> Attribs = new List<DBViewClassAttribute>();
					foreach (DBViewClassAttribute Attrib in this.ActualClass.GetCustomAttributes(typeof(DBViewClassAttribute), false))
					{
						Attribs.Add(Attrib);
					}

					// Sort the attribute set so that the "main" table is first
					Attribs.Sort(LinkCompare);

					return Attribs;
				}
			}

			private int LinkCompare(DBViewClassAttribute va1, DBViewClassAttribute va2)
			{
				// Compare link paths by the number of dots.  Less indication table
				// closer to the root.
				int link1 = CountPeriod(va1.LinkPath);
				int link2 = CountPeriod(va2.LinkPath);
				return link1 - link2;
			}

			private int CountPeriod(string p)
			{
				if (p == null)
				{
					return 0;
				}
				int count = 0;
				int position = 0;
				while ((position = p.IndexOf('.', position + 1)) > 0)
				{
					count++;
				}

				return count;
			}


			public void CheckUpdateRights()
			{
				if (this.IsView)
				{
					throw new FendatoException("errNoViewUpdate", errNoViewUpdate, this.ActualClass);
				}

				if (this.NObjectInfo.UpdateAccess == null || this.NObjectInfo.UpdateAccess.Length == 0)
				{
					return;
				}

				if (!DataConnection.HasRight(this.NObjectInfo.UpdateAccess))
				{
					throw new FendatoException("errNoUpdateAccess", errNoUpdateAccess, this.ActualClass);
				}			
			}

			public bool HasReadRights()
			{
				if (this.IsView)
				{
					if (this.NViewInfo.ReadAccess == null || this.NViewInfo.ReadAccess.Length == 0)
					{
						return true;
					}
					return DataConnection.HasRight(this.NViewInfo.ReadAccess);
				}

				if (this.NObjectInfo.ReadAccess == null || this.NObjectInfo.ReadAccess.Length == 0)
				{
					return true;
				}
				return DataConnection.HasRight(this.NObjectInfo.ReadAccess);
			}

			public OdbClassInfo Parent
			{
				get
				{
					return OdbClassManager.GetClassInfo(this.ActualClass.BaseType, true);
				}
			}

			public OdbClassInfo DeclaringClass(FieldValueAttribute fva)
			{
				OdbClassInfo ci = this;
				while (ci.ActualClass != ci.BaseClass)
				{
					if (ci.ActualClass == fva.DeclaringType)
					{
						return ci;
					}
					ci = ci.Parent;
				}

				// It is a static or inherited data base column
				return ci;
			}
		}
        #endregion

        #region Query list

        /// <summary>
        /// The information about one query.
        /// </summary>
        public class OdbQueryInfo
        {
            public OdbClassInfo ClassInfo;
            public QueryAttribute QueryInfo;
            public Type QueryClass;
            public QueryConditionInfo[] Conditions;

            // Comparison class for sorting the conditions in the constructor below
            private class SortOrder : IComparer<QueryConditionInfo>
            {
                public int Compare(QueryConditionInfo x, QueryConditionInfo y)
                {
                    return x.Condition.ConditionSet - y.Condition.ConditionSet;
                }
            }

            /// <summary>
            /// Dfinitions for a query
            /// </summary>
            /// <param name="t"></param>
            internal OdbQueryInfo(Type t)
            {
                object[] objAttribs = t.GetCustomAttributes(typeof(QueryAttribute), false);
                if (objAttribs.Length > 0)
                {
                    QueryInfo = objAttribs[0] as QueryAttribute;
                }
                else
                {
                    QueryInfo = new QueryAttribute(t.Name);
                }
                QueryClass = t;
                ClassInfo = OdbClassManager.GetClassInfo(QueryType(t), true);

                // Now get the conditions
                List<QueryConditionInfo> conds = new List<QueryConditionInfo>();
                foreach (PropertyInfo pr in t.GetProperties(BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                {
                    objAttribs = pr.GetCustomAttributes(typeof(FieldValueAttribute), true);
                    if (objAttribs.Length == 1)
                    {
                        FieldValueAttribute fv = (FieldValueAttribute)objAttribs[0];
                        fv.Init(pr);
                        foreach (QueryConditionAttribute qca in pr.GetCustomAttributes(typeof(QueryConditionAttribute), true))
                        {
                            QueryConditionInfo ci = new QueryConditionInfo();
                            ci.Condition = qca;
                            ci.Field = fv;
                            conds.Add(ci);
                        }
                    }
                }
                if (conds.Count > 0)
                {
                    conds.Sort(new SortOrder());
                    Conditions = conds.ToArray();
                }
            }

            public string EffectiveQueryName
            {
                get
                {
                    return QueryInfo.QueryName;
                }
            }

            public bool IsProcedureQuery
            {
                get
                {
                    return QueryInfo is QueryProcedureAttribute;
                }
            }

            public bool IsHistory
            {
                get
                {
                    return (QueryInfo is QueryProcedureAttribute && ((QueryProcedureAttribute)QueryInfo).History);
                }
            }

            public bool HasProcedure
            {
                get
                {
                    return (QueryInfo is QueryProcedureAttribute && !((QueryProcedureAttribute)QueryInfo).NoProcedure);
                }
            }

            public string EffectiveProcedureName
            {
                get
                {
                    if (QueryInfo is QueryProcedureAttribute)
                    {
                        QueryProcedureAttribute qpa = QueryInfo as QueryProcedureAttribute;
                        if (qpa.ProcedureName != null)
                        {
                            return qpa.ProcedureName;
                        }
                        return qpa.QueryName;
                    }
                    throw new ArgumentException("Query is not a query procedure");
                }
            }

            public string QueryGroup
            {
                get
                {
                    if (QueryInfo is QueryProcedureAttribute)
                    {
                        return ((QueryProcedureAttribute)QueryInfo).Group;
                    }
                    return null;
                }
            }

            public string OrderBy
            {
                get
                {
                    if (QueryInfo is QueryProcedureAttribute)
                    {
                        QueryProcedureAttribute qpa = QueryInfo as QueryProcedureAttribute;
                        return qpa.OrderBy;
                    }
                    throw new ArgumentException("Query is not a query procedure");
                }
            }

            public int MaxRows
            {
                get
                {
                    if (QueryInfo is QueryProcedureAttribute)
                    {
                        QueryProcedureAttribute qpa = QueryInfo as QueryProcedureAttribute;
                        return qpa.MaxRows;
                    }
                    throw new ArgumentException("Query is not a query procedure");
                }
            }
        }

        /// <summary>
        /// A single condition for a query.
        /// </summary>
        public class QueryConditionInfo
        {
            public FieldValueAttribute Field;
            public QueryConditionAttribute Condition;
        }

        #endregion

    }
}
