/*
 * Maps EditorOptionsControl to its table columns and links it to its owning CmsWebControl through
 * ControlID. Each persisted field has a current copy and an original copy. Loading fills both
 * copies, undo copies the originals back, commit copies the current values over them, and saving
 * passes both to the data layer. Changing ControlID, directly or through the Control property,
 * drops the cached linked control and refreshes the foreign key, with Guid.Empty standing for no
 * link.
 */
using Norrinex.ORMapper.Base;
using System;
using System.Web;
using Telerik.Web.UI;
using Telerik.WebControls;
using System.Runtime.Serialization.Formatters.Binary;
using System.Web.UI;

namespace Telerik.Cms
{
	public partial class EditorOptionsControl
	{
		Guid _fld__ControlID;
		Guid _org__ControlID;
		/// <summary>
		/// Cached linked control, resolved lazily by the Control getter from _fld__ControlID.
		/// </summary>
		LinkToValue<CmsWebControl> _fld__Control;
		byte[] _fld__ExtendedData;
		byte[] _org__ExtendedData;
		string _fld__PropertyName;
		string _org__PropertyName;

		public EditorOptionsControl()
		{
			OdbClassHelper.ContructClass(this);
		}

		[GuidValueAttribute]
		public virtual Guid ControlID
		{
			get{return _fld__ControlID;}
			set
			{
				// The assignment check runs before the field changes, and the unresolve and
				// foreign-key update run after it, so the next read of Control loads the control
				// for the new ID.
				OdbClassHelper.CheckAssign(this, "ControlID", _fld__ControlID, value);
				_fld__ControlID = value;
				FirePropertyChanged("ControlID");
				_fld__Control.Unresolve();
				OdbClassHelper.UpdateFK(this, typeof(FK__Control));
			}
		}

		[LinkToAttribute(LinkFields="ControlID", Indexed=true, Constraint=default(ConstraintModes))]
		public virtual CmsWebControl Control
		{
			get
			{
				// Guid.Empty is treated as no link and resolves to null without a lookup.
				if (_fld__ControlID == Guid.Empty)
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
					ControlID = Guid.Empty;
				}
				else
				{
					// The first primary key value is taken as the Guid ID. Assigning it through
					// ControlID reuses that setter's caching and foreign-key handling.
					object[] _keys = ((IOdbClass)value).GetPrimaryKey().Keys();
					ControlID = (Guid)_keys[0];
				}
			}
		}

		[BinaryValueAttribute]
		public virtual byte[] ExtendedData
		{
			get{return _fld__ExtendedData;}
			set
			{
				OdbClassHelper.CheckAssign(this, "ExtendedData", _fld__ExtendedData, value);
				_fld__ExtendedData = value;
				FirePropertyChanged("ExtendedData");
			}
		}

		[StringValueAttribute(Length=50)]
		public virtual string PropertyName
		{
			get{return _fld__PropertyName;}
			set
			{
				OdbClassHelper.CheckAssign(this, "PropertyName", _fld__PropertyName, value);
				_fld__PropertyName = value;
				FirePropertyChanged("PropertyName");
			}
		}

		protected override void nn_LoadDSData(OdbSerializationLoad serInfo)
		{
			base.nn_LoadDSData(serInfo);
			// The false flag reads the current value and true reads the original, so a freshly
			// loaded object starts with both copies taken from the data source.
			_fld__ControlID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ControlID", false));
			_org__ControlID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ControlID", true));
			// A different ControlID may have just been loaded, so any previously resolved control
			// is dropped.
			_fld__Control.Unresolve();
			_fld__ExtendedData = (byte[])serInfo.GetValue("ExtendedData", false);
			_org__ExtendedData = (byte[])serInfo.GetValue("ExtendedData", true);
			_fld__PropertyName = (string)serInfo.GetValue("PropertyName", false);
			_org__PropertyName = (string)serInfo.GetValue("PropertyName", true);
		}

