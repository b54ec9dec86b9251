/*
 * Maps a CMS web control to the sf_CmsWebControl table through the ORM, storing a Name column and
 * four child relations (page links, staged links, editor options, content links) that are matched
 * to this control by its primary key. Content links bind a control property name to a CmsContent
 * item. ShareContent and BranchContent add or remove these links inside the object's current
 * transaction. The LoadControl override writes linked content text into the live control, and the
 * SaveControlState override moves edited text back into that content before the base saves the
 * rest. DeleteObject deletes the links of all four relations in the same transaction.
 */
using System;
using System.ComponentModel;

using Norrinex.ORMapper.Base;

namespace Telerik.Cms {

	[NObject(WebBinder=true, 
		TableName="sf_CmsWebControl")]
	public class CmsWebControl : WebControlBase, IOdbEventDelete {
		/// <summary>
		/// One lock object shared by every instance, so calls to the static Copy run one at a time
		/// across threads.
		/// </summary>
		private static object syncRoot = new Object();

		private string _fld__Name;

		/// <summary>
		/// Holds Name as last loaded or committed. nn_undo restores the working field from it,
		/// nn_committed overwrites it, and nn_SaveDSData passes both values to the serializer.
		/// </summary>
		private string _org__Name;
		/// <summary>
		/// Relation objects are created lazily by either accessor, or recreated by nn_LoadDSData.
		/// </summary>
		private Relation__PageLinks _fld__PageLinks;

		private Relation__StagedLinks _fld__StagedLinks;

		private Relation__EditorOptions _fld__EditorOptions;

		private Relation__ContentLinks _fld__ContentLinks;

		public CmsWebControl(Type type) : base(type)
       {
       }

		public CmsWebControl(System.Web.UI.Control control) : base(control)
       {
       }

		public CmsWebControl(string url) : base(url)
       {
       }

		public override void DeleteObject()
		{
			base.DeleteObject();
			Transaction tran = ((IOdbClass)this).CurrentTransaction;
			// Count is read through PageLinks, which refreshes the relation from the key. The
			// array is sized from PageLinks_static, which is the same object without another
			// refresh.
			if (PageLinks.Count > 0)
			{
				// The links are copied into an array first, so the loop walks a fixed snapshot
				// even if deleting a link changes the relation.
				CmsWebControlLink [] arr = new CmsWebControlLink[ PageLinks_static.Count];
				PageLinks_static.CopyTo(arr, 0);
				foreach(CmsWebControlLink lnk in arr)
				{
					// Joining the link to this control's transaction makes its deletion part of
					// the same unit of work.
					tran.Join(lnk);
					lnk.Delete();
				}
			}
			if (StagedLinks.Count > 0)
			{
				StagedControlLink [] arr = new StagedControlLink[ StagedLinks_static.Count];
				StagedLinks_static.CopyTo(arr, 0);
				foreach(StagedControlLink lnk in arr)
				{
					tran.Join(lnk);
					lnk.Delete();
				}
			}
			if (EditorOptions.Count > 0)
			{
				EditorOptionsControl [] arr = new EditorOptionsControl[ EditorOptions_static.Count];
				EditorOptions_static.CopyTo(arr, 0);
				foreach(EditorOptionsControl lnk in arr)
				{
					tran.Join(lnk);
					lnk.Delete();
				}
			}
			if (ContentLinks.Count > 0)
			{
				CmsContentLink [] arr = new CmsContentLink[ ContentLinks_static.Count];
				ContentLinks_static.CopyTo(arr, 0);
				foreach(CmsContentLink lnk in arr)
				{
					tran.Join(lnk);
					lnk.Delete();
				}
			}
		}

		#region Custom Code
		public void ShareContent(string propertyName, CmsContent content)
		{
			if (String.IsNullOrEmpty(propertyName))
				throw new ArgumentNullException("propertyName");
			if (content == null)
				throw new ArgumentNullException("content");
			Transaction tran = ((IOdbClass)this).CurrentTransaction;
			if (tran == null)
				throw new InvalidOperationException(Telerik.Cms.Resources.Messages.E0003);
			bool objectCreated = false;
			// Any link already bound to propertyName is deleted unless it already points to this
			// content, in which case nothing changes. Example: with "Text" linked to content A,
			// sharing A returns at once, while sharing B deletes the A link and then creates a
			// link to B.
			for (int i = 0; i < ContentLinks.Count; i++)
				{
				CmsContentLink link = ContentLinks_static[i];
				if (link.Property == propertyName)
					{
					if (link.ContentID == content.ID)
						return;
					tran.Join(link);
					link.Delete();
					}
				}
			// Content that is still New is created in this transaction. Only then is the control
			// loaded before the new link is added and its state saved afterwards. Content that
			// already exists skips both steps.
			if (((IOdbClass)content).CurrentState == OdbObjectStates.New)
				{
				tran.Create(content);
				objectCreated = true;
				}
			System.Web.UI.Control ctrl = null;
			if (objectCreated)
				ctrl = LoadControl();


			CmsContentLink newLink = new CmsContentLink();
			newLink.Control  = this;
			newLink.Content  = content;
			newLink.Property = propertyName;
			// The new link is in Created state, so the SaveControlState override below skips it.
			tran.Create(newLink);


			if (objectCreated)
				SaveControlState(ctrl);
			
		}

