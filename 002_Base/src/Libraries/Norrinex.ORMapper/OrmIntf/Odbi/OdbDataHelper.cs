using System;
using System.Data;
using System.Xml;
using Norrinex.ORMapper.Exceptions;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Base.Exceptions;

namespace Norrinex.ORMapper.Base
{
	/// <summary>Helper class for direct DataTable -> --- data manipulations</summary>
	public static class DSHelper
	{
		[Translatable] private const string errNoField = "Target DataRow don't have field {0}";

		/// <summary>Copy a content from one row to another</summary>
		public static void CopyRow(DataRow from, DataRow to, bool failIfMissign)
		{
			DataColumn toCol;
			/// We have to go in the original table order
			foreach (DataColumn fromCol in from.Table.Columns)
			{
				toCol = null;
				if (to.Table.Columns.Contains(fromCol.ColumnName)) {
					toCol = to.Table.Columns[fromCol.ColumnName];
				}
				/// Can't continue?
				if (toCol == null) {
					if (failIfMissign) throw new FendatoException("errNoField", errNoField, fromCol.ColumnName);
					continue;
				}
				/// Do the assignment
				to[toCol] = from[fromCol];
			}
		}
		/// <summary>Merge DataSet data to another</summary>
		public static void DSMerge(DataSet fromDs, DataSet toDs)
		{
			foreach (DataTable dt in fromDs.Tables)
			{
				if (dt.Rows.Count == 0) continue;
				toDs.Tables[dt.TableName].Merge(dt, true);
			}
		}
	}

	/// <summary>Data for OdbSerialization on the load end.</summary>
	public abstract class OdbSerializationLoad
	{
		/// <summary>Conctructor</summary>
		protected OdbSerializationLoad(GroupLoader loader) {
			_Loader = loader;
		}
		private GroupLoader _Loader;
	/// <summary>Obtains the persistent state of the loaded object</summary>
		public abstract OdbObjectStates GetState();
		/// <summary>Gets a value</summary>
		public abstract object GetValue(string propertyName, bool fOriginal);
		public GroupLoader Loader { get { return _Loader; } }
	}

	public class OdbSerializationLoadSingle : OdbSerializationLoad
	{
		private DataRow _Row;
		/// <summary>Conctructor</summary>
		public OdbSerializationLoadSingle(DataRow row, GroupLoader loader)
			: base(loader) {
			_Row = row;
		}
		/// <summary>Obtains the persistent state of the loaded object</summary>
		public override OdbObjectStates GetState()
		{
			if (_Row.RowState == DataRowState.Added) return OdbObjectStates.New;
			if (_Row.RowState == DataRowState.Deleted) return OdbObjectStates.Deleted;
			if (_Row.RowState == DataRowState.Modified) return OdbObjectStates.Modified;
			if (_Row.Table.Columns.Contains("$History")) {
				object val = _Row["$History"];
				if (val is bool && (bool)val) {
					return OdbObjectStates.History;
				}
			}
			return OdbObjectStates.Loaded;
		}
		/// <summary>Gets a value</summary>
		public override object GetValue(string propertyName, bool fOriginal)
		{
			/// No such column
			if (!_Row.Table.Columns.Contains(propertyName)) return null;

			/// New row?
			if (_Row.RowState == DataRowState.Added) {
				if (fOriginal) return null;
			}
			/// Deleted row?
			if (_Row.RowState == DataRowState.Deleted) { fOriginal = true; }
			/// Get the value
			object valOrg = _Row[propertyName, fOriginal ? DataRowVersion.Original : DataRowVersion.Current];
			/// Handle the DBNull
			if (valOrg == DBNull.Value) return null;
			return valOrg;
		}
	}
	/// <summary>Copy load</summary>
	internal class OdbSerializationCopyLoad : OdbSerializationLoadSingle
	{
		private IOdbClass _Object;
		/// <summary>Conctructor</summary>
		public OdbSerializationCopyLoad(DataRow row, IOdbClass fromObject)
			: base(row, null) {
			_Object = fromObject;
		}
		internal IOdbClass FromObject { get { return _Object; } }
	}

	/// <summary>Data for OdbSerialization on the save end.</summary>
	public abstract class OdbSerializationSave
	{
		/// <summary>Fake column name of the history</summary>
		public const string HistoryColumn = "$History";
		/// <summary>Saves a value </summary>
		public abstract void SetValue(string propertyName, IOdbView parent, object currentValue, object oldValue,
				                     Type propertyType);
		/// <summary>Set state</summary>
		public abstract void SetState(OdbObjectStates st);
	}

	/// <summary>Data for OdbSerialization on the save end.</summary>
	public class OdbSerializationSaveSingle : OdbSerializationSave
	{
		/// <summary>Constructor</summary>
		public OdbSerializationSaveSingle(DataSet ds, long rowID, bool transaction)
		{ this.rowID = rowID; this.fTransaction = transaction; this.ds = ds; }

