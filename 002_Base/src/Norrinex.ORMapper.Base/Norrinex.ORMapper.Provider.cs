using System;
using System.Data;
using System.Data.Common;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Collection;

namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// This class is used to uniquely find a cached object. It is also used to serve as a dictionary key
	/// etc. This base class specifies functions that have to be supplied but can be specialized for dealing with
	/// foreign keys etc.
	/// </summary>
	public abstract class ObKey {
		private OdbDataProvider provider;
		private bool fNullKey;

		protected abstract bool KeysEqual(ObKey key);
		protected abstract int KeysHash();
		public abstract object[] Keys();

		protected ObKey(OdbDataProvider provider)
		{
			this.provider = provider;
		}
		protected ObKey(OdbDataProvider provider, System.DBNull nullValue)
		{
			this.provider = provider;
			fNullKey = true;
		}
		protected ObKey(ObKey key)
		{
			this.provider = key.provider;
			this.fNullKey = key.fNullKey;
		}


		public override bool Equals(object obj)
		{
			ObKey key = obj as ObKey;
			if (key != null) {
				if (this.GetType() != key.GetType()) {
					return false;
				}

				return key.provider == this.provider && KeysEqual(key);
			}
			return false;
		}

		/// <summary>
		/// Unlike Equals, this ignores the provider. A null key matches only another null key.
		/// </summary>
		public bool AreKeysEqual(ObKey key)
		{
			if (key != null) {
				if (this.GetType() != key.GetType()) {
					return false;
				}
				if (fNullKey || key.fNullKey) {
					return fNullKey == key.fNullKey;
				}
				return KeysEqual(key);
			}
			return false;
		}

		public override int GetHashCode()
		{
			if (provider != null) {
				return provider.GetHashCode() ^ (fNullKey ? 0 : KeysHash());
			}
			return fNullKey ? 0 : KeysHash();
		}

		public static bool operator ==(ObKey key1, ObKey key2)
		{
			if ((object)key1 == null && (object)key2 == null) {
				return true;
			}
			if ((object)key1 == null || (object)key2 == null) {
				return false;
			}

			// Two null keys are equal when their providers match; KeysEqual is not called on them.
			if (key1.fNullKey || key2.fNullKey) {
				return key1.provider == key2.provider && key1.fNullKey == key2.fNullKey;
			}
			return key1.provider == key2.provider && key1.KeysEqual(key2);
		}

		public static bool operator !=(ObKey key1, ObKey key2)
		{
			if ((object)key1 == null && (object)key2 == null) {
				return false;
			}
			if ((object)key1 == null || (object)key2 == null) {
				return true;
			}

			return !(key1 == key2);
		}

		/// <summary>
		/// Utility function to ensure hashkeys are uniformly hashed.
		/// </summary>
		/// <param name="key1"></param>
		/// <param name="key2"></param>
		/// <returns></returns>
		public static int AddHash(int key1, int key2)
		{
			// XOR combine: 6 ^ 3 = 5. Equal inputs cancel to 0.
			return key1 ^ key2;
		}

		public bool KeyIsNull {
			get {
				return fNullKey;
			}
		}
	}

	/// <summary>
	/// This class is used to perform a query from the least capacity of information available. Much faster
	/// to specify a primary key based than unbounded string comparisons.
	/// </summary>
	public class PrimeryKeyQuery: System.Collections.ObjectModel.Collection<IOdbClass>
	{
		[Translatable]		// This resource string can be modified when installing the product
		private const string errPKQuery = "Cannot query using the primary key because the query class has not been connected to a data provider";

		[Translatable]		// This resource string can be modified when installing the product
		private const string errNoPK = "Class {0} has no primary key";

		[Translatable]		// This resource string can be modified when installing the product
		private const string errPkCount = "The primary key consists of {0} fields, not {1} fields";

		private DataSet dsQuery;
		private ObDataCache cache;
		private OdbDataProvider provider;
		private DataTable dt;
		private OdbClassManager.OdbClassInfo clInfo;

		public PrimeryKeyQuery(Type classType, OdbDataProvider provider, ObDataCache cache)
		{
			dsQuery = new DataSet();
			this.provider = provider;
			this.cache = cache;
			if (provider == null || cache == null) {
				throw new FendatoException("errPKQuery", errPKQuery);
			}
			clInfo = OdbClassManager.GetClassInfo(classType, true);
			dt = dsQuery.Tables.Add(clInfo.EffectiveClassName);
			if (clInfo.PrimaryKeyProperties.Length == 0) {
				throw new FendatoException("errNoPK", errNoPK, classType.FullName);
			}
		}

		public void AddPk(params object[] keys)
		{
			// Values must be given in the order of PrimaryKeyProperties, one per key field.
			if (keys.Length != clInfo.PrimaryKeyProperties.Length) {
				throw new FendatoException("errPkCount", errPkCount, clInfo.PrimaryKeyProperties.Length, keys.Length);
			}

			DataRow dr = dt.NewRow();
			for (int index = 0; index < keys.Length; index++) {
				DataColumn column = null;
				// Column types come from the values of the first call. Later calls look columns up
				// by name, so their values must fit those types.
				if (dt.Rows.Count == 0) {
					column = dt.Columns.Add(clInfo.PrimaryKeyProperties[index].EffectiveFieldName, keys[index].GetType());
				} else {
					column = dt.Columns[clInfo.PrimaryKeyProperties[index].EffectiveFieldName];
				}

				dr[column] = keys[index];
			}
			this.dt.Rows.Add(dr);
			dr.AcceptChanges();
		}


		/// <summary>
		/// Load contents of query.
		/// </summary>
		/// <returns></returns>
		public int LoadPKQuery()
		{
			try {
				DataSet s = provider.QueryByPrimaryKey(dsQuery);
				GroupLoader loader = new GroupLoader(provider, cache, null);
				loader.Load(s);

				foreach(IOdbClass obj in loader) {
					Add(obj);
				}
				return this.Count;
			} finally {
				// dt is released whether or not the query succeeds, so AddPk cannot be used on
				// this instance afterwards.
				dt = null;
			}
		}


	}


	/// <summary>
	/// This class is used to perform a query from the least capacity of information available. Much faster
	/// to specify a primary key based than unbounded string comparisons.
	/// </summary>
	public class ForeignKeyQuery : System.Collections.ObjectModel.Collection<IOdbClass>
	{

		[Translatable]		// This resource string can be modified when installing the product
		private const string errFKQuery = "Cannot perform the query because the query class has not been connected to a DataProvider";

		[Translatable]		// This resource string can be modified when installing the product
		private const string errNoFK = "Class {0} does not have link {1}";

		[Translatable]		// This resource string can be modified when installing the product
		private const string errFKCount = "The link consits of {0} fields, not {1} fields";

		private DataSet dsQuery;
		private ObDataCache cache;
		private OdbDataProvider provider;
		private DataTable dt;
		private OdbClassManager.OdbClassInfo clInfo;
		private string linkProperty;

		public ForeignKeyQuery(Type classType, string linkProperty, OdbDataProvider provider, ObDataCache cache)
		{
			dsQuery = new DataSet();
			this.provider = provider;
			this.cache = cache;
			this.linkProperty = linkProperty;
			if (provider == null || cache == null) {
				throw new FendatoException("errFKQuery", errFKQuery);
			}
			clInfo = OdbClassManager.GetClassInfo(classType, true);
			// The constructor already requires the link to exist; AddFk looks up the same fields
			// again.
			FieldValueAttribute[] fkeys = clInfo.ForeignKeyProperties(linkProperty);
			dt = dsQuery.Tables.Add(clInfo.EffectiveClassName);
			if (fkeys.Length == 0) {
				throw new FendatoException("errNoFK", errNoFK, classType.FullName, linkProperty);
			}
		}

		public void AddFk(params object[] keys)
		{
			FieldValueAttribute[] fkeys = clInfo.ForeignKeyProperties(linkProperty);
			if (keys.Length != fkeys.Length) {
				throw new FendatoException("errFKCount", errFKCount, fkeys.Length, keys.Length);
			}

			DataRow dr = dt.NewRow();
			DataColumn column = null;
			if (dt.Rows.Count == 0) {
				// Every row carries the link name in "$linkProperty" so the provider knows which
				// link the key values belong to.
				column = dt.Columns.Add("$linkProperty", typeof(string));
			} else {
				column = dt.Columns["$linkProperty"];
			}
			dr[column] = this.linkProperty;
			for (int index = 0; index < keys.Length; index++) {
				if (dt.Rows.Count == 0) {
					column = dt.Columns.Add(fkeys[index].EffectiveFieldName, keys[index].GetType());
				} else {
					column = dt.Columns[fkeys[index].EffectiveFieldName];
				}

				dr[column] = keys[index];
			}
			this.dt.Rows.Add(dr);
			dr.AcceptChanges();
		}


		/// <summary>
		/// Load contents of query.
		/// </summary>
		/// <returns></returns>
		public int LoadFKQuery()
		{
			try {
				DataSet s = provider.QueryByForeignKey(dsQuery);
				GroupLoader loader = new GroupLoader(provider, cache, null);
				loader.Load(s);

				foreach(IOdbClass obj in loader) {
					Add(obj);
				}
				return this.Count;
			} finally {
				// dt is released whether or not the query succeeds, so AddFk cannot be used on
				// this instance afterwards.
				dt = null;
			}
		}


	}
}
