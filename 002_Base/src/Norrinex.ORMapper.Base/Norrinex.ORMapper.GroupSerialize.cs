using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Reflection;
using System.Xml.Serialization;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Collection;



namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// Holds group names parsed from a comma-separated string. For example " a, b" is stored as
	/// ["a","b"] and read back as "a,b".
	/// </summary>
	public struct GroupList
	{
		private string[] groups;

		public string Groups {
			get {
				if (groups != null) {
					return String.Join(",",groups);
				} else {
					return null;
				}
			}
			set {
				groups = value.Split(',');
				for (int index=0; index < groups.Length; index++) {
					groups[index] = groups[index].Trim();
				}
			}
		}

		/// <summary>
		/// Exact, case-sensitive match. Returns false when Groups was never set.
		/// </summary>
		public bool HasGroup(string group)
		{
			if (groups == null) {
				return false;
			}
			for (int index=0; index < groups.Length; index++) {
				if (group == groups[index]) {
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// This class serializes a set of database classes to an XML file or stream
	/// without creating any connections or relating this information to database
	/// connections.The objects can be later restored into memory as they were saved, and can
	/// be written into databases at any time.
	/// </summary>
	public class GroupSerialize
	{
		[Translatable]		// This resource string can be modified when installing the product
		private const string errMultipleTransaction = "The save includes several objects belonging to different transactions.";

		[Translatable]		// This resource string can be modified when installing the product
		private const string errMultipleProviders = "The save includes data from several data providers.";

		/// <summary>
		/// Bookkeeping tables start with "$" so GroupLoader can tell them apart from class tables,
		/// which it skips by that prefix.
		/// </summary>
		internal const string RootTable = "$roots";
		internal const string GroupTable = "$group";
		internal const string GroupFieldName = "$groupName";


		private bool                     fCheckErrors;
		private OdbDataProvider          usedProvider;
		private Transaction              usedTransaction;
		private DataSet                  contents;
		private long                     rowIDCount;
		/// <summary>
		/// Maps each saved object to its row id. Objects saved without a root are stored with id 0.
		/// </summary>
		private Map<IOdbView,long>  rows = new Norrinex.ORMapper.Collection.Map<IOdbView,long> ();
		private string                   groupName;

		/// Create a GroupSerialize class for serializing a set of
		/// database classes to a file or stream without creating any connections or 
		/// relating this information to database connections.
		public GroupSerialize()
		{
			fCheckErrors = true;
			contents = new DataSet();
		}
		/// Create a GroupSerialize class for serializing a set of
		/// database classes to a file or stream without creating any connections or 
		/// relating this information to database connections. The enumerated groups
		/// are stored in the database set.
		/// <param name="groupName"></param>
		public GroupSerialize(string groupName)
		{
			fCheckErrors = true;
			contents = new DataSet();
			DataTable groupTable = contents.Tables.Add(GroupTable);
			groupTable.Columns.Add(GroupFieldName, typeof(string));
			DataRow groupRow = groupTable.NewRow();
			groupRow[GroupFieldName] = groupName;
			groupTable.Rows.Add(groupRow);
			groupRow.AcceptChanges();
			this.groupName = groupName;
		}

		/// Create a GroupSerialize class for serializing a set of
		/// database classes to a file or stream without creating any connections or 
		/// relating this information to database connections.
		/// <param name="fCheck">If set to false consistency checks are disabled. This should only be used for 
		/// testing purposes.</param>
		public GroupSerialize(bool fCheck)
		{
			fCheckErrors = fCheck;
			contents = new DataSet();
		}


		/// <summary>
		/// Gets the resulting output dataset. This dataset is
		/// directly serializable with the XmlSerializer class, with
		/// no further need for custom persistence serialization.
		/// </summary>
		public DataSet Data {
			get {
				return contents;
			}
		}




		/// <summary>
		/// Adds entire list of objects to serialization
		/// file.
		/// </summary>
		/// <param name="root">Name of list. This can be obtained through LoadContext-&gt;GetRoot()</param>
		/// <param name="list">List to include.</param>
		public void Add(string root, System.Collections.IList list)
		{
			// Save root information
			if (root != null) {
				// The list's own root row has index 0, no $id and the list type in $type.
				// GroupLoader builds the list from this row. Element rows use index+1, so they are
				// 1-based.
				DataRow rootRow = RootsTable().NewRow();
				rootRow["$root"] = root;
				rootRow["$index"] = 0;
				rootRow["$type"] = list.GetType().AssemblyQualifiedName;
				RootsTable().Rows.Add(rootRow);
				rootRow.AcceptChanges();
			}

			// Save elements of list.
			for (int index = 0; index < list.Count; index++) {
				Add(root, index +1, (IOdbView)list[index]);
			}

			// Save members of groups by scanning memeber objects
         			if (groupName != null) {
            				GroupEnumerator groups = new GroupEnumerator(groupName);
            				groups.ScanCollection(list);
            				foreach(IOdbView dbClass in groups) {
               					Add(root, -1, dbClass);
            				}
         			}
		}

		/// <summary>
		/// Adds single object to serialization file.
		/// </summary>
		/// <param name="root">Name of list. This can be obtained through LoadContext-&gt;GetRoot()</param>
		/// <param name="dbClass">One single database class to include.</param>
		public void Add(string root, IOdbView dbClass)
		{
			// Index 0 without $type makes GroupLoader map the root name directly to this object.
			Add(root, 0, dbClass);
         		if (groupName != null) {
            			GroupEnumerator groups = new GroupEnumerator(groupName);
            			groups.ScanRoot(dbClass);
            			foreach(IOdbView member in groups) {
               		   		Add(root, -1, member);
            			}
         		}
		}

		/// <summary>
		/// Adds single object to serialization file. The object can be 
		/// accessed through the iterator of the LoadContext class.
		/// </summary>
		/// <param name="dbClass"></param>
		public void Add(IOdbView dbClass)
		{
			this.Add(null, dbClass);
		}
		/// <summary>
		/// Adds list of object to serialization file. The object can be 
		/// accessed through the iterator of the LoadContext class.
		/// </summary>
		/// <param name="dbList"></param>
		public void Add(System.Collections.IList dbList)
		{
			this.Add(null, dbList);
		}

		/// <summary>
		/// Common subfunction of Add(root, dbClass) and Add(object).
		/// </summary>
		/// <param name="root">For rooted resulttree the name of the root. Set to null for no root</param>
		/// <param name="index">For rooted resulttree the index on the root.</param>
		/// <param name="dbClass"></param>
		private void Add(string root, int index, IOdbView dbClass)
		{

			OdbSerializationSaveSingle outputSingle;

			// Without a root, an object is saved once, with id 0 and no root row. With a root, ids
			// start at 1 because rowIDCount is pre-incremented. An object that was already saved
			// only gets another root row pointing at its first id.
			if (root == null) {
				if (rows.HasKey(dbClass)) {		// Don't save double copies in tree without roots
					return;
				}
				outputSingle = new OdbSerializationSaveSingle(contents, 0L, false);
				rows.SetAt(dbClass, 0);
			} else {
				if (rows.HasKey(dbClass)) {		// Save only index information.
					AddIndexInfo(rows.GetAt(dbClass),  root, index, dbClass);
					return;
				}

				// The flag is true only for an IOdbClass that currently belongs to a transaction.
				outputSingle = new OdbSerializationSaveSingle(contents, (rowIDCount += 1), (dbClass is IOdbClass) && (((IOdbClass)dbClass).CurrentTransaction != null));
				AddIndexInfo(rowIDCount, root, index, dbClass);
				rows.SetAt(dbClass, rowIDCount);
			}


			dbClass.SaveDSData(outputSingle);
			outputSingle.GetResult();
		}

		/// <summary>
		/// Add root information
		/// </summary>
		/// <param name="id"></param>
		/// <param name="root"></param>
		/// <param name="index"></param>
		/// <param name="dbClass"></param>
		private void AddIndexInfo(long id, string root, int index, IOdbView  dbClass)
		{
			DataRow rootRow = RootsTable().NewRow();
			rootRow["$id"] = id;
			rootRow["$root"] = root;
			rootRow["$index"] = index;

			// While fCheckErrors is set, all rooted objects must share one transaction and one
			// provider; objects with no transaction are not checked against it. Unrooted objects
			// never reach this check.
			if (dbClass is IOdbClass) {
				IOdbClass dbClassImpl = (IOdbClass)dbClass;
				if (dbClassImpl.CurrentTransaction != null) {
					if (usedTransaction != null) {
						if (fCheckErrors && usedTransaction != dbClassImpl.CurrentTransaction) {
							throw new FendatoException("errMultipleTransaction", errMultipleTransaction);
						}
					} else {
						usedTransaction = dbClassImpl.CurrentTransaction;
					}
				}
			}
			if (usedProvider != null) {
				if (fCheckErrors && usedProvider != dbClass.Provider) {
					throw new FendatoException("errMultipleProviders", errMultipleProviders);
				}
			} else {
				usedProvider = dbClass.Provider;
			}

			RootsTable().Rows.Add(rootRow);
			rootRow.AcceptChanges();
		}



		/// <summary>
		/// Retrieve roots table. Create if needed.
		/// </summary>
		/// <returns></returns>
		private DataTable RootsTable()
		{
			// Created on the first root row. Columns: $id long, $root string, $index int, $type
			// string.
			if (!contents.Tables.Contains(RootTable)) {
				DataTable rootsTable = contents.Tables.Add(RootTable);
				rootsTable.Columns.Add("$id", typeof(long));
				rootsTable.Columns.Add("$root",typeof(string));
				rootsTable.Columns.Add("$index",typeof(int));
				rootsTable.Columns.Add("$type",typeof(string));
			}
			return contents.Tables[RootTable];
		}


		/// <summary>
		/// Save the serialization to a file.
		/// </summary>
		/// <param name="fileName"></param>
		public void Save(string fileName)
		{
			using (StreamWriter output = new StreamWriter(fileName)) {
				Save(output);
			}
		}

		/// <summary>
		/// Save the resulting output to a stream.
		/// </summary>
		/// <param name="stream"></param>
		public void Save(TextWriter stream)
		{
			// GroupLoader.Load reads this output back with the same DataSet XmlSerializer.
			XmlSerializer dserializer = new XmlSerializer(typeof(DataSet));
			dserializer.Serialize(stream, contents);
		}
	}


	/// <summary>
	/// This event can be used to control how serialized data of a database class is
	/// decoded. This can be used to ignore certain type information, use custom
	/// type information, or ignore missing assemblies. The events should only explicitly
	/// change ResolvedType if custom type information has to be passed.
	/// </summary>
	public class ResolveTypeArgs: EventArgs 
	{
		string originalTypeName;
		Type   resolvedType;

		public ResolveTypeArgs(string originalTypeName)
		{
			this.originalTypeName = originalTypeName;
		}
		/// <summary>
		/// Recorded AssemblyQualifiedName of the type
		/// </summary>
		public string TypeName {
			get {
				return originalTypeName;
			}
		}
		/// <summary>
		/// Left null, the loader falls back to Type.GetType(TypeName) and requires an IList. A type
		/// set here is not checked for IList.
		/// </summary>
		public Type ResolvedType {
			get {
				return resolvedType;
			}
			set {
				resolvedType = value;
			}
		}
	}

	/// <summary>
	/// GroupLoader described a set of a object graphs, containing an original tree or
	/// a set of object roots. The contents of an object graph is loaded with a function
	/// call. Loading can be performed multiple type without reinitializing the GroupLoader class.
	/// </summary>
	public class GroupLoader: IEnumerable<IOdbView>
	{
		private Transaction transaction;
		private OdbDataProvider          provider;
		private ObDataCache              cache;
		private object                   loadContext;
		/// <summary>
		/// Keyed by the saved $id. Rows without a usable id get negative keys -2, -3, ..., so they
		/// cannot collide with the positive ids used by roots.
		/// </summary>
		private Map<long,IOdbView> loadedClasses = new Map<long, IOdbView>();	// Row id of classes
		private Map<string,object> roots;	// Name of root -> root object
		private string                   groupName;

		public event EventHandler LoadCompleted;
		public event ResolveTypeHandler ResolveType;

		/// <summary>
		/// Load serialized data. Changes are returned to the cache and provider of the loader.
		/// </summary>
		/// <param name="fileName"></param>
		public void Load(string fileName)
		{
			using (StreamReader s = new StreamReader(fileName)) {
				LoadResults(s);
			}
		}

		/// <summary>
		/// Load serialized data. Changes are returned to the cache and provider of the loader.
		/// </summary>
		/// <param name="stream"></param>
		public void Load(TextReader stream)
		{
			LoadResults(stream);
		}
	
		/// <summary>
		/// Load serialized data. Changes are returned to the cache and provider of the loader.
		/// </summary>
		/// <param name="ds"></param>
		public void Load(DataSet ds)
		{
			LoadResults(ds);
		}

		/// <summary>
		/// Create a GroupLoader for loading database classes. Entire graph is first loaded, then
		/// LoadCompleted event is raised to hook custom result processing. Cached data is loaded into
		/// default cache and provider.
		/// </summary>
		public GroupLoader()
		{
			cache = ObDataCache.Current;
			provider = OdbDataProvider.DefaultProvider(null);
		}

		/// <summary>
		/// Create a GroupLoader for loading database classes. Default cache and provider are used.
		/// </summary>
		/// <param name="loadContext">Context of loading and result processing</param>
		public GroupLoader(object loadContext)
		{
			this.loadContext = loadContext;
			cache = ObDataCache.Current;
			provider = OdbDataProvider.DefaultProvider(null);
		}

		/// <summary>
		/// Create a GroupLoader for loading database classes. Entire graph is first loaded, then
		/// LoadCompleted event is raised to hook custom result processing.
		/// </summary>
		/// <param name="provider">Provider for the loaded object</param>
		/// <param name="cache">Cache for the loaded object</param>
		/// <param name="loadContext">Context of loading and result processing</param>
		public GroupLoader(OdbDataProvider provider, ObDataCache cache, object loadContext)
		{
			this.loadContext = loadContext;
			this.cache = cache;
			this.provider = provider;
		}


		#region Load object

		/// <summary>
		/// Loads a set of database classes from a serialized contents.
		/// </summary>
		/// <param name="s"></param>
		private void LoadResults(TextReader s)
		{
			XmlSerializer dserializer = new XmlSerializer(typeof(DataSet));
			DataSet ds = (DataSet)dserializer.Deserialize(s);

			LoadResults(ds);
		}


		#endregion

		#region Edit load data

		/// <summary>
		/// Retrieve serialized cache.
		/// </summary>
		public ObDataCache ToCache {
			get {
				return cache;
			}
		}

		/// <summary>
		/// Retrieve serialized provider
		/// </summary>
		public OdbDataProvider ToProvider {
			get {
				return provider;
			}
		}

		/// <summary>
		/// Transaction of loader.
		/// </summary>
		public Transaction ToTransaction {
			// Created on the first read if none was assigned.
			get {
				if (transaction == null) {
					transaction = new Transaction();
				}
				return transaction;
			}
			set {
				transaction = value;
			}
		}
		/// <summary>
		/// Context of loading and result processing.
		/// </summary>
		public object LoadContext {
			get {
				return loadContext;
			}	
			set {
				loadContext = value;
			}
		}


		public string GroupName {
			get {
				return groupName;
			}
		}

		/// <summary>
		/// Retrieve the object by name created when the serialized graph is
		/// built.
		/// </summary>
		/// <param name="rootName"></param>
		/// <returns></returns>
		public object GetRoot(string rootName)
		{
			if (roots != null && roots.HasKey(rootName)) {
				return roots.GetAt(rootName);
			}
			return null;
		}
		#endregion

		#region Reconstruct contents from a dataset

		private void LoadResults(DataSet ds)
		{

			// Decremented before each use, so the first generated key is -2 and -1 is never used.
			long unsavedKey = -1;	// Generate unique keys for unsaved objects.


			// Only the first row of the group table is read.
			if (ds.Tables.Contains(GroupSerialize.GroupTable)) {
				groupName = (string) ds.Tables[GroupSerialize.GroupTable].Rows[0][GroupSerialize.GroupFieldName];
			}

			// First locate the actual classes to load.
			foreach(DataTable dt in ds.Tables) {
				if (dt.TableName.StartsWith("$")) {
					continue;
				}
				OdbClassManager.OdbClassInfo clInfo = OdbClassManager.GetClassInfo(dt.TableName, true);
				foreach(DataRow row in dt.Rows) {
					// Every loaded class must have a public parameterless constructor.
					ConstructorInfo constructor = clInfo.ActualClass.GetConstructor(Type.EmptyTypes);	// Assume class has default constructor
					IOdbView newObj = (IOdbView)constructor.Invoke(null);

               					//Load Data into the object
					OdbSerializationLoadSingle inputSingle = new OdbSerializationLoadSingle(row, this);
					// LoadDSData may return a different instance to register, or null to skip the
					// row entirely.
					IOdbView newHandledObj = newObj.LoadDSData(inputSingle);
					if (newHandledObj != null) {
						long rowID  = --unsavedKey;
						// A deleted row's value cannot be read, and id 0 marks an unrooted object.
						// Both cases keep the generated negative key.
						if (row.Table.Columns.Contains("$id") && row.RowState != DataRowState.Deleted) {
							rowID = (long)row["$id"];
							if (rowID == 0) {
								rowID = unsavedKey;	// Taking sentinel into account.
							}
						}
						loadedClasses.SetAt(rowID, newHandledObj);
					}
				}
			}

			// Reconstruct roots.
			LoadRoots(ds);

			// Load any modified properties owned by other objects.
			foreach(IOdbView dbClass in this) {
				dbClass.LoadedDSData(this);
			}
			// Enable custom changes.
			if (LoadCompleted != null) {
				LoadCompleted(this, EventArgs.Empty);
			}
		}


		private void LoadRoots(DataSet ds)
		{
			if (!ds.Tables.Contains(GroupSerialize.RootTable)) {
				return;
			}
			roots = new Map<string, object>();
			foreach(DataRow dataRow in ds.Tables[GroupSerialize.RootTable].Rows) {
				string root = (string)dataRow["$root"];
				int index = (int)dataRow["$index"];
				// Index 0 with $type creates the list; index 0 without $type maps straight to one
				// object. Index > 0 fills the list, and index -1 rows and empty root names are
				// ignored. A list row must come before its element rows, which GroupSerialize
				// ensures.
				if (root.Length > 0  && index == 0) {
					string typeName = dataRow["$type"] as string;
					if (typeName != null) {
						Type objectType = null;
						if (ResolveType != null) {
							ResolveTypeArgs eventArgs = new ResolveTypeArgs(typeName);
							ResolveType(this, eventArgs);
							if (eventArgs.ResolvedType != null) {
								objectType = eventArgs.ResolvedType;
							}
						}
						if (objectType == null) {
							// A type resolved from the saved name is accepted only if it
							// implements IList. Otherwise, or if it is not found, errRootType is
							// thrown.
							objectType = System.Type.GetType(typeName);	// Use serialization information.
							if (objectType != null && !typeof(IList).IsAssignableFrom(objectType)) {
								objectType = null;	// Saved roots are always lists.
							}
						}
						if (objectType == null) {
							throw new FendatoException(NNErrors.SR.errRootType, typeName);
						}
						ConstructorInfo constructor = objectType.GetConstructor(Type.EmptyTypes);
						// An array is sized from its element row count and filled at index-1. Any
						// other list needs a parameterless constructor and is appended to in row
						// order.
						object content = objectType.IsArray ? Array.CreateInstance(objectType.GetElementType(), RootCount(ds.Tables[GroupSerialize.RootTable], root)) : constructor.Invoke(null);
						roots.SetAt(root, content);
					} else {
						roots.SetAt(root, loadedClasses.GetAt((long)dataRow["$id"]));
					}
				}
				if (root.Length > 0 && index > 0) {
					IList rootList = (IList)roots.GetAt(root);
					if (rootList is Array) {
						rootList[index - 1] = loadedClasses.GetAt((long)dataRow["$id"]);
					} else {
						rootList.Add(loadedClasses.GetAt((long)dataRow["$id"]));
					}
				}
			}
		}

		/// <summary>
		/// Counts element rows (index &gt; 0) of one root. For rows with indexes 1, 2, 3 and -1 it
		/// returns 3.
		/// </summary>
		private static int RootCount(DataTable rootTable, string root)
		{
			int count = 0;
			foreach(DataRow row in rootTable.Rows) {
				if ((string)row["$root"] == root && (int)row["$index"] > 0) {
					count++;
				}
			}
			return count;
		}


		#endregion

		#region IEnumerable Members
		public IEnumerator<IOdbView> GetEnumerator()
		{
			return ((IEnumerable<IOdbView>)loadedClasses).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return loadedClasses.GetEnumerator();
		}

		
		#endregion
	}



	/// <summary>
	/// Enumerates all group members of an object. The enumeration does not include nested
	/// groups.
	/// </summary>
	public class GroupEnumerator: IEnumerable<IOdbView>
	{
		/// <summary>
		/// The set lists each object once, including the scanned roots themselves.
		/// </summary>
		private Set<IOdbView>       members;
		private string                   group;

		public GroupEnumerator(string group, IOdbView root)
		{
			members = new Set<IOdbView> ();
			this.group = group;
			if (root != null) {
				scan(group, root);
			}
		}
		public GroupEnumerator(string group)
		{
			members = new Set<IOdbView> ();
			this.group = group;
		}

		/// <summary>
		/// Scan another root in addition to the existing scanned roots.
		/// </summary>
		/// <param name="root"></param>
		public void ScanRoot(IOdbView root)
		{
			if (root != null) {
				scan(group, root);
			}
		}


		/// <summary>
		/// Specialized scan function for complete collections. 
		/// </summary>
		/// <param name="collection"></param>
		public void ScanCollection(System.Collections.IEnumerable collection)
		{
			foreach(IOdbView obj in collection) {
				scan(group, obj);
			}
		}

		/// <summary>
		/// Takes all objects of a group and joins them into a transaction, ready for editing. This can be used
		/// to join an entire group of objects to a transaction that try to get hold of the root.
		/// </summary>
		/// <param name="tran"></param>
		public void EditGroup(Transaction tran)
		{
			// Every member must be an IOdbClass; the foreach casts each one.
			foreach(IOdbClass memberObj in this) {
				tran.Join(memberObj);
			}
		}

		/// <summary>
		/// Takes all objects of a group and marks them for deletion.
		/// </summary>
		/// <param name="tran"></param>
		public void DeleteGroup(Transaction tran)
		{
			foreach(IOdbClass memberObj in this) {
				memberObj.Join(tran);
				memberObj.Delete();
			}
		}

		#region Scan helper functions
		/// <summary>
		/// Scan object for group members.
		/// </summary>
		/// <param name="group"></param>
		/// <param name="obj"></param>
		private void scan(string group, IOdbView obj)
		{
			if (obj == null) {
				return;
			}
			// The object is added before recursing, so reference cycles end and nothing is
			// enumerated twice.
			if (members.Has(obj)) {
				return;
			}
			members.Add(obj);


			foreach(PropertyInfo propertyInfo in obj.GetType().GetProperties(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public)) {
				// Only properties whose field attribute implements IGroup contribute members. A
				// null result from EnumMembers is skipped.
				FieldValueAttribute fieldValue = FieldValueAttribute.GetValueType(obj.GetType(), propertyInfo.Name);
				if (fieldValue != null && fieldValue is IGroup) {
					IEnumerable<IOdbView> contents = ((IGroup)fieldValue).EnumMembers(obj, group);
					if (contents != null) {
						foreach(IOdbView member in contents) {
							scan(group, member);
						}
					}
				}
			}
		}
		#endregion

		#region IEnumerable Members

		IEnumerator<IOdbView> IEnumerable<IOdbView>.GetEnumerator()
		{
			return ((IEnumerable<IOdbView>)members).GetEnumerator();
		}

		IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return members.GetEnumerator();
		}

		#endregion
	}
}
