/*
 * Persists one control property as a row of sf_CmsControlProperty through the Norrinex object
 * mapper, keyed by the pair ControlID and Name. Properties nest: a child points at its parent row
 * through ParentID and ParentName, and the parent reaches its children through the Properties
 * relation. ControlID also links the row to a WebControlBase. Each column is held twice, as a
 * current value and as the value at the last load or commit. Setters validate the assignment,
 * raise PropertyChanged and refresh any link and foreign key that depend on the column, and
 * leaving a transaction either restores the saved values or adopts the current ones. Copy and
 * CreateNewProperty rebuild a whole property tree inside a transaction, and deletion walks the
 * children first.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Norrinex.ORMapper.Base;

namespace Telerik.Cms
{
	/// <summary>
	/// The primary key is ControlID plus Name, so two properties of the same control must differ by
	/// Name.
	/// </summary>
	[DataSource]
	[NObject( TableName = "sf_CmsControlProperty" )]
	public class CmsControlProperty : IOdbEventDelete, IPropertiesContainer, IOdbClass, IOdbView, INotifyPropertyChanged
	{
        /// <summary>
        /// Provider, cache, state and transaction are filled through the ref arguments of the
        /// helper calls in Create, Attach, LoadDSData, Join and Leave, and read back through the
        /// explicit IOdbView and IOdbClass members.
        /// </summary>
        private OdbDataProvider nn_provider;
        private ObDataCache nn_cache;
        private Transaction nn_transaction;
        private OdbObjectStates nn_state;
        /// <summary>
        /// Each _fld__ field holds the current value and its _org__ twin the value at the last load
        /// or commit; nn_undo copies _org__ into _fld__ and nn_committed copies _fld__ into _org__.
        /// </summary>
        private Guid _fld__ControlID;
        private Guid _org__ControlID;
        private string _fld__Name;
        private string _org__Name;
        private Guid _fld__ParentID;
        private Guid _org__ParentID;
        private string _fld__ParentName;
        private string _org__ParentName;
        /// <summary>
        /// Link caches for the two foreign keys; a key setter unresolves them, and the
        /// ParentProperty and Parent getters resolve them again on each read.
        /// </summary>
        private LinkToValue<CmsControlProperty> _fld__ParentProperty;
        private LinkToValue<WebControlBase> _fld__Parent;
        /// <summary>
        /// Created lazily by Properties or Properties_static and replaced on every load.
        /// </summary>
        private Relation__Properties _fld__Properties;
        private string _fld__TypeName;
        private string _org__TypeName;
        private string _fld__Value;
        private string _org__Value;
        private PropertyChangedEventHandler propertyChangedHandler;

        /// <summary>
        /// Static, so Copy calls on all instances are serialized; the recursive Copy takes the lock
        /// again on the same thread, which Monitor allows.
        /// </summary>
        private static object syncRoot = new object();

        public CmsControlProperty()
        {
            OdbClassHelper.ContructClass(this);
        }

        /// <summary>
        /// The copy's ControlID is the container's ID, so it belongs to that container; Name, Value
        /// and the child tree are filled in by the static Copy, which has already created the copy
        /// in tran when this returns.
        /// </summary>
        public CmsControlProperty Copy(IPropertiesContainer parent, Transaction tran)
        {
            CmsControlProperty copy = new CmsControlProperty();
            copy.ControlID = parent.ID;

            Copy(this, copy, tran);

            return copy;
        }

        /// <summary>
        /// Copies Name and Value, creates target in tran, then for each child of source makes a new
        /// child under target and recurses, so the subtree is rebuilt depth first.
        /// </summary>
        public static void Copy(CmsControlProperty source, CmsControlProperty target, Transaction tran)
        {
            lock (syncRoot)
            {
                // Name must be set before the loop because CreateNewProperty takes each child's
                // ParentName from target.Name.
                target.Name = source.Name;
                target.Value = source.Value;

                tran.Create(target);

                // Count is read through Properties, which refreshes the relation from the store;
                // the items come from Properties_static, the same relation object without a second
                // refresh.
                for (int i = 0; i < source.Properties.Count; i++)
                {
                    CmsControlProperty sourceProperty = source.Properties_static[i];
                    // Example: if target has ControlID G and Name "Items", each new child gets a
                    // fresh ControlID, ParentID G and ParentName "Items", and the recursive call
                    // then gives it the source child's Name.
                    CmsControlProperty targetProperty = target.CreateNewProperty();

                    Copy(sourceProperty, targetProperty, tran);
                }
            }
        }

        #region IPropertiesContainer Members

        IList<CmsControlProperty> IPropertiesContainer.Properties
        {
            get { return this.Properties; }
        }

        IList<CmsControlProperty> IPropertiesContainer.Properties_static
        {
            get { return this.Properties_static; }
        }

        /// <summary>
        /// ControlID serves as the container ID, which Copy(IPropertiesContainer, Transaction)
        /// assigns as ControlID of the copy.
        /// </summary>
        Guid IPropertiesContainer.ID
        {
            get { return this.ControlID; }
        }

        /// <summary>
        /// The child points at this row through ParentID and ParentName and gets a new random
        /// ControlID but no Name, so until Name is set its GetPrimaryKey returns the null key.
        /// </summary>
        public CmsControlProperty CreateNewProperty()
        {
            return new CmsControlProperty()
            { 
                ControlID = Guid.NewGuid(), 
                ParentID = this.ControlID, 
                ParentName = this.Name
            };
        }

        #endregion

        #region IOdbEventDelete Members

        /// <summary>
        /// Snapshots the children, joins each to this object's current transaction and deletes it;
        /// each child's Delete first runs CheckDelete on its own children through nn_DeleteObject.
        /// </summary>
        public void DeleteObject()
        {
		    Transaction tran = ((IOdbClass)this).CurrentTransaction;
		    if (this.Properties.Count > 0)
		    {
			    // The loop runs over a fixed list rather than over the live relation object.
			    List<CmsControlProperty> deleteList = new List<CmsControlProperty>(this.Properties_static);

                foreach (CmsControlProperty property in deleteList)
                {
				    // Joining puts the child in the same transaction, so its deletion commits or
				    // rolls back together with this one.
				    tran.Join(property);
				    property.Delete();
                }
		    }
        }

        #endregion

        #region Persistent Members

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
            get { return nn_state; }
        }

        Transaction IOdbClass.CurrentTransaction
        {
            get { return nn_transaction; }
        }

        /// <summary>
        /// First key column and also the foreign key to WebControlBase.
        /// </summary>
        [GuidValue]
        [NControlProperty(NControlPropertyTypes.PrimaryKey)]
        public virtual Guid ControlID
        {
            get { return _fld__ControlID; }
            set
            {
                // Key columns are checked through CheckCPAssign, the other columns through
                // CheckAssign.
                OdbClassHelper.CheckCPAssign(this, "ControlID", _fld__ControlID, value);
                _fld__ControlID = value;
                FirePropertyChanged("ControlID");
                // A new ControlID drops the cached Parent link and refreshes FK__Parent; it also
                // changes this row's primary key, which children reference through their ParentID.
                _fld__Parent.Unresolve();
                OdbClassHelper.UpdateFK(this, typeof(FK__Parent));
            }
        }

        /// <summary>
        /// Second key column; the 50-character limit is checked in nn_verifyData.
        /// </summary>
        [StringValue(Length = 50)]
        [NControlProperty(NControlPropertyTypes.PrimaryKey, Ordinal = 1)]
        public virtual string Name
        {
            get { return _fld__Name; }
            set
            {
                OdbClassHelper.CheckCPAssign(this, "Name", _fld__Name, value);
                _fld__Name = value;
                FirePropertyChanged("Name");
            }
        }

        [GuidValue]
        public virtual Guid ParentID
        {
            get { return _fld__ParentID; }
            set
            {
                OdbClassHelper.CheckAssign(this, "ParentID", _fld__ParentID, value);
                _fld__ParentID = value;
                FirePropertyChanged("ParentID");
                // ParentID and ParentName each drop the ParentProperty link and refresh its key,
                // so the ParentProperty setter, which assigns both, does this twice.
                _fld__ParentProperty.Unresolve();
                OdbClassHelper.UpdateFK(this, typeof(FK__ParentProperty));
            }
        }

        [StringValue(Length = 50)]
        public virtual string ParentName
        {
            get { return _fld__ParentName; }
            set
            {
                OdbClassHelper.CheckAssign(this, "ParentName", _fld__ParentName, value);
                _fld__ParentName = value;
                FirePropertyChanged("ParentName");
                _fld__ParentProperty.Unresolve();
                OdbClassHelper.UpdateFK(this, typeof(FK__ParentProperty));
            }
        }

        [LinkTo(LinkFields = "ParentID,ParentName", Indexed = true, Constraint = ConstraintModes.Default)]
        public virtual CmsControlProperty ParentProperty
        {
            get
            {
                // A half-set key resolves to no parent: ParentID G with ParentName null returns
                // null. The check runs on every get, so a changed key is picked up on the next
                // read.
                if (_fld__ParentID == Guid.Empty || _fld__ParentName == null)
                {
                    _fld__ParentProperty.ResolveNull();
                }
                else
                {
                    _fld__ParentProperty.Resolve(new PrimaryKey(((IOdbView)this).Provider, _fld__ParentID, _fld__ParentName), this);
                }
                return _fld__ParentProperty.Value;
            }
            set
            {
                // Null clears both key columns; otherwise the parent's key supplies ControlID at
                // index 0 and Name at index 1, the order of PrimaryKey.Keys.
                OdbClassHelper.CheckLinkAssign(this, "ParentProperty", _fld__ParentProperty, value);
                if (value == null)
                {
                    ParentID = Guid.Empty;
                    ParentName = null;
                }
                else
                {
                    object[] keys = ((IOdbClass)value).GetPrimaryKey().Keys();
                    ParentID = (Guid)keys[0];
                    ParentName = (string)keys[1];
                }
            }
        }

        [LinkTo(LinkFields = "ControlID", Indexed = true, Constraint = ConstraintModes.Default)]
        public virtual WebControlBase Parent
        {
            get
            {
                // An empty ControlID means no owning control, and the link resolves to null.
                if (_fld__ControlID == Guid.Empty)
                {
                    _fld__Parent.ResolveNull();
                }
                else
                {
                    _fld__Parent.Resolve(new WebControlBase.PrimaryKey(((IOdbView)this).Provider, _fld__ControlID), this);
                }
                return _fld__Parent.Value;
            }
            set
            {
                // Only ControlID is copied from the control's key; the Name part of this row's own
                // key stays as it was.
                OdbClassHelper.CheckLinkAssign(this, "Parent", _fld__Parent, value);
                if (value == null)
                {
                    ControlID = Guid.Empty;
                }
                else
                {
                    object[] keys = ((IOdbClass)value).GetPrimaryKey().Keys();
                    ControlID = (Guid)keys[0];
                }
            }
        }

        /// <summary>
        /// Children are rows whose FK__ParentProperty equals this row's primary key; each get calls
        /// DoAutoRefresh with that key, while Properties_static returns the relation without
        /// refreshing.
        /// </summary>
        [RelationTo(Transient = true, ChildLinkProperty = "ParentProperty")]
        public virtual Relation__Properties Properties
        {
            get
            {
                if (_fld__Properties == null)
                {
                    _fld__Properties = new Relation__Properties(this, "ParentProperty", false);
                }
                _fld__Properties.DoAutoRefresh(new FK__ParentProperty(((IOdbClass)this).GetPrimaryKey()));
                return _fld__Properties;
            }
        }

        public virtual Relation__Properties Properties_static
        {
            get
            {
                if (_fld__Properties == null)
                {
                    _fld__Properties = new Relation__Properties(this, "ParentProperty", false);
                }
                return _fld__Properties;
            }
        }

        [StringValue]
        public virtual string TypeName
        {
            get { return _fld__TypeName; }
            set
            {
                OdbClassHelper.CheckAssign(this, "TypeName", _fld__TypeName, value);
                _fld__TypeName = value;
                FirePropertyChanged("TypeName");
            }
        }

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

        /// <summary>
        /// Synchronized on instance accessors locks this object while a handler is added or
        /// removed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { propertyChangedHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { propertyChangedHandler -= value; }
        }

        public virtual void FirePropertyChanged(string propertyName)
        {
            OdbClassHelper.PropertyChanged(propertyChangedHandler, this, propertyName);
        }

        /// <summary>
        /// Returns the null key when either part is missing, e.g. a child from CreateNewProperty
        /// before its Name is assigned.
        /// </summary>
        ObKey IOdbClass.GetPrimaryKey()
        {
            if (_fld__ControlID == Guid.Empty || _fld__Name == null)
            {
                return new PrimaryKey(nn_provider, DBNull.Value);
            }
            else
            {
                return new PrimaryKey(nn_provider, _fld__ControlID, _fld__Name);
            }
        }

        /// <summary>
        /// Loading runs in three steps: the helper begins the load, the columns are read, and
        /// EndLoadClass fills state, transaction, provider and cache through the ref fields and
        /// returns the resulting view.
        /// </summary>
        IOdbView IOdbView.LoadDSData(OdbSerializationLoad serInfo)
        {
            OdbClassHelper.BeginLoadClass(this, serInfo);
            nn_LoadDSData(serInfo);
            return OdbClassHelper.EndLoadClass(this, serInfo, ref nn_state, ref nn_transaction, ref nn_provider, ref nn_cache);
        }

        protected virtual void nn_LoadDSData(OdbSerializationLoad serInfo)
        {
            // Each column is read twice: the false call fills the current value and the true call
            // the original.
            _fld__ControlID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ControlID", false));
            _org__ControlID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ControlID", true));
            _fld__Name = (string)serInfo.GetValue("Name", false);
            _org__Name = (string)serInfo.GetValue("Name", true);
            _fld__ParentID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ParentID", false));
            _org__ParentID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ParentID", true));
            _fld__ParentName = (string)serInfo.GetValue("ParentName", false);
            _org__ParentName = (string)serInfo.GetValue("ParentName", true);
            // The key columns may have changed, so cached links are dropped and the relation is
            // replaced to discard previously loaded children.
            _fld__ParentProperty.Unresolve();
            _fld__Parent.Unresolve();
            _fld__Properties = new Relation__Properties(this, "ParentProperty", false);
            _fld__TypeName = (string)serInfo.GetValue("TypeName", false);
            _org__TypeName = (string)serInfo.GetValue("TypeName", true);
            _fld__Value = (string)serInfo.GetValue("Value", false);
            _org__Value = (string)serInfo.GetValue("Value", true);
        }

        void IOdbView.LoadedDSData(GroupLoader loader)
        {
            nn_LoadedDSData(loader);
        }

        protected virtual void nn_LoadedDSData(GroupLoader loader)
        {
            // Links are preloaded only when LoadedInGroup agrees; the getter passed to PreloadLink
            // resolves the link first.
            if (LinkToAttribute.LoadedInGroup(loader, null))
            {
                LinkToAttribute.PreloadLink(ParentProperty);
            }
            if (LinkToAttribute.LoadedInGroup(loader, null))
            {
                LinkToAttribute.PreloadLink(Parent);
            }
            // Children are loaded through the same group loader, matched by this row's primary
            // key.
            Properties_static.LoadRelation2(loader, new FK__ParentProperty(((IOdbClass)this).GetPrimaryKey()), null);
        }

        void IOdbView.SaveDSData(OdbSerializationSave serInfo)
        {
            OdbClassHelper.SaveClass(this, serInfo);
            nn_SaveDSData(serInfo);
        }

        protected virtual void nn_SaveDSData(OdbSerializationSave serInfo)
        {
            // Each column is written with both current and original values, the Guid columns
            // converted by GuidValueAttribute.
            serInfo.SetValue("ControlID", this, GuidValueAttribute.ValueToDS(_fld__ControlID), GuidValueAttribute.ValueToDS(_org__ControlID), typeof(Guid));
            serInfo.SetValue("Name", this, _fld__Name, _org__Name, typeof(string));
            serInfo.SetValue("ParentID", this, GuidValueAttribute.ValueToDS(_fld__ParentID), GuidValueAttribute.ValueToDS(_org__ParentID), typeof(Guid));
            serInfo.SetValue("ParentName", this, _fld__ParentName, _org__ParentName, typeof(string));
            serInfo.SetValue("TypeName", this, _fld__TypeName, _org__TypeName, typeof(string));
            serInfo.SetValue("Value", this, _fld__Value, _org__Value, typeof(string));
        }

        public virtual void Create(Transaction tran, OdbDataProvider provider, ObDataCache cache)
        {
            // Snapshotting first makes the originals equal the values set before creation, so a
            // later undo returns to those values rather than to defaults.
            nn_committed();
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
        /// Runs the children check before the helper marks this object deleted.
        /// </summary>
        public virtual void Delete()
        {
            nn_DeleteObject();
            OdbClassHelper.DeleteClass(this, ref nn_state);
        }

        protected virtual void nn_DeleteObject()
        {
            // Uses the refreshing Properties getter so the check sees the current children.
            Properties.CheckDelete(new FK__ParentProperty(((IOdbClass)this).GetPrimaryKey()), "ParentProperty");
        }

        void IOdbClass.BeginCommit()
        {
            OdbClassHelper.VerifyClass(this);
            nn_verifyData();
        }

        /// <summary>
        /// Limits match StringValue(Length = 50); a 51-character Name throws
        /// LengthException("Name", 50) when BeginCommit runs, while null passes.
        /// </summary>
        protected virtual void nn_verifyData()
        {
            if (Name != null)
            {
                if (Name.Length > 50)
                {
                    throw new LengthException("Name", 50);
                }
            }
            if (ParentName != null)
            {
                if (ParentName.Length > 50)
                {
                    throw new LengthException("ParentName", 50);
                }
            }
        }

        void IOdbClass.Join(Transaction tran)
        {
            OdbClassHelper.JoinTransaction(this, tran, ref nn_transaction, ref nn_state);
        }

        void IOdbClass.Leave(Transaction tran, bool undo)
        {
            // The helper runs first; then an undo restores the original values and a commit adopts
            // the current ones as the new originals.
            OdbClassHelper.LeaveTransaction(this, tran, undo, ref nn_transaction, ref nn_state);
            if (undo)
            {
                nn_undo();
            }
            else
            {
                nn_committed();
            }
        }

        protected virtual void nn_undo()
        {
            // Both links are dropped as well because the restored key columns may name other rows.
            _fld__ControlID = _org__ControlID;
            _fld__Name = _org__Name;
            _fld__ParentID = _org__ParentID;
            _fld__ParentName = _org__ParentName;
            _fld__ParentProperty.Unresolve();
            _fld__Parent.Unresolve();
            _fld__TypeName = _org__TypeName;
            _fld__Value = _org__Value;
        }

        protected virtual void nn_committed()
        {
            _org__ControlID = _fld__ControlID;
            _org__Name = _fld__Name;
            _org__ParentID = _fld__ParentID;
            _org__ParentName = _fld__ParentName;
            _org__TypeName = _fld__TypeName;
            _org__Value = _fld__Value;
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
        /// Index 0 maps to the ParentProperty key and 1 to the Parent key; any other index yields
        /// null, and the Type overload maps to the same two builders.
        /// </summary>
        protected virtual ObKey nn_GetForeignKey(int index)
        {
            if (index == 0)
            {
                return CreateParentPropertyKey();
            }
            else if (index == 1)
            {
                return CreateParentKey();
            }
            return null;
        }

        protected virtual ObKey nn_GetForeignKey(Type keyType)
        {
            if (keyType == typeof(FK__ParentProperty))
            {
                return CreateParentPropertyKey();
            }
            else if (keyType == typeof(FK__Parent))
            {
                return CreateParentKey();
            }
            return null;
        }

        private ObKey CreateParentPropertyKey()
        {
            // Same condition as the ParentProperty getter, so a half-set key gives a null foreign
            // key.
            if (_fld__ParentID == Guid.Empty || _fld__ParentName == null)
            {
                return new FK__ParentProperty(((IOdbView)this).Provider, DBNull.Value);
            }
            return new FK__ParentProperty(((IOdbView)this).Provider, _fld__ParentID, _fld__ParentName);
        }

        private ObKey CreateParentKey()
        {
            // Empty ControlID gives a null FK__Parent, matching the Parent getter.
            if (_fld__ControlID == Guid.Empty)
            {
                return new FK__Parent(((IOdbView)this).Provider, DBNull.Value);
            }
            return new FK__Parent(((IOdbView)this).Provider, _fld__ControlID);
        }

        #endregion

        #region Keys and Relations

        /// <summary>
        /// Values are kept in the order ControlID, Name, which Keys returns and the ParentProperty
        /// setter relies on.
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
                // The casts throw InvalidCastException unless the key holds a Guid followed by a
                // string.
                object[] keys = key.Keys();
                f__ControlID = (Guid)keys[0];
                f__Name = (string)keys[1];
            }

            public PrimaryKey(OdbDataProvider _provider, DBNull _null) : base(_provider, _null)
            {
            }

            protected override bool KeysEqual(ObKey key)
            {
                PrimaryKey other = (PrimaryKey)key;
                // Name is compared with string ==, an ordinal comparison.
                return f__ControlID == other.f__ControlID && f__Name == other.f__Name;
            }

            protected override int KeysHash()
            {
                return ObKey.AddHash(f__ControlID.GetHashCode(), f__Name.GetHashCode());
            }

            public override object[] Keys()
            {
                return new object[] { f__ControlID, f__Name };
            }
        }

        /// <summary>
        /// Same shape as PrimaryKey, so a child's FK__ParentProperty holds the parent's ControlID
        /// and Name.
        /// </summary>
        public class FK__ParentProperty : ObKey
        {
            private Guid f__ParentID;
            private string f__ParentName;

            public FK__ParentProperty(OdbDataProvider _provider, Guid p__ParentID, string p__ParentName) : base(_provider)
            {
                f__ParentID = p__ParentID;
                f__ParentName = p__ParentName;
            }

            public FK__ParentProperty(ObKey key) : base(key)
            {
                object[] keys = key.Keys();
                f__ParentID = (Guid)keys[0];
                f__ParentName = (string)keys[1];
            }

            public FK__ParentProperty(OdbDataProvider _provider, DBNull _null) : base(_provider, _null)
            {
            }

            protected override bool KeysEqual(ObKey key)
            {
                FK__ParentProperty other = (FK__ParentProperty)key;
                return f__ParentID == other.f__ParentID && f__ParentName == other.f__ParentName;
            }

            protected override int KeysHash()
            {
                return ObKey.AddHash(f__ParentID.GetHashCode(), f__ParentName.GetHashCode());
            }

            public override object[] Keys()
            {
                return new object[] { f__ParentID, f__ParentName };
            }
        }

        /// <summary>
        /// Single-column key holding the WebControlBase ID.
        /// </summary>
        public class FK__Parent : ObKey
        {
            private Guid f__ControlID;

            public FK__Parent(OdbDataProvider _provider, Guid p__ControlID) : base(_provider)
            {
                f__ControlID = p__ControlID;
            }

            public FK__Parent(ObKey key) : base(key)
            {
                object[] keys = key.Keys();
                f__ControlID = (Guid)keys[0];
            }

            public FK__Parent(OdbDataProvider _provider, DBNull _null) : base(_provider, _null)
            {
            }

            protected override bool KeysEqual(ObKey key)
            {
                return f__ControlID == ((FK__Parent)key).f__ControlID;
            }

            protected override int KeysHash()
            {
                return f__ControlID.GetHashCode();
            }

            public override object[] Keys()
            {
                return new object[] { f__ControlID };
            }
        }

        /// <summary>
        /// Typed relation holding the child properties reached through the ParentProperty link.
        /// </summary>
        public class Relation__Properties : Relation<CmsControlProperty>
        {
            public Relation__Properties(IOdbClass parent, string linkProperty, bool fLoaded) : base(parent, linkProperty, fLoaded)
            {
            }
        }

        #endregion
    }
}