        /// <summary>
        /// Removes the first content link for propertyName. If no link matches, the method returns
        /// without touching the transaction. The control is loaded while the link still exists and
        /// saved after the link is deleted.
        /// </summary>
        public void BranchContent(string propertyName)
		{
			for (int i = 0; i < ContentLinks.Count; i++)
                {
				CmsContentLink link = ContentLinks_static[i];
				if (link.Property == propertyName)
                    {
					Transaction tran = ((IOdbClass)this).CurrentTransaction;
		            if (tran == null)
			            throw new InvalidOperationException(Telerik.Cms.Resources.Messages.E0003);
					System.Web.UI.Control ctrl = LoadControl();

					tran.Join(link);
					link.Delete();
					SaveControlState(ctrl);
					return;
                    }
				}
		}

		/// <summary>
		/// After the base fills the control, each content link whose Property matches a control
		/// property (case-sensitive lookup) sets that property to the linked content's Text. Links
		/// naming a missing property are ignored.
		/// </summary>
		protected override void LoadControl(System.Web.UI.Control control, PropertyDescriptorCollection properties)
		{
			base.LoadControl (control, properties);
			for (int i = 0; i < ContentLinks.Count; i++)
				{
				CmsContentLink link = ContentLinks_static[i];
				PropertyDescriptor pd = properties.Find(link.Property, false);
				if (pd != null)
					pd.SetValue (control, link.Content.Text);
				}
		}

		protected override void SaveControlState(System.Web.UI.Control control, System.Web.UI.Control defCtrl, PropertyDescriptorCollection properties)
		{
			Transaction tran = ((IOdbClass)this).CurrentTransaction;
			for (int i = 0; i < ContentLinks.Count; i++)
				{
				CmsContentLink link = ContentLinks_static[i];
				// Links created in this transaction are skipped. For the others, the control's
				// property value is written into the shared content, which is joined to the
				// transaction first. The property is then cleared, so the base call saves an empty
				// value for it.
				if (((IOdbClass)link).CurrentState != OdbObjectStates.Created)
					{
					PropertyDescriptor pd = properties.Find(link.Property, false);
					if (pd != null)
						{
						tran.Join(link.Content);
						link.Content.Text = (string) pd.GetValue (control);
						pd.SetValue(control, String.Empty);
						}		
					}
				}
			base.SaveControlState(control, defCtrl, properties);
		}

		/// <summary>
		/// The new control is created in tran before copying, so the static Copy reads that
		/// transaction from the target. With a null tran, the copied links are built but never
		/// passed to a transaction.
		/// </summary>
		public CmsWebControl Copy(Transaction tran)
		{
			CmsWebControl ctrl = new CmsWebControl();
			if (tran != null)
				tran.Create(ctrl);
			CmsWebControl.Copy(this, ctrl);
			return ctrl;
		}

		/// <summary>
		/// Target content links are deleted and replaced by new links pointing to the same content
		/// items, so content is shared, not duplicated. Editor options from the source are added as
		/// new records without removing the target's existing ones. Page and staged links are not
		/// copied.
		/// </summary>
		public static void Copy(CmsWebControl source, CmsWebControl target)
		{
			lock(syncRoot)
			{
				WebControlBase.Copy(source, target);
                target.Name = source.Name;
				Transaction tran = ((IOdbClass)target).CurrentTransaction;
				if (target.ContentLinks.Count > 0)
				{
					CmsContentLink[] arr = new CmsContentLink[target.ContentLinks_static.Count];
					target.ContentLinks_static.CopyTo(arr, 0);
					foreach (CmsContentLink l in arr)
					{
						tran.Join(l);
						l.Delete();
					}

				}
                for (int i = 0; i < source.ContentLinks.Count; ++i)
                {
					CmsContentLink lnk = source.ContentLinks_static[ i ];
					CmsContentLink target_lnk = new CmsContentLink();
					target_lnk.Control  = target;
					target_lnk.Content  = lnk.Content;
					target_lnk.Property = lnk.Property;
					if (tran != null)
						tran.Create(target_lnk);
				}

                for (int i = 0; i < source.EditorOptions.Count; ++i)
                {
					EditorOptionsControl pgLnk = source.EditorOptions_static[ i ];
					EditorOptionsControl target_lnk = new EditorOptionsControl();
					if (tran != null)
						tran.Create(target_lnk);
					// The option is created in the transaction before its base fields, property
					// name, data and owner are set.
					WebControlBase.Copy(pgLnk, target_lnk);
					target_lnk.PropertyName  = pgLnk.PropertyName;
					target_lnk.ExtendedData  = pgLnk.ExtendedData;
					target_lnk.Control   = target;
				}

			}
		}
		#endregion

