/*
 * Maps a page header element to a row of sf_CmsHeaderControl and rebuilds the live ASP.NET control
 * from that row. Each persisted column keeps a current (_fld__) and an original (_org__) value.
 * Loading fills both from the two record versions and saving writes both. Undo copies originals
 * back to current, and commit copies current into originals. The page link is a composite foreign
 * key of PageID and PagApp, so changing either part drops the cached page and refreshes the key.
 * The load, save, verify, undo and commit overrides call their base version first, so inherited
 * columns are handled alongside these.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.Utilities;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Base.Designer;
using Norrinex.ORMapper.WebBinding;
using Norrinex.ORMapper.WebBinding.Design;

namespace Telerik.Cms
{
	[NObject(TableName="sf_CmsHeaderControl")]
	public class HeaderControl : WebControlBase
	{
		#region member fields

		/// <summary>
		/// Current value of a column paired with its original as last loaded or committed; the pair
		/// lets save send both versions and lets undo roll back.
		/// </summary>
		private Guid _fld__PageID, _org__PageID;
		private string _fld__PagApp, _org__PagApp;
		/// <summary>
		/// Cached resolution of Page; it is unresolved whenever a key part changes, so the next
		/// read looks the page up again.
		/// </summary>
		private LinkToValue<PageBase> _fld__Page;
		private int _fld__Ordinal, _org__Ordinal;
		private string _fld__TagName, _org__TagName;
		#endregion //member fields

		#region constructors

		public HeaderControl(Type type) : base(type)
		{
			// Rejects a control type that does not derive from HtmlControl by raising
			// ApplicationException.
			CheckControlType();
		}

		public HeaderControl(Control control)
			: base(control)
		{
			CheckControlType();
			// Stores the element's tag so LoadControl can rebuild it as a generic element; the
			// cast throws if control is not an HtmlControl.
			this.TagName = ((HtmlControl)control).TagName;
		}

		/// <summary>
		/// Skips the type check because HtmlGenericControl already derives from HtmlControl.
		/// </summary>
		public HeaderControl(string tagName)
			: base(typeof(HtmlGenericControl))
		{
			this.TagName = tagName;
		}
		
		/// <summary>
		/// Returns the cached control and creates it only on first call. With no TagName, the type
		/// named by TypeName is resolved and instantiated; otherwise a generic element with that
		/// tag is built, e.g. TagName "meta" gives a meta element. Attributes are applied only when
		/// the control is created, not on later calls.
		/// </summary>
		public override Control LoadControl()
		{
			if (control == null)
			{
				// If no tagName is specified, then
				// instantiate control from assembly
				if (String.IsNullOrEmpty(this.TagName))
				{
					Type controlType = TypeResolutionService.ResolveType(this.TypeName, true);
					control = (Control)Activator.CreateInstance(controlType);
				}
				else
				{
					control = new HtmlGenericControl(this.TagName);
				}
				this.LoadControlAttributes(control);
			}
			return control;
		}

		private void CheckControlType()
		{
			if (!this.ControlType.IsSubclassOf(typeof(HtmlControl)))
				throw new ApplicationException("Header control type is not valid");
		}
		#endregion //constructors

		#region standard odef operations

		/// <summary>
		/// Parameterless constructor, used by HeaderControls_WB.CreateInstance.
		/// </summary>
		public HeaderControl()
		{
			OdbClassHelper.ContructClass(this);
			
		}

		#endregion //standard odef operations

		#region IOdef properties
		[GuidValue]
		public virtual Guid PageID
		{
			get { return _fld__PageID; }
			set
			{
				// The order is check, store, notify, then drop the cached Page and refresh the
				// foreign key, because PageID is half of that key.
				OdbClassHelper.CheckAssign(this, "PageID", _fld__PageID, value);
				_fld__PageID = value;
				FirePropertyChanged("PageID");
				//link _Page
				_fld__Page.Unresolve();
				OdbClassHelper.UpdateFK(this, typeof(FK__Page));

			}
		}
		[StringValue(Length = 50)]
		public virtual string PagApp
		{
			get { return _fld__PagApp; }
			set
			{
				// PagApp is the other half of the Page key, so the same unresolve and foreign-key
				// refresh follow.
				OdbClassHelper.CheckAssign(this, "PagApp", _fld__PagApp, value);
				_fld__PagApp = value;
				FirePropertyChanged("PagApp");
				//link _Page
				_fld__Page.Unresolve();
				OdbClassHelper.UpdateFK(this, typeof(FK__Page));

			}
		}
		[LinkTo(LinkFields = "PageID,PagApp",
			Indexed = true, Constraint = ConstraintModes.None)]
		public virtual PageBase Page
		{
			get
			{
				// Both key parts must be set for a lookup; a set PageID with a null PagApp is
				// still treated as no page.
				if (_fld__PageID == default(Guid) || _fld__PagApp == null)
					_fld__Page.ResolveNull();
				else
					_fld__Page.Resolve(new PageBase.PrimaryKey(((IOdbView)this).Provider, _fld__PageID, _fld__PagApp), this);
				return _fld__Page.Value;
			}
			set
			{
				OdbClassHelper.CheckLinkAssign(this, "Page", _fld__Page, value);
				if (value == null)
				{
					this.PageID = default(Guid);
					this.PagApp = null;
				}
				else
				{
					// Element 0 is taken as the Guid and element 1 as the string, matching
					// LinkFields "PageID,PagApp"; each assignment below refreshes the foreign key,
					// so setting Page refreshes it twice.
					object[] foreign_keys = ((IOdbClass)value).GetPrimaryKey().Keys();
					this.PageID = (Guid)foreign_keys[0];
					this.PagApp = (string)foreign_keys[1];
				}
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
		[StringValue(Length = 50)]
		private string TagName
		{
			get { return _fld__TagName; }
			set
			{
				OdbClassHelper.CheckAssign(this, "TagName", _fld__TagName, value);
				_fld__TagName = value;
				FirePropertyChanged("TagName");
			}
		}
		#endregion

		#region IOdef method overloads
		protected override void nn_LoadDSData(OdbSerializationLoad serInfo)
		{
			base.nn_LoadDSData(serInfo);
			// false reads the current record version and true the original, filling each
			// _fld__/_org__ pair.
			_fld__PageID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("PageID", false/*record version*/));
			_org__PageID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("PageID", true /*record version*/));
			_fld__PagApp = (string)serInfo.GetValue("PagApp", false/*record version*/);
			_org__PagApp = (string)serInfo.GetValue("PagApp", true /*record version*/);
			// Drops the cached page, since its key fields were just replaced.
			_fld__Page.Unresolve();
			_fld__Ordinal = IntegerValueAttribute.ValueFromDS(serInfo.GetValue("Ordinal", false/*record version*/));
			_org__Ordinal = IntegerValueAttribute.ValueFromDS(serInfo.GetValue("Ordinal", true /*record version*/));
			_fld__TagName = (string)serInfo.GetValue("TagName", false/*record version*/);
			_org__TagName = (string)serInfo.GetValue("TagName", true /*record version*/);
		}
		protected override void nn_LoadedDSData(GroupLoader loader)
		{
			base.nn_LoadedDSData (loader);
			// When the row was loaded as part of a group, reading Page here resolves the link so
			// the page is preloaded with the group.
			if (LinkToAttribute.LoadedInGroup (loader, null))
				LinkToAttribute.PreloadLink (Page);
		}
		protected override void nn_SaveDSData(OdbSerializationSave serInfo)
		{
			base.nn_SaveDSData (serInfo);
			// Each column is written with both its current and its original value.
			serInfo.SetValue("PageID", this, GuidValueAttribute.ValueToDS(_fld__PageID), GuidValueAttribute.ValueToDS(_org__PageID), typeof(Guid));
			serInfo.SetValue("PagApp", this, _fld__PagApp, _org__PagApp, typeof(string));
			serInfo.SetValue("Ordinal", this, IntegerValueAttribute.ValueToDS(_fld__Ordinal), IntegerValueAttribute.ValueToDS(_org__Ordinal), typeof(int));
			serInfo.SetValue("TagName", this, _fld__TagName, _org__TagName, typeof(string));
		}
		protected override void nn_DeleteObject()
		{
			base.nn_DeleteObject ();
		}
		protected override void nn_verifyData()
		{
			base.nn_verifyData();
			// Enforces the Length = 50 limits declared on PagApp and TagName; null values pass.
			if (PagApp != null)
			{
				if (PagApp.Length>50)
					throw new LengthException("PagApp", 50);
			}
			if (TagName != null)
			{
				if (TagName.Length>50)
					throw new LengthException("TagName", 50);
			}
		}
		protected override void nn_undo()
		{
			base.nn_undo();
			// Rolls every column back to its last loaded or committed value and drops the cached
			// page.
			_fld__PageID = _org__PageID;
			_fld__PagApp = _org__PagApp;
			_fld__Page.Unresolve();
			_fld__Ordinal = _org__Ordinal;
			_fld__TagName = _org__TagName;
		}
		protected override void nn_committed()
		{
			base.nn_committed();
			// Current values become the new originals, so a later undo returns to this point.
			_org__PageID = _fld__PageID;
			_org__PagApp = _fld__PagApp;
			_org__Ordinal = _fld__Ordinal;
			_org__TagName = _fld__TagName;
		}
		protected override ObKey nn_GetForeignKey(int index)
		{
			switch (index)
			{
				case 0: { // def link to PageBase.Page
					if (_fld__PageID == default(Guid) || _fld__PagApp == null)
						return new FK__Page(((IOdbView)this).Provider, System.DBNull.Value);
					else
						return new FK__Page(((IOdbView)this).Provider, _fld__PageID, _fld__PagApp);
				}
				default:
					// This class's page link takes index 0, so base indices shift by one: index 1
					// here asks the base for its index 0.
					return base.nn_GetForeignKey(index-1);
			}
		}
		protected override ObKey nn_GetForeignKey(Type keyType)
		{
			if (keyType == typeof(FK__Page))
			{
				// Uses the same rule as Page: a missing key part gives the DBNull form of the key.
				if (_fld__PageID == default(Guid) || _fld__PagApp == null)
					return new FK__Page(((IOdbView)this).Provider, System.DBNull.Value);
				else
					return new FK__Page(((IOdbView)this).Provider, _fld__PageID, _fld__PagApp);
			}
			else
				return base.nn_GetForeignKey(keyType);
		}
		#endregion //IOdef method overloads		

		#region nested classes

		/// <summary>
		/// Value key for the page link; Keys returns PageID then PagApp, the same order the
		/// ObKey-based constructor reads.
		/// </summary>
		public class FK__Page : ObKey
		{
			private Guid f__PageID;
			private string f__PagApp;

			public FK__Page(OdbDataProvider _provider, Guid p__PageID, string p__PagApp)
				: base(_provider)
			{
				f__PageID = p__PageID;
				f__PagApp = p__PagApp;
			}

			public FK__Page(ObKey key)
				: base(key)
			{
				object[] keys = key.Keys();
				f__PageID = (Guid)keys[0];
				f__PagApp = (string)keys[1];
			}

			public FK__Page(OdbDataProvider _provider, System.DBNull _null)
				: base(_provider, _null)
			{
			}

			/// <summary>
			/// Two keys match only when both parts are equal; the string part is compared by value.
			/// </summary>
			protected override bool KeysEqual(ObKey key)
			{
				return	f__PageID == ((FK__Page)key).f__PageID &&
								f__PagApp == ((FK__Page)key).f__PagApp;
			}

			protected override int KeysHash()
			{
				return AddHash(f__PageID.GetHashCode(),
											f__PagApp.GetHashCode());
			}

			public override object[] Keys()
			{
				return new object[]{f__PageID,
														f__PagApp};
			}
		}

		#endregion //nested classes

	}
}
