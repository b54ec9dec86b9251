using System;
using System.ComponentModel;
using System.Web.UI;
using Norrinex.ORMapper.Base;
using System.Collections.Generic;
using Telerik.Cms.Resources;

namespace Telerik.Cms
{
	/// <summary>
	///		Defines data and behaviour for objets of type PageTemplate.
	///		Note that we use indirection via a "non-multi" language, C#.
	///	</summary>
	[NObject( TableName = "sf_CmsPageTemplate", WebBinder = true )]
	public class PageTemplate: PageBase, IOdbEventVerify
	{

		// declare instance fields

		/// <summary>
		///		Original value of Broken.
		///		Current value of Broken.
		/// </summary>
		private bool _org__Broken, _fld__Broken;

		/// <summary>
		///		- Owned by -- <see cref="Telerik.Cms.CmsPage"/>
		/// </summary>
		private Relation__Pages _fld__Pages;

		/// <summary>
		///		Gets the number of published pages that use this template.
		/// </summary>
		public int PagesCount
		{
			get
			{
				int result = 0;
				foreach (CmsPage page in this.Pages)
				{
					if (page.Status == PageStatus.Published)
						result++;
				}

				return result;
			}
		}

		/// <summary>
		///		Gets all published pages that are using this Template.
		/// </summary>
		public IList<CmsPage> AllPages
		{
			get
			{
				IList<CmsPage> result = new List<CmsPage>();
				foreach (CmsPage page in this.Pages)
				{
					if (page.Status == PageStatus.Published)
						result.Add(page);
				}

				return result;
			}
		}

		#region Validation methods

		private void CheckNames()
		{
			PageTemplates templats = new PageTemplates();
			templats.LoadAll();
			foreach (PageTemplate temp in templats)
			{
				if (!string.IsNullOrEmpty(this.Name) && this.Name == temp.Name && temp != this)
					throw new ArgumentException(string.Format(Messages.TemplateWithSameName, this.Name));

				if (string.IsNullOrEmpty(this.Name))
					throw new ArgumentException(Messages.EmptyTemplateName);
			}
		}

		#endregion

		#region IOdbEventVerify Members

		public void VerifyObject()
		{
			this.CheckNames();
		}
		#endregion


		/// <summary>
		///		Constructor for class PageTemplate.
		/// </summary>
		public PageTemplate()
		{
			OdbClassHelper.ContructClass(this);
		}


		/// <summary>
		///		Accessor (get/set) for property Broken.
		/// </summary>
		[Norrinex.ORMapper.Base.BooleanValue(AsInteger = true)]
		public virtual bool Broken
		{
			get
			{
				return this._fld__Broken;
			}
			set
			{
				OdbClassHelper.CheckAssign(this, "Broken", this._fld__Broken, value);
				this._fld__Broken = value;

				// Additional update after assignment.
				this.FirePropertyChanged("Broken");
			}
		}

		/// <summary>
		///		Accessor (get) for property Pages.
		/// </summary>
		[RelationTo(Transient=true, ChildLinkProperty="Template")]
		public virtual Relation__Pages Pages
		{
			get
			{
				if ( this._fld__Pages == null )
				{
					this._fld__Pages = new Relation__Pages(this, "Template", false);
				}

				this._fld__Pages.DoAutoRefresh(new CmsPage.FK__Template(((IOdbClass)this).GetPrimaryKey()));
				return this._fld__Pages;
			}
		}

		/// <summary>
		///		Accessor (get) for property Pages without triggering refresh.
		/// </summary>
		public virtual Relation__Pages Pages_static
		{
			get
			{
				if ( this._fld__Pages == null )
				{
					this._fld__Pages = new Relation__Pages(this, "Template", false);
				}

				return this._fld__Pages;
			}
		}