		public CmsWebControl()
		{
			// All ORM-mapped objects built with the parameterless constructor are initialised
			// through this helper.
			OdbClassHelper.ContructClass(this);
		}

		[StringValue(Length=50)]
		public virtual string Name
		{
			get
			{
				return _fld__Name;
			}
			set
			{
				// The assignment is checked against the current value before the field changes.
				// Listeners are notified afterwards.
				OdbClassHelper.CheckAssign(this, "Name", _fld__Name, value);
				_fld__Name = value;
				FirePropertyChanged("Name");
			}
		}

		[RelationTo(Transient=true, ChildLinkProperty="Control")]
		public virtual Relation__PageLinks PageLinks
		{
			// Each read rebuilds the foreign key from the primary key and auto-refreshes the
			// relation. The _static accessor returns the same object without refreshing, which is
			// why loops read Count here and items there.
			get
			{
				if (_fld__PageLinks == null)
					_fld__PageLinks = new Relation__PageLinks(this, "Control", false);
				_fld__PageLinks.DoAutoRefresh(new CmsWebControlLink.FK__Control(((IOdbClass)this).GetPrimaryKey()));
				return _fld__PageLinks;
			}
		}

		public virtual Relation__PageLinks PageLinks_static
		{
			get
			{
				if (_fld__PageLinks == null)
					_fld__PageLinks = new Relation__PageLinks(this, "Control", false);
				return _fld__PageLinks;
			}
		}

		[RelationTo(Transient=true, ChildLinkProperty="Control")]
		public virtual Relation__StagedLinks StagedLinks
		{
			get
			{
				if (_fld__StagedLinks == null)
					_fld__StagedLinks = new Relation__StagedLinks(this, "Control", false);
				_fld__StagedLinks.DoAutoRefresh(new StagedControlLink.FK__Control(((IOdbClass)this).GetPrimaryKey()));
				return _fld__StagedLinks;
			}
		}

		public virtual Relation__StagedLinks StagedLinks_static
		{
			get
			{
				if (_fld__StagedLinks == null)
					_fld__StagedLinks = new Relation__StagedLinks(this, "Control", false);
				return _fld__StagedLinks;
			}
		}

		[RelationTo(Transient=true, ChildLinkProperty="Control")]
		public virtual Relation__EditorOptions EditorOptions
		{
			get
			{
				if (_fld__EditorOptions == null)
					_fld__EditorOptions = new Relation__EditorOptions(this, "Control", false);
				_fld__EditorOptions.DoAutoRefresh(new EditorOptionsControl.FK__Control(((IOdbClass)this).GetPrimaryKey()));
				return _fld__EditorOptions;
			}
		}

		public virtual Relation__EditorOptions EditorOptions_static
		{
			get
			{
				if (_fld__EditorOptions == null)
					_fld__EditorOptions = new Relation__EditorOptions(this, "Control", false);
				return _fld__EditorOptions;
			}
		}

		[RelationTo(Transient=true, ChildLinkProperty="Control")]
		public virtual Relation__ContentLinks ContentLinks
		{
			get
			{
				if (_fld__ContentLinks == null)
					_fld__ContentLinks = new Relation__ContentLinks(this, "Control", false);
				_fld__ContentLinks.DoAutoRefresh(new CmsContentLink.FK__Control(((IOdbClass)this).GetPrimaryKey()));
				return _fld__ContentLinks;
			}
		}

		public virtual Relation__ContentLinks ContentLinks_static
		{
			get
			{
				if (_fld__ContentLinks == null)
					_fld__ContentLinks = new Relation__ContentLinks(this, "Control", false);
				return _fld__ContentLinks;
			}
		}