		protected override void nn_LoadedDSData(GroupLoader loader)
		{
			base.nn_LoadedDSData(loader);
			// When LoadedInGroup reports true, reading Control here resolves the link during
			// loading rather than on first use.
			if (LinkToAttribute.LoadedInGroup(loader, null))
				LinkToAttribute.PreloadLink(Control);
		}

		protected override void nn_SaveDSData(OdbSerializationSave serInfo)
		{
			base.nn_SaveDSData(serInfo);
			serInfo.SetValue("ControlID", this, GuidValueAttribute.ValueToDS(_fld__ControlID), GuidValueAttribute.ValueToDS(_org__ControlID), typeof(Guid));
			serInfo.SetValue("ExtendedData", this, _fld__ExtendedData, _org__ExtendedData, typeof(byte[]));
			serInfo.SetValue("PropertyName", this, _fld__PropertyName, _org__PropertyName, typeof(string));
		}

		protected override void nn_DeleteObject()
		{
			base.nn_DeleteObject();
		}

		protected override void nn_verifyData()
		{
			base.nn_verifyData();
			// Enforces the same 50-character limit declared on the column: a 51-character name
			// throws LengthException, while null passes.
			if (PropertyName != null && PropertyName.Length > 50)
				throw new LengthException("PropertyName", 50);
		}

		protected override void nn_undo()
		{
			base.nn_undo();
			_fld__ControlID = _org__ControlID;
			_fld__Control.Unresolve();
			_fld__ExtendedData = _org__ExtendedData;
			_fld__PropertyName = _org__PropertyName;
		}

		protected override void nn_committed()
		{
			base.nn_committed();
			_org__ControlID = _fld__ControlID;
			_org__ExtendedData = _fld__ExtendedData;
			_org__PropertyName = _fld__PropertyName;
		}

		protected override ObKey nn_GetForeignKey(int index)
		{
			// Index 0 is this class's own foreign key. Higher indexes are shifted down for the
			// base, so index 1 asks the base for its index 0.
			if (index == 0)
			{
				// An empty ControlID becomes a DBNull key, so an unlinked row has a null foreign
				// key rather than one holding Guid.Empty.
				if (_fld__ControlID == Guid.Empty)
					return new FK__Control(((IOdbView)this).Provider, DBNull.Value);
				return new FK__Control(((IOdbView)this).Provider, _fld__ControlID);
			}
			return base.nn_GetForeignKey(index - 1);
		}

		protected override ObKey nn_GetForeignKey(Type keyType)
		{
			// Builds the same key as the index overload, selected by key type instead of by
			// position.
			if (keyType == typeof(FK__Control))
			{
				if (_fld__ControlID == Guid.Empty)
					return new FK__Control(((IOdbView)this).Provider, DBNull.Value);
				return new FK__Control(((IOdbView)this).Provider, _fld__ControlID);
			}
			return base.nn_GetForeignKey(keyType);
		}

		/// <summary>
		/// Foreign key wrapping a single Guid; equality, hashing and Keys all use that one value.
		/// </summary>
		public class FK__Control : ObKey
		{
			Guid f__ControlID;

      public FK__Control(OdbDataProvider _provider, Guid p__ControlID)
        : base(_provider)
			{
				f__ControlID = p__ControlID;
			}

			/// <summary>
			/// Copies the ID from another key whose first value must be a Guid.
			/// </summary>
			public FK__Control(ObKey key):base(key)
			{
        object[] _keys=key.Keys();
				f__ControlID = (Guid)_keys[0];
			}

			/// <summary>
			/// Null key; the Guid field keeps its default value.
			/// </summary>
			public FK__Control(OdbDataProvider _provider, System.DBNull _null)
				:base(_provider,_null)
			{	}


			protected override bool KeysEqual(ObKey key)
			{
				return f__ControlID == ((FK__Control)key).f__ControlID;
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

	}
}