		/// <summary>
		///		Virtually load data from dataset.
		/// </summary>
		protected override void nn_LoadDSData(Norrinex.ORMapper.Base.OdbSerializationLoad serInfo)
		{
			base.nn_LoadDSData(serInfo);
			this._fld__Broken = Norrinex.ORMapper.Base.BooleanValueAttribute.ValueFromDS(serInfo.GetValue("Broken", false));
			this._org__Broken = Norrinex.ORMapper.Base.BooleanValueAttribute.ValueFromDS(serInfo.GetValue("Broken", true));

			// Instantiate links.
			this._fld__Pages = new Relation__Pages(this, "Template", false);
		}

		/// <summary>
		///		Virtually called when all references to foreign objects are up to date.
		/// </summary>
		protected override void nn_LoadedDSData(GroupLoader loader)
		{
			base.nn_LoadedDSData(loader);

			// Preload Pages relation if whole group is being loaded.
			this.Pages_static.LoadRelation2(loader, new CmsPage.FK__Template(((IOdbClass)this).GetPrimaryKey()), null);
		}

		/// <summary>
		///		Virtually save data to dataset.
		/// </summary>
		protected override void nn_SaveDSData(Norrinex.ORMapper.Base.OdbSerializationSave serInfo)
		{
			base.nn_SaveDSData(serInfo);
			serInfo.SetValue("Broken", this, Norrinex.ORMapper.Base.BooleanValueAttribute.SaveAsInt32(this._fld__Broken), Norrinex.ORMapper.Base.BooleanValueAttribute.SaveAsInt32(this._org__Broken), typeof(System.Int32));
		}

		/// <summary>
		///		Virtual hook for delete handling.
		///		Successors are expected to override this as needed.
		/// </summary>
		protected override void nn_DeleteObject()
		{
			base.nn_DeleteObject();
			this.Pages.CheckDelete(new CmsPage.FK__Template(((IOdbClass)this).GetPrimaryKey()), "Template");
		}

		/// <summary>
		///		Virtually verify data.
		/// </summary>
		protected override void nn_verifyData()
		{
			base.nn_verifyData();
		}

		/// <summary>
		///		Virtually recover last committed state.
		///		Also discard table lookup results.
		/// </summary>
		protected override void nn_undo()
		{
			base.nn_undo();
			// Undo modifications for each member.
			this._fld__Broken = this._org__Broken;
		}

		/// <summary>
		///		Virtually commit all data.
		/// </summary>
		protected override void nn_committed()
		{
			base.nn_committed();
			// Commit modifications for each member.
			this._org__Broken = this._fld__Broken;
		}

		/// <summary>
		///		Virtually retrieve foreign keys of links declared in this class.
		/// </summary>
		protected override ObKey nn_GetForeignKey(int index)
		{
			return base.nn_GetForeignKey(index);
		}

		/// <summary>
		///		Virtually retrieve foreign keys of links declared in this class.
		/// </summary>
		protected override ObKey nn_GetForeignKey(System.Type keyType)
		{
			return base.nn_GetForeignKey(keyType);
		}


		/// <summary>
		///		Relation Pages.
		///	</summary>
		public class Relation__Pages: Relation<CmsPage>
		{
			public Relation__Pages(Norrinex.ORMapper.Base.IOdbClass parent, System.String linkProperty, bool fLoaded) : base(parent, linkProperty, fLoaded)
			{
			}
		}
	}

	/// <summary>
	///		The database binding for objects of type PageTemplate.
	///	</summary>
	[ToolboxData("<{0}:PageTemplate_WB runat=server></{0}:PageTemplate_WB>")]
	[Designer(typeof(Norrinex.ORMapper.WebBinding.Design.WebRootDesigner), typeof(System.ComponentModel.Design.IDesigner))]
	public class PageTemplate_WB: Norrinex.ORMapper.WebBinding.WebRoot
	{
		/// <summary>
		///		The PageTemplate object I'm bound to.
		///	</summary>
		[Browsable( false )]
		public new PageTemplate Root
		{
			get
			{
				return (PageTemplate)base.BaseItem;
			}
			set
			{
				base.BaseItem = (IOdbView)value;
			}
		}