		/// <summary>
		/// Loads both the working and original Name. All four relations are replaced with fresh,
		/// unloaded instances, which nn_LoadedDSData then fills from the group loader.
		/// </summary>
		protected override void nn_LoadDSData(OdbSerializationLoad serInfo)
		{
			base.nn_LoadDSData(serInfo);
			_fld__Name = (string) serInfo.GetValue("Name", false);
			_org__Name = (string) serInfo.GetValue("Name", true);
			_fld__PageLinks = new Relation__PageLinks(this, "Control", false);
			_fld__StagedLinks = new Relation__StagedLinks(this, "Control", false);
			_fld__EditorOptions = new Relation__EditorOptions(this, "Control", false);
			_fld__ContentLinks = new Relation__ContentLinks(this, "Control", false);
		}

		protected override void nn_LoadedDSData(GroupLoader loader)
		{
			base.nn_LoadedDSData(loader);
			PageLinks_static.LoadRelation2(loader, new CmsWebControlLink.FK__Control(((IOdbClass)this).GetPrimaryKey()), null);
			StagedLinks_static.LoadRelation2(loader, new StagedControlLink.FK__Control(((IOdbClass)this).GetPrimaryKey()), null);
			EditorOptions_static.LoadRelation2(loader, new EditorOptionsControl.FK__Control(((IOdbClass)this).GetPrimaryKey()), null);
			ContentLinks_static.LoadRelation2(loader, new CmsContentLink.FK__Control(((IOdbClass)this).GetPrimaryKey()), null);
		}

		protected override void nn_SaveDSData(OdbSerializationSave serInfo)
		{
			base.nn_SaveDSData(serInfo);
			serInfo.SetValue("Name", this,
				_fld__Name, 
				_org__Name, 
				typeof(string));
		}

		protected override void nn_DeleteObject()
		{
			base.nn_DeleteObject();
			// Each relation checks deletion against this control's key on the "Control" link
			// property.
			PageLinks.CheckDelete(new CmsWebControlLink.FK__Control(((IOdbClass)this).GetPrimaryKey()), "Control");
			StagedLinks.CheckDelete(new StagedControlLink.FK__Control(((IOdbClass)this).GetPrimaryKey()), "Control");
			EditorOptions.CheckDelete(new EditorOptionsControl.FK__Control(((IOdbClass)this).GetPrimaryKey()), "Control");
			ContentLinks.CheckDelete(new CmsContentLink.FK__Control(((IOdbClass)this).GetPrimaryKey()), "Control");
		}

		/// <summary>
		/// Enforces the 50-character limit declared on Name. Null is allowed. Example: a
		/// 51-character name throws LengthException("Name", 50), and exactly 50 characters passes.
		/// </summary>
		protected override void nn_verifyData()
		{
			base.nn_verifyData();
			if (Name != null)
			{
				if (Name.Length > 50)
					throw new LengthException("Name", 50);
			}
		}

		protected override void nn_undo()
		{
			base.nn_undo();
			_fld__Name = _org__Name;
		}

		protected override void nn_committed()
		{
			base.nn_committed();
			_org__Name = _fld__Name;
		}

		/// <summary>
		/// This class adds no foreign keys of its own, so both lookups go straight to the base.
		/// </summary>
		protected override ObKey nn_GetForeignKey(int index)
		{
			return base.nn_GetForeignKey(index);
		}

		protected override ObKey nn_GetForeignKey(Type keyType)
		{
			return base.nn_GetForeignKey(keyType);
		}

		/// <summary>
		/// Typed relation wrappers that only forward to Relation&lt;T&gt; and add no members.
		/// </summary>
		public class Relation__PageLinks : Relation<CmsWebControlLink>
		{
			public Relation__PageLinks(IOdbClass parent, string linkProperty, bool fLoaded) : base(parent, linkProperty, fLoaded)
			{
			}
		}

		public class Relation__StagedLinks : Relation<StagedControlLink>
		{
			public Relation__StagedLinks(IOdbClass parent, string linkProperty, bool fLoaded) : base(parent, linkProperty, fLoaded)
			{
			}
		}

		public class Relation__EditorOptions : Relation<EditorOptionsControl>
		{
			public Relation__EditorOptions(IOdbClass parent, string linkProperty, bool fLoaded) : base(parent, linkProperty, fLoaded)
			{
			}
		}

		public class Relation__ContentLinks : Relation<CmsContentLink>
		{
			public Relation__ContentLinks(IOdbClass parent, string linkProperty, bool fLoaded) : base(parent, linkProperty, fLoaded)
			{
			}
		}
	}
}
