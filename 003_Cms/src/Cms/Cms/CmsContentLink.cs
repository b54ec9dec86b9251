/*
 * Maps one row of the sf_CmsContentLinks table to an object that links a web control to a content
 * item and stores a property name. Each column is held twice: a current value and an original
 * value. Loading fills both, committing copies current into original, and undo copies original
 * back into current. Setting a key column clears the cached link object and updates the matching
 * foreign key, so the Control and Content getters resolve again from the new ids. Lifecycle and
 * transaction work is handed to OdbClassHelper, which gets the state fields by ref.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Design;

namespace Telerik.Cms
{
	[DataSource()]
	[NObject(TableName="sf_CmsContentLinks")]
	public
		class CmsContentLink : IOdbClass, IOdbView, INotifyPropertyChanged
	{
		/// <summary>
		/// This class writes these four fields only by passing them by ref to OdbClassHelper during
		/// load, create, attach, delete and transaction calls. The explicit interface properties
		/// below just return them.
		/// </summary>
		private OdbDataProvider nn_provider;
		private ObDataCache nn_cache;
		private Transaction nn_transaction;
		private OdbObjectStates nn_state;

		public CmsContentLink ()
		{
			OdbClassHelper.ContructClass(this);
		}

		#region IOdbView Members

		OdbDataProvider IOdbView.Provider
		{
			get { return nn_provider; }
		}

		ObDataCache IOdbView.Cache
		{
			get { return nn_cache; }
		}

		#endregion

		#region IOdbClass Members

		OdbObjectStates IOdbClass.CurrentState
		{
			get { return nn_state; }
		}

		Transaction IOdbClass.CurrentTransaction
		{
			get { return nn_transaction; }
		}

		#endregion

		//**********************************************************
		//*							Fields
		//**********************************************************
		#region Fields

		private Guid _fld__ControlID;
		/// <summary>
		/// Each _org__ field keeps the value as of the last load or commit. nn_undo copies it back
		/// into the _fld__ field, nn_committed copies the _fld__ field into it, and nn_SaveDSData
		/// writes both.
		/// </summary>
		private Guid _org__ControlID;
		private Guid _fld__ContentID;
		private Guid _org__ContentID;
		/// <summary>
		/// Holds the resolved Control object. Each change to ControlID, each load and each undo
		/// calls Unresolve on it, so the getter looks the control up again from the current id.
		/// </summary>
		private LinkToValue<CmsWebControl> _fld__Control;
		private string _fld__ContentApp;
		private string _org__ContentApp;
		private LinkToValue<CmsContent> _fld__Content;
		private string _fld__Property;
		private string _org__Property;

		#endregion
		//**********************************************************
		//*						Properties
		//**********************************************************
		#region Properties

		#region ControlID

		[NControlProperty(NControlPropertyTypes.VisibleInList)]
		[GuidValue()]
		public virtual Guid ControlID
		{
			get { return _fld__ControlID; }
			set 
			{
				// The check runs while the field still holds the old value. The new value is then
				// stored, listeners are told, the cached control is dropped and FK__Control is
				// refreshed to match.
				OdbClassHelper.CheckCPAssign( this, "ControlID", _fld__ControlID, value );
				_fld__ControlID = value;
				FirePropertyChanged( "ControlID" );
				_fld__Control.Unresolve();
				OdbClassHelper.UpdateFK(this, typeof(FK__Control)); 
			}
		}

		#endregion

		#region ContentID

		[NControlProperty(NControlPropertyTypes.VisibleInList, Ordinal=1)]
		[GuidValue()]
		public virtual Guid ContentID
		{
			get { return _fld__ContentID; }
			set 
			{
				// Same sequence as ControlID, but the foreign key refreshed is FK__Content, which
				// is built from both ContentID and ContentApp.
				OdbClassHelper.CheckCPAssign( this, "ContentID", _fld__ContentID, value );
				_fld__ContentID = value;
				FirePropertyChanged( "ContentID" );
				_fld__Content.Unresolve();
				OdbClassHelper.UpdateFK(this, typeof(FK__Content)); 
			}
		}

		#endregion

		#region Control

		[LinkTo(LinkFields="ControlID", Indexed=true, Constraint=ConstraintModes.RelationDefined)]
		public virtual CmsWebControl Control
		{
			get 
			{
				// Guid.Empty stands for "no control". In that case the link resolves as null
				// without building a key; otherwise it looks up a WebControlBase.PrimaryKey on
				// this object's provider.
				if (_fld__ControlID == Guid.Empty)
					_fld__Control.ResolveNull();
				else _fld__Control.Resolve(
					new WebControlBase.PrimaryKey(((IOdbView)this).Provider, _fld__ControlID), this );
				return _fld__Control.Value;
			}
			set 
			{
				OdbClassHelper.CheckLinkAssign( this, "Control", _fld__Control, value ); 
				if (value == null)
					ControlID = Guid.Empty;
				else
				{
					// Only the first component of the control's primary key is used, cast to Guid.
					// Assigning through ControlID instead of the field makes the setter's check,
					// event and foreign-key update run as well.
					object[] keys = ((IOdbClass)value).GetPrimaryKey().Keys();
					ControlID = (Guid) keys[0];
				}
			}
		}

		#endregion

		#region ContentApp

		[StringValue(Length=50)]
		public virtual string ContentApp
		{
			get { return _fld__ContentApp; }
			set 
			{
				OdbClassHelper.CheckAssign( this, "ContentApp", _fld__ContentApp, value );
				_fld__ContentApp = value;
				FirePropertyChanged( "ContentApp" );
				// ContentApp is the second half of the Content link, so changing it also drops the
				// cached content and refreshes FK__Content.
				_fld__Content.Unresolve();
				OdbClassHelper.UpdateFK(this, typeof(FK__Content)); 
			}
		}

		#endregion

		#region Content

		[LinkTo(LinkFields="ContentID,ContentApp", Indexed=true, Constraint=ConstraintModes.RelationDefined)]
		public virtual CmsContent Content
		{
			get 
			{
				// The link needs both parts. For example, ContentID set with ContentApp null
				// resolves as no content, just as an empty ContentID does.
				if (_fld__ContentID == Guid.Empty || _fld__ContentApp == null)
					_fld__Content.ResolveNull();
				else _fld__Content.Resolve(
					new CmsContent.PrimaryKey(((IOdbView)this).Provider, _fld__ContentID, _fld__ContentApp), this );
				return _fld__Content.Value;
			}
			set 
			{
				OdbClassHelper.CheckLinkAssign( this, "Content", _fld__Content, value ); 
				// Null clears both key parts. Otherwise the content key's first and second
				// components become ContentID and ContentApp. Both go through their setters, so
				// FK__Content is updated twice: first with the new id and the old app, then with
				// both new.
				if (value == null)
				{
					ContentID = Guid.Empty;
					ContentApp = null;
				}
				else
				{
					object[] keys = ((IOdbClass)value).GetPrimaryKey().Keys();
					ContentID = (Guid) keys[0];
					ContentApp = (string) keys[1];
				}
			}
		}

		#endregion

		#region Property

		[StringValue(Length=50)]
		public virtual string Property
		{
			get { return _fld__Property; }
			set 
			{
				// Property belongs to no key, so this setter has no link to drop and no foreign
				// key to update.
				OdbClassHelper.CheckAssign( this, "Property", _fld__Property, value );
				_fld__Property = value;
				FirePropertyChanged( "Property" );
			}
		}

		#endregion

		#endregion
		//**********************************************************
		//*							Events
		//**********************************************************
		#region Events

		#region INotifyPropertyChanged Members

		private PropertyChangedEventHandler w;
		
		/// <summary>
		/// Handlers are stored in w. Synchronized add and remove lock on this instance, so
		/// concurrent subscriptions do not lose handlers.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged 
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { w += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { w -= value; }
		}

		public virtual void FirePropertyChanged( string propertyName )
		{
			// Every property setter calls this after storing its value. Raising the event on the w
			// delegate is left to OdbClassHelper.
			OdbClassHelper.PropertyChanged( w, this, propertyName );
		}

		#endregion

		#endregion
		//**********************************************************
		//*						IOdbClass Implementation
		//**********************************************************
		#region IOdbClass Implementation

		#region GetPrimaryKey
		
		ObKey IOdbClass.GetPrimaryKey()
		{
			// The primary key is the (ControlID, ContentID) pair. If either part is Guid.Empty, a
			// null key built from DBNull is returned rather than a partial key.
			if (_fld__ControlID == Guid.Empty || _fld__ContentID == Guid.Empty)
				return new PrimaryKey(nn_provider, DBNull.Value);
			else return new PrimaryKey(nn_provider, _fld__ControlID, _fld__ContentID );
		}

		#endregion
		#region LoadDSData
		
		IOdbView IOdbView.LoadDSData( OdbSerializationLoad serInfo )
		{
			// Order matters: BeginLoadClass runs before the fields are filled, and EndLoadClass
			// runs after, receiving the state, transaction, provider and cache fields by ref.
			OdbClassHelper.BeginLoadClass(this, serInfo);
			nn_LoadDSData( serInfo );
			return OdbClassHelper.EndLoadClass(this, serInfo, ref nn_state, ref nn_transaction, ref nn_provider, ref nn_cache);
		}
		
		protected virtual void nn_LoadDSData( OdbSerializationLoad serInfo )
		{
			// Each column is read twice: false gives the current value and true the original. Guid
			// columns go through GuidValueAttribute.ValueFromDS before the cast.
			_fld__ControlID = (Guid) GuidValueAttribute.ValueFromDS(serInfo.GetValue("ControlID", false ));
			_org__ControlID = (Guid) GuidValueAttribute.ValueFromDS(serInfo.GetValue("ControlID", true ));
			_fld__ContentID = (Guid) GuidValueAttribute.ValueFromDS(serInfo.GetValue("ContentID", false ));
			_org__ContentID = (Guid) GuidValueAttribute.ValueFromDS(serInfo.GetValue("ContentID", true ));
			// Unresolve runs after the new ids are read, so a previously resolved link cannot
			// outlive the reload.
			_fld__Control.Unresolve();
			_fld__ContentApp = (string) serInfo.GetValue("ContentApp", false );
			_org__ContentApp = (string) serInfo.GetValue("ContentApp", true );
			_fld__Content.Unresolve();
			_fld__Property = (string) serInfo.GetValue("Property", false );
			_org__Property = (string) serInfo.GetValue("Property", true );
		}

		void IOdbView.LoadedDSData(GroupLoader loader)
		{
			nn_LoadedDSData(loader);
		}

		protected virtual void nn_LoadedDSData(GroupLoader loader)
		{
			// Both checks pass null as the second argument. Reading the Control and Content
			// getters resolves each link before it is handed to PreloadLink.
			if (LinkToAttribute.LoadedInGroup(loader, null))
				LinkToAttribute.PreloadLink(Control);
			if (LinkToAttribute.LoadedInGroup(loader, null))
				LinkToAttribute.PreloadLink(Content);
		}

		#endregion
		#region SaveDSData

		void IOdbView.SaveDSData( OdbSerializationSave serInfo )
		{
			// OdbClassHelper.SaveClass runs first, then the column values are written.
			OdbClassHelper.SaveClass(this, serInfo);
			nn_SaveDSData( serInfo );
		}

		protected virtual void nn_SaveDSData( OdbSerializationSave serInfo )
		{
			// Each column is written with its current value, its original value and its CLR type.
			// Guid values are converted back through GuidValueAttribute.ValueToDS.
			serInfo.SetValue("ControlID", this, GuidValueAttribute.ValueToDS(_fld__ControlID), GuidValueAttribute.ValueToDS(_org__ControlID), typeof(Guid));
			serInfo.SetValue("ContentID", this, GuidValueAttribute.ValueToDS(_fld__ContentID), GuidValueAttribute.ValueToDS(_org__ContentID), typeof(Guid));
			serInfo.SetValue("ContentApp", this, _fld__ContentApp, _org__ContentApp, typeof(string));
			serInfo.SetValue("Property", this, _fld__Property, _org__Property, typeof(string));
		}

		#endregion
		#region Create

		public virtual void Create(Transaction tran, OdbDataProvider provider, ObDataCache cache)
		{
			// Copying current values into the originals before CreateClass means a later undo
			// returns to the values the object was created with.
			nn_committed();
			OdbClassHelper.CreateClass(this, tran, provider, cache, 
				ref nn_state, ref nn_provider, ref nn_cache );
		}

		#endregion
		#region Undelete
		
		void IOdbClass.Undelete()
		{
			OdbClassHelper.UndeleteClass(this, ref nn_state );
		}

		#endregion
		#region Attach
		
		void IOdbView.Attach( OdbDataProvider provider, ObDataCache cache )
		{
			OdbClassHelper.AttachProvider(this, provider, cache,
				ref nn_state, ref nn_provider, ref nn_cache );
		}

		#endregion
		#region Delete
		
		public virtual void Delete()
		{
			// nn_DeleteObject is an empty hook here; overrides run before OdbClassHelper marks the
			// object deleted.
			nn_DeleteObject();
			OdbClassHelper.DeleteClass(this, ref nn_state );
		}

		protected virtual void nn_DeleteObject()
		{
		}

		#endregion
		#region BeginCommit
		
		void IOdbClass.BeginCommit()
		{
			// The helper's verification runs first, then the length checks of nn_verifyData.
			OdbClassHelper.VerifyClass(this);
			nn_verifyData();
		}
		
		protected virtual void nn_verifyData()
		{
			// The limits match StringValue(Length=50). A 51-character ContentApp throws
			// LengthException, while null passes both checks.
			if (ContentApp != null) if (ContentApp.Length > 50) 
				throw new LengthException("ContentApp", 50);
			if (Property != null) if (Property.Length > 50) 
				throw new LengthException("Property", 50);
		}

		#endregion
		#region Join
		
		void IOdbClass.Join( Transaction tran )
		{
			OdbClassHelper.JoinTransaction( this, tran, ref nn_transaction, ref nn_state );
		}

		#endregion
		#region Leave
		
		void IOdbClass.Leave( Transaction tran, bool undo )
		{
			// The helper leaves the transaction first. Then an undo restores the originals, and a
			// commit makes the current values the new originals.
			OdbClassHelper.LeaveTransaction( this, tran, undo, ref nn_transaction, ref nn_state );
			if (undo) nn_undo();
			else nn_committed();
		}

		protected virtual void nn_undo()
		{
			// Fields are assigned directly, not through the setters, so no PropertyChanged events
			// fire and no foreign keys are updated. That is why both links are unresolved here
			// explicitly.
			_fld__ControlID = _org__ControlID;
			_fld__ContentID = _org__ContentID;
			_fld__Control.Unresolve();
			_fld__ContentApp = _org__ContentApp;
			_fld__Content.Unresolve();
			_fld__Property = _org__Property;
		}

		protected virtual void nn_committed()
		{
			// Current values are unchanged here, so the cached links stay valid and are not
			// unresolved.
			_org__ControlID = _fld__ControlID;
			_org__ContentID = _fld__ContentID;
			_org__ContentApp = _fld__ContentApp;
			_org__Property = _fld__Property;
		}

		#endregion
		#region Foreign Key Access

		/// <summary>
		/// Index 0 selects the control key and index 1 the content key, matching the order in
		/// nn_GetForeignKey(int).
		/// </summary>
		ObKey IOdbClass.GetForeignKey( int index )
		{
			return nn_GetForeignKey( index );
		}

		ObKey IOdbClass.GetForeignKey( Type keyType )
		{
			return nn_GetForeignKey( keyType );
		}

		protected virtual ObKey nn_GetForeignKey( int index )
		{
			// Any index other than 0 or 1 returns null. A missing part gives a DBNull key, as in
			// the Control and Content getters.
			if (index == 0)
			{
				if (_fld__ControlID == Guid.Empty)
					return new FK__Control(((IOdbView)this).Provider, DBNull.Value);
				else return new FK__Control(((IOdbView)this).Provider, _fld__ControlID);
			}
			else if (index == 1)
			{
				if (_fld__ContentID == Guid.Empty || _fld__ContentApp == null)
					return new FK__Content(((IOdbView)this).Provider, DBNull.Value);
				else return new FK__Content(((IOdbView)this).Provider, _fld__ContentID, _fld__ContentApp);
			}
			else
				return null;
		}

		protected virtual ObKey nn_GetForeignKey( Type keyType )
		{
			// Same results as the index overload, chosen by key type. Any other type returns null.
			if (keyType == typeof(FK__Control))
			{
				if (_fld__ControlID == Guid.Empty)
					return new FK__Control(((IOdbView)this).Provider, DBNull.Value);
				else return new FK__Control(((IOdbView)this).Provider, _fld__ControlID);
			}
			else if (keyType == typeof(FK__Content))
			{
				if (_fld__ContentID == Guid.Empty || _fld__ContentApp == null)
					return new FK__Content(((IOdbView)this).Provider, DBNull.Value);
				else return new FK__Content(((IOdbView)this).Provider, _fld__ContentID, _fld__ContentApp);
			}
			else
				return null;
		}

		#endregion

		#endregion

		#region PrimaryKey

		/// <summary>
		/// Key over the (ControlID, ContentID) pair. The ObKey constructor takes the first two
		/// entries of Keys() as Guids, and the DBNull constructor leaves both fields at their
		/// defaults.
		/// </summary>
		public class PrimaryKey : ObKey
		{
			private Guid f__ControlID;
			private Guid f__ContentID;

			public PrimaryKey( OdbDataProvider _provider, Guid p__ControlID, Guid p__ContentID ) 
				: base( _provider )
			{
				f__ControlID = p__ControlID;
				f__ContentID = p__ContentID;
			}

			public PrimaryKey( ObKey key ) 
				: base( key )
			{
				object[] keys = key.Keys();
				f__ControlID = (Guid) keys[0];
				f__ContentID = (Guid) keys[1];
			}

			public PrimaryKey( OdbDataProvider _provider, DBNull _null ) 
				: base( _provider, _null )
			{
			}

			protected override bool KeysEqual( ObKey key )
			{
				// The argument is cast to PrimaryKey, and two keys are equal only when both ids
				// match.
				return f__ControlID == ((PrimaryKey)key).f__ControlID && f__ContentID == ((PrimaryKey)key).f__ContentID;
			}

			protected override int KeysHash()
			{
				// Both id hashes are combined, so keys that differ only in ContentID usually hash
				// differently.
				return AddHash(f__ControlID.GetHashCode(), f__ContentID.GetHashCode());
			}

			public override object[] Keys()
			{
				return new object[] {f__ControlID, f__ContentID};
			}
		}


		#endregion
		#region FK__Control

		/// <summary>
		/// Single-column key on ControlID. It is compared and hashed by that one Guid.
		/// </summary>
		public class FK__Control : ObKey
		{
			private Guid f__ControlID;
		
			public FK__Control( OdbDataProvider _provider, Guid p__ControlID ) 
				: base( _provider )
			{
				f__ControlID = p__ControlID;
			}

			public FK__Control( ObKey key ) 
				: base( key )
			{
				object[] keys = key.Keys();
				f__ControlID = (Guid) keys[0];
			}

			public FK__Control( OdbDataProvider _provider, DBNull _null ) 
				: base( _provider, _null )
			{
			}
		
			protected override bool KeysEqual( ObKey key )
			{
				return f__ControlID == ((FK__Control)key).f__ControlID;
			}

			protected override int KeysHash()
			{
				return f__ControlID.GetHashCode();
			}
		
			public override object[] Keys()
			{
				return new object[] {f__ControlID};
			}
		}

	
		#endregion
		#region FK__Content

		/// <summary>
		/// Two-column key on ContentID and ContentApp, in the same order as the Content link's
		/// LinkFields.
		/// </summary>
		public class FK__Content : ObKey
		{
			private Guid f__ContentID;
			private string f__ContentApp;
		
			public FK__Content( OdbDataProvider _provider, Guid p__ContentID, string p__ContentApp ) 
				: base( _provider )
			{
				f__ContentID = p__ContentID;
				f__ContentApp = p__ContentApp;
			}

			public FK__Content( ObKey key ) 
				: base( key )
			{
				object[] keys = key.Keys();
				f__ContentID = (Guid) keys[0];
				f__ContentApp = (string) keys[1];
			}

			public FK__Content( OdbDataProvider _provider, DBNull _null ) 
				: base( _provider, _null )
			{
			}
		
			protected override bool KeysEqual( ObKey key )
			{
				// C# string == compares by value, so two FK__Content objects with equal app
				// strings match even if they are separate instances.
				return f__ContentID == ((FK__Content)key).f__ContentID && f__ContentApp == ((FK__Content)key).f__ContentApp;
			}

			protected override int KeysHash()
			{
				// Combines the id hash with the app string's hash, as KeysEqual compares both
				// parts.
				return AddHash(f__ContentID.GetHashCode(), f__ContentApp.GetHashCode());
			}
		
			public override object[] Keys()
			{
				return new object[] {f__ContentID, f__ContentApp};
			}
		}

	
		#endregion
	}
}