		/// <summary>
		///		Create a new instance of this type of object.
		/// </summary>
		protected override IOdbView CreateInstance()
		{
			return new PageTemplate();
		}
	}



	/// <summary>
	///		Defines data and behaviour for collections of objets of type PageTemplate.
	///		Note that we use indirection via a "non-multi" language, C#.
	///	</summary>
	[QueryProcedure("PageTemplates", ProcedureName = "sf_PageTemplates", WebBinder = true)]
	[ToolboxItem(false)]
	public class PageTemplates: QueryProcedure<PageTemplate>
	{
		private String _fld__Application;
		private String _fld__Name;

		/// <summary>
		///		Constructor for class PageTemplates.
		/// </summary>
		public PageTemplates()
		{
		}


		/// <summary>
		///		Accessor (get/set) for property Application.
		/// </summary>
		[QueryCondition(QueryCondition.Equal, ConditionField = "Application", Optional = true)]
		[Norrinex.ORMapper.Base.StringValue(Length=50)]
		public virtual String Application
		{
			get
			{
				return this._fld__Application;
			}
			set
			{
				this._fld__Application = value;
			}
		}

		/// <summary>
		///		Accessor (get/set) for property Name.
		/// </summary>
		[QueryCondition(QueryCondition.Equal, ConditionField = "Name", Optional = true)]
		[Norrinex.ORMapper.Base.StringValue(Length=50)]
		public virtual String Name
		{
			get
			{
				return this._fld__Name;
			}
			set
			{
				this._fld__Name = value;
			}
		}

		/// <summary>
		///		Virtual helper to save condition and result data.
		/// </summary>
		protected override void nn_SaveQueryData(Norrinex.ORMapper.Base.OdbQuerySerialization serInfo)
		{
			base.nn_SaveQueryData(serInfo);
			serInfo.SetValue("Application", this, this._fld__Application, this._fld__Application, typeof(System.String));
			serInfo.SetValue("Name", this, this._fld__Name, this._fld__Name, typeof(System.String));
		}

		/// <summary>
		///		Get results of PageTemplates.
		/// </summary>
		public static PageTemplates GetResults(System.String p__Application, System.String p__Name)
		{
			PageTemplates query = new PageTemplates();
			query.Application = p__Application;
			query.Name = p__Name;
			query.LoadAll();		// Execute query.
			return query;
		}
	}

	/// <summary>
	///		Toolbox item for class PageTemplates.
	/// </summary>
	[ToolboxItem(typeof(Norrinex.ORMapper.Base.Designer.QueryToolBoxItem))]
	public class PageTemplates_TB: Norrinex.ORMapper.Base.Designer.Query
	{
		/// <summary>
		///		Return query class.
		/// </summary>
		public override Type ActualType()
		{
			return typeof(PageTemplates);
		}
	}

	/// <summary>
	///		The database binding for collections of objets of type PageTemplate.
	///	</summary>
	[ToolboxData("<{0}:PageTemplates_WB runat=server></{0}:PageTemplates_WB>")]
	[Designer(typeof(Norrinex.ORMapper.WebBinding.Design.WebQueryDesigner), typeof(System.ComponentModel.Design.IDesigner))]
	public class PageTemplates_WB: Norrinex.ORMapper.WebBinding.WebQuery
	{
		/// <summary>
		///		The PageTemplates object I'm bound to.
		///	</summary>
		[Browsable( false )]
		public new PageTemplates Query
		{
			get
			{
				return (PageTemplates)base.BaseQuery;
			}
			set
			{
				base.BaseQuery = value;
			}
		}

		/// <summary>
		///		Create a new instance of this type of object.
		/// </summary>
		protected override IOdbView CreateInstance()
		{
			return new PageTemplate();
		}
	}
}