		private OdbClassManager.OdbClassInfo clInfo;
		/// <summary>Current row</summary>
		private DataRow rowCurrent;
		/// <summary>Old row</summary>
		private DataRow rowOld;
		/// <summary>Current table</summary>
		private DataTable table;
		/// <summary>State</summary>
		private OdbObjectStates state;
		/// <summary>State</summary>
		private DataSet ds;
		/// <summary>Transaction</summary>
		private bool fTransaction;
		/// <summary>ID</summary>
		private long rowID;

		/// <summary>Get the result rows</summary>
		public DataRow GetResult()
		{
			if (state == OdbObjectStates.Uninitialized) return null;
			/// Add a row to the data set
			if (state == OdbObjectStates.New) {
				table.Rows.Add(rowCurrent);
				return rowCurrent;
			}
			if (state == OdbObjectStates.Deleted) {
				table.Rows.Add(rowOld);
				rowOld.AcceptChanges();
				rowOld.Delete();
				return rowOld;
			}
			if (state == OdbObjectStates.Modified) {
				table.Rows.Add(rowOld);
				rowOld.AcceptChanges();
				DSHelper.CopyRow(rowCurrent, rowOld, true);
				return rowOld;
			}
			/// Save it
			if (state == OdbObjectStates.History)
				rowCurrent[GetColumn(OdbSerializationSave.HistoryColumn, typeof(bool))] = true;
			table.Rows.Add(rowCurrent);
			rowCurrent.AcceptChanges();
			return rowCurrent;
		}

		/// <summary>Saves an auto generated value</summary>
		public override void SetValue(string propertyName, Norrinex.ORMapper.Base.IOdbView parent,
					object currentValue, object oldValue, Type propertyType)
		{
			if (clInfo == null) CreateTable(parent);
			/// Get the column name
			DataColumn column = GetColumn(propertyName, propertyType);
			/// Assign both values
			if (currentValue != null) {
				rowCurrent[column] = currentValue;
			} else { rowCurrent[column] = DBNull.Value; }
			if (oldValue != null) { 
				rowOld[column] = oldValue;
			} else { rowOld[column] = DBNull.Value; }
		}
		/// <summary>Set state</summary>
		public override void SetState(OdbObjectStates state)
		{ this.state = state; }

		private void CreateTable(IOdbView parent)
		{
			/// Create the table
			clInfo = OdbClassManager.GetClassInfo(parent.GetType(), true);
			if (ds.Tables.Contains(clInfo.EffectiveClassName)) {
				table = ds.Tables[clInfo.EffectiveClassName];
			} else {
				table = new DataTable(clInfo.EffectiveClassName);
				ds.Tables.Add(table);
			}
			rowCurrent = table.NewRow();
			rowOld = table.NewRow();
			if (rowID != 0) {
				DataColumn column = GetColumn("$id", typeof(long));
				rowCurrent[column] = rowID;
				rowOld[column] = rowID;
			}
		}

		private DataColumn GetColumn(string name, Type propertyType)
		{
			if (table.Columns.Contains(name)) return table.Columns[name];
			/// Add a column
			DataColumn col = null;
			if (propertyType != typeof(XmlReader))
			{
				col = new DataColumn(name, propertyType);
			} else {
				col = new DataColumn(name, typeof(string));
			}
			table.Columns.Add(col);
			return col;
		}
	}

	public class OdbQuerySerialization
	{
		public OdbQuerySerialization(DataTable table)
		{ this.table = table; row = table.NewRow(); }

		private DataTable table;
		private DataRow row;

		public void SetHistory(bool fHistory)
		{
			/// Get the column name
			DataColumn column = GetColumn(OdbSerializationSave.HistoryColumn, typeof(bool));
			/// Assign both values
			row[column] = fHistory;
		}
		
		public virtual void SetValue(string propertyName, object parent,
					object currentValue, Type propertyType)
		{
			/// Get the column name
			DataColumn column = GetColumn(propertyName, propertyType);
			/// Assign both values
			if (currentValue == null) {
				row[column] = DBNull.Value;
			} else {
				row[column] = currentValue;
			}
		}
		/// <summary>Saves an auto generated value</summary>
		public virtual void SetValue(string propertyName, object parent,
					object currentValue, object oldValue, Type propertyType)
		{
			SetValue(propertyName, parent, currentValue, propertyType);
		}

		public DataRow GetResult()
		{
			return row;
		}

		private DataColumn GetColumn(string name, Type propertyType)
		{
			if (table.Columns.Contains(name)) return table.Columns[name];
			/// Add a column
			DataColumn col = new DataColumn(name, propertyType);
			table.Columns.Add(col);
			return col;
		}
	}


}
