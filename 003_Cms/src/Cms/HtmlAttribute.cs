/*
 * Maps one name/value attribute of a stored web control to a row of sf_HtmlAttribute, implementing
 * the mapper's object and view contracts directly rather than through a base class. A row is
 * identified by ControlID plus Name, and ControlID alone links it to its owning WebControlBase.
 * Each column keeps a current and an original value. Loading fills both and saving sends both.
 * Leaving a transaction either restores the originals (undo) or promotes the current values
 * (commit). The protected virtual nn_ methods sit behind each interface call, so subclasses can
 * extend loading, saving, checking and rollback.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.ComponentModel;
using Norrinex.ORMapper.Base;

namespace Telerik.Cms
{
	[NObject(TableName="sf_HtmlAttribute")]
	[DataSource]
	public class HtmlAttribute : INotifyPropertyChanged, IOdbClass, IOdbView
  {
		#region implementation of Copy and Assign

		/// <summary>
		/// Name, Value and Ordinal are copied but ControlID is not, so the copy's primary key stays
		/// in its DBNull form until a ControlID is set.
		/// </summary>
		public HtmlAttribute Copy()
		{
			// Create empty instance and copy member values
			HtmlAttribute copy = new HtmlAttribute();
			Copy(this, copy);
			return copy;
		}

		/// <summary>
		/// Copies under a lock shared by all instances, so concurrent Copy calls run one at a time;
		/// other property writes are not covered by the lock.
		/// </summary>
		public static void Copy(HtmlAttribute source, HtmlAttribute target)
		{
			lock (syncRoot)
			{
				target.Name = source.Name;
				target.Value = source.Value;
				target.Ordinal = source.Ordinal;
			}
		}
		#endregion //implementation of Copy and Assign

		#region standard odef operations

		public HtmlAttribute()
		{
			OdbClassHelper.ContructClass(this);
		}

		#endregion //standard odef operations

		#region IOdef implementation

		/// <summary>
		/// These explicit members expose the provider, cache, state and transaction fields that the
		/// helper calls fill in through ref parameters.
		/// </summary>
		OdbDataProvider IOdbView.Provider
		{
			get { return nn_provider; }
		}
		ObDataCache IOdbView.Cache
		{
			get { return nn_cache; }
		}
		OdbObjectStates IOdbClass.CurrentState
		{
			get  { return nn_state; }
		}
		Transaction IOdbClass.CurrentTransaction
		{
			get  { return nn_transaction; }
		}
		#endregion

		#region IOdef properties
		[GuidValue]
		[NControlProperty(NControlPropertyTypes.PrimaryKey)]
		public virtual Guid ControlID
		{
			get { return _fld__ControlID; }
			set
			{
				// Key columns use CheckCPAssign rather than CheckAssign; ControlID also drives the
				// Control link, so the cached control is dropped and the foreign key refreshed.
				OdbClassHelper.CheckCPAssign(this, "ControlID", _fld__ControlID, value);
				_fld__ControlID = value;
				FirePropertyChanged("ControlID");
				//link _Control
				_fld__Control.Unresolve();
				OdbClassHelper.UpdateFK(this, typeof(FK__Control));

			}
		}
		[StringValue(Length = 50)]
		[NControlProperty(NControlPropertyTypes.PrimaryKey, Ordinal=1)]
		public virtual string Name
		{
			get { return _fld__Name; }
			set
			{
				// Name is the second primary-key part but plays no part in the Control link, so no
				// link refresh follows.
				OdbClassHelper.CheckCPAssign(this, "Name", _fld__Name, value);
				_fld__Name = value;
				FirePropertyChanged("Name");
			}
		}
		[LinkTo(LinkFields = "ControlID",
			Indexed = true, Constraint = ConstraintModes.None)]
		public virtual WebControlBase Control
		{
			get
			{
				// A default ControlID means there is no owning control.
				if (_fld__ControlID == default(Guid))
					_fld__Control.ResolveNull();
				else
					_fld__Control.Resolve(new WebControlBase.PrimaryKey(((IOdbView)this).Provider, _fld__ControlID), this);
				return _fld__Control.Value;
			}
			set
			{
				OdbClassHelper.CheckLinkAssign(this, "Control", _fld__Control, value);
				if (value == null)
				{
					this.ControlID = default(Guid);
				}
				else
				{
					// Only element 0 of the target's primary key is used, and it is taken as the
					// Guid ControlID.
					object[] foreign_keys = ((IOdbClass)value).GetPrimaryKey().Keys();
					this.ControlID = (Guid)foreign_keys[0];
				}
			}
		}
		/// <summary>
		/// No length is declared here, so nn_verifyData does not check Value.
		/// </summary>
		[StringValue]
		public virtual string Value
		{
			get { return _fld__Value; }
			set
			{
				OdbClassHelper.CheckAssign(this, "Value", _fld__Value, value);
				_fld__Value = value;
				FirePropertyChanged("Value");
			}
		}
		[IntegerValue]
		public virtual int Ordinal
		{
			get { return _fld__Ordinal; }
			set
			{
				OdbClassHelper.CheckAssign(this, "Ordinal", _fld__Ordinal, value);
				_fld__Ordinal = value;
				FirePropertyChanged("Ordinal");
			}
		}
		#endregion

		#region OH member fields
		private OdbDataProvider nn_provider;
		private ObDataCache nn_cache;
		private Transaction nn_transaction;
		private OdbObjectStates nn_state;
		private Guid _fld__ControlID, _org__ControlID;
		private string _fld__Name, _org__Name;
		private LinkToValue<WebControlBase> _fld__Control;
		private string _fld__Value, _org__Value;
		private int _fld__Ordinal, _org__Ordinal;
		/// <summary>
		/// Static, so one lock object serves every HtmlAttribute.
		/// </summary>
		private static object syncRoot = new object();
		#endregion

		#region event implementation
		public event PropertyChangedEventHandler PropertyChanged;
		public virtual void FirePropertyChanged(string propertyName)
		{
			OdbClassHelper.PropertyChanged(this.PropertyChanged, this, propertyName);
		}
		#endregion

		ObKey IOdbClass.GetPrimaryKey()
		{
			// If either key part is missing, the key takes its DBNull form; e.g. a set ControlID
			// with a null Name counts as having no key.
			if (_fld__ControlID == default(Guid) || _fld__Name == null)
				return new PrimaryKey(nn_provider, System.DBNull.Value);
			else
				return new PrimaryKey(nn_provider, _fld__ControlID, _fld__Name);
		}

		IOdbView IOdbView.LoadDSData(OdbSerializationLoad serInfo)
		{
			// Loading runs begin, fill fields, end; the end call updates state, transaction,
			// provider and cache through ref, and its result is returned.
			OdbClassHelper.BeginLoadClass(this, serInfo);
			nn_LoadDSData(serInfo);
			return OdbClassHelper.EndLoadClass(this, serInfo, ref nn_state, ref nn_transaction, ref nn_provider, ref nn_cache);
		}

		protected virtual void nn_LoadDSData(OdbSerializationLoad serInfo)
		{
			// false reads the current record version and true the original; the cached control is
			// dropped below because its key was just replaced.
			_fld__ControlID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ControlID", false/*record version*/));
			_org__ControlID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ControlID", true /*record version*/));
			_fld__Name = (string)serInfo.GetValue("Name", false/*record version*/);
			_org__Name = (string)serInfo.GetValue("Name", true /*record version*/);
			_fld__Control.Unresolve();
			_fld__Value = (string)serInfo.GetValue("Value", false/*record version*/);
			_org__Value = (string)serInfo.GetValue("Value", true /*record version*/);
			_fld__Ordinal = IntegerValueAttribute.ValueFromDS(serInfo.GetValue("Ordinal", false/*record version*/));
			_org__Ordinal = IntegerValueAttribute.ValueFromDS(serInfo.GetValue("Ordinal", true /*record version*/));
		}
		void IOdbView.LoadedDSData(GroupLoader loader)
		{
			nn_LoadedDSData (loader);
		}
		protected virtual void nn_LoadedDSData(GroupLoader loader)
		{
			// When loaded as part of a group, reading Control resolves the link so the owner is
			// preloaded with the group.
			if (LinkToAttribute.LoadedInGroup (loader, null))
				LinkToAttribute.PreloadLink (Control);
		}

		void IOdbView.SaveDSData(OdbSerializationSave serInfo)
		{
			// The helper save runs before the columns are written, each with both its current and
			// its original value.
			OdbClassHelper.SaveClass(this, serInfo);
			nn_SaveDSData(serInfo);
		}
		protected virtual void nn_SaveDSData(OdbSerializationSave serInfo)
		{
			serInfo.SetValue("ControlID", this, GuidValueAttribute.ValueToDS(_fld__ControlID), GuidValueAttribute.ValueToDS(_org__ControlID), typeof(Guid));
			serInfo.SetValue("Name", this, _fld__Name, _org__Name, typeof(string));
			serInfo.SetValue("Value", this, _fld__Value, _org__Value, typeof(string));
			serInfo.SetValue("Ordinal", this, IntegerValueAttribute.ValueToDS(_fld__Ordinal), IntegerValueAttribute.ValueToDS(_org__Ordinal), typeof(int));
		}

		public virtual void Create(Transaction tran, OdbDataProvider provider, ObDataCache cache)
		{
			// Copies current values into the originals before creation, so both versions match
			// when the row is first written.
			nn_committed(); // make a fresh save
			OdbClassHelper.CreateClass(this, tran, provider, cache, ref nn_state, ref nn_provider, ref nn_cache);
		}

		void IOdbClass.Undelete()
		{
			OdbClassHelper.UndeleteClass(this, ref nn_state);
		}

		void IOdbView.Attach(OdbDataProvider provider, ObDataCache cache)
		{
			OdbClassHelper.AttachProvider(this, provider, cache, ref nn_state, ref nn_provider, ref nn_cache);
		}

		/// <summary>
		/// The subclass hook runs before the helper marks the object deleted.
		/// </summary>
		public virtual void Delete()
		{
			// Content deletion
			nn_DeleteObject();
			OdbClassHelper.DeleteClass(this, ref nn_state);
		}

		protected virtual void nn_DeleteObject()
		{
		}

		void IOdbClass.BeginCommit()
		{
			// Helper checks run before the column checks in nn_verifyData.
			OdbClassHelper.VerifyClass(this);
			nn_verifyData();
		}
		protected virtual void nn_verifyData()
		{
			// Only Name is bounded, at 50 characters to match its attribute; a null Name passes.
			if (Name != null)
			{
				if (Name.Length > 50)
					throw new LengthException("Name", 50);
			}
		}
		void IOdbClass.Join(Transaction tran)
		{
			OdbClassHelper.JoinTransaction(this, tran, ref nn_transaction, ref nn_state);
		}
		void IOdbClass.Leave(Transaction tran, bool undo)
		{
			// Leaves the transaction first; then undo restores the originals, or commit promotes
			// the current values.
			OdbClassHelper.LeaveTransaction(this, tran, undo, ref nn_transaction, ref nn_state);
			if (undo)
				nn_undo();
			else
				nn_committed();
		}
		protected virtual void nn_undo()
		{
			// Each column returns to its original, and the cached control is dropped so it
			// resolves again from the restored ControlID.
			_fld__ControlID = _org__ControlID;
			_fld__Name = _org__Name;
			_fld__Control.Unresolve();
			_fld__Value = _org__Value;
			_fld__Ordinal = _org__Ordinal;
		}
		protected virtual void nn_committed()
		{
			_org__ControlID = _fld__ControlID;
			_org__Name = _fld__Name;
			_org__Value = _fld__Value;
			_org__Ordinal = _fld__Ordinal;
		}
		ObKey IOdbClass.GetForeignKey(int index)
		{
			return nn_GetForeignKey(index);
		}
		ObKey IOdbClass.GetForeignKey(Type keyType)
		{
			return nn_GetForeignKey(keyType);
		}
		/// <summary>
		/// Only index 0, the Control link, exists; any other index returns null.
		/// </summary>
		protected virtual ObKey nn_GetForeignKey(int index)
		{
			switch (index)
			{
				case 0: // - link to ControlID : WebControlBase
				{
					if (_fld__ControlID == default(Guid))
						return new FK__Control(((IOdbView)this).Provider, System.DBNull.Value);
					else
						return new FK__Control(((IOdbView)this).Provider, _fld__ControlID);
				}
				default:
					return null;
			}
		}
		/// <summary>
		/// Returns null for any key type other than FK__Control.
		/// </summary>
		protected virtual ObKey nn_GetForeignKey(Type keyType)
		{
			if (keyType == typeof(FK__Control))
			{
				if (_fld__ControlID == default(Guid))
					return new FK__Control(((IOdbView)this).Provider, System.DBNull.Value);
				else
					return new FK__Control(((IOdbView)this).Provider, _fld__ControlID);
			}
			else
				return null;
		}
		#region nested classes
		/// <summary>
		/// Composite key of ControlID and Name; Keys returns the Guid then the string, the order
		/// the ObKey-based constructor reads.
		/// </summary>
		public class PrimaryKey : ObKey
		{
			private Guid f__ControlID;
			private string f__Name;
			public PrimaryKey(OdbDataProvider _provider, Guid p__ControlID, string p__Name) : base(_provider)
			{
				f__ControlID = p__ControlID;
				f__Name = p__Name;
			}

			public PrimaryKey(ObKey key) : base(key)
			{
				object[] keys = key.Keys();
				f__ControlID = (Guid) keys[0];
				f__Name = (string) keys[1];
			}
			public PrimaryKey(OdbDataProvider _provider, System.DBNull _null) : base(_provider, _null)
			{
			}

			/// <summary>
			/// Two keys match only when both ControlID and Name are equal.
			/// </summary>
			protected override bool KeysEqual(ObKey key)
			{
				return	(this.f__ControlID == ((PrimaryKey)key).f__ControlID) && 
									(this.f__Name == ((PrimaryKey)key).f__Name);
			}
			protected override int KeysHash()
			{
				return AddHash(this.f__ControlID.GetHashCode(),
											this.f__Name.GetHashCode());
			}
			public override object[] Keys()
			{
				return new object[] {this.f__ControlID, 
														this.f__Name};
			}
		}

		/// <summary>
		/// Single-part key for the Control link, holding only ControlID.
		/// </summary>
		public class FK__Control : ObKey
		{
			private Guid f__ControlID;
			public FK__Control(OdbDataProvider _provider, Guid p__ControlID) : base(_provider)
			{
				f__ControlID = p__ControlID;
			}

			public FK__Control(ObKey key) : base(key)
			{
				object[] keys = key.Keys();
				f__ControlID = (Guid) keys[0];
			}
			public FK__Control(OdbDataProvider _provider, System.DBNull _null) : base(_provider, _null)
			{
			}

			protected override bool KeysEqual(ObKey key)
			{
				return	(this.f__ControlID == ((FK__Control)key).f__ControlID);
			}
			protected override int KeysHash()
			{
				return this.f__ControlID.GetHashCode();
			}
			public override object[] Keys()
			{
				return new object[] {this.f__ControlID};
			}
		}

		#endregion

	}
}
