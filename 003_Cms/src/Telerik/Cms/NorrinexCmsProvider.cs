using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using Telerik.Cms;
using System.Reflection;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.DataProviders;
using Telerik.DataAccess;

namespace Telerik.Cms
{
	public class NorrinexCmsProvider:CmsProvider
	{
		private string app;
		public override string Application
		{
			get { return app; }
		}
		/// <summary>
		/// Create a page
		/// </summary>
		public override CmsPage CreatePage(Transaction tran)
		{
			CmsPage page=new CmsPage(app);
			OdbClass.Create(page,tran);
			CmsUrl url=new CmsUrl(app);
			OdbClass.Create(url,tran);
			url.Page=page;
			url.Active=true;
			return page;
		}
		/// <summary>
		/// Creates a root page
		/// </summary>
		public override RootPage CreateRootPage(Transaction tran)
		{
			RootPage page=new RootPage();
			page.Application=app;
			page.Name="root";
			tran.Create(page);
			return page;
		}
		/// <summary>
		/// Gets the root page
		/// </summary>
		public override RootPage GetRootPage()
		{
			RootPageQuery query=new RootPageQuery();
			query.Application=app;
			query.LoadAll();
			if (query.Count>0)
				return query[0];
			return null;
		}
		/// <summary>
		/// Gets page based on id
		/// </summary>
		public override CmsPage GetPage(Guid id)
		{
			return (CmsPage)OdbClass.LoadByPrimaryKey(new CmsPage(app){ID=id});
		}
		/// <summary>
		/// Gets urls used to redirect
		/// </summary>
		public override IList<CmsUrl> GetUrls()
		{
			CmsUrls urls=new CmsUrls();
			urls.Application=app;
			urls.Active=1;
			urls.LoadAll();
			return urls;
		}
		/// <summary>
		/// Gets pages based on application
		/// </summary>
		public override CmsPages GetPages()
		{
			CmsPages pages=new CmsPages();
			pages.Application=app;
			pages.LoadAll();
			return pages;
		}
		/// <summary>
		/// Gets pages based on parent
		/// </summary>
		public override IList<CmsPage> GetPages(System.Guid parentID)
		{
			if (parentID==Guid.Empty)
				return GetRootPages();
			GetPages pages=new GetPages();
			pages.Application=app;
			pages.ParentID=parentID;
			pages.LoadAll();
			return pages;
		}
		private IList<CmsPage> GetRootPages()
		{
			GetRootPages pages=new GetRootPages();
			pages.Application=app;
			pages.LoadAll();
			return pages;
		}
		/// <summary>
		/// Creates a page template
		/// </summary>
		public override PageTemplate CreateTemplate(Transaction tran)
		{
			PageTemplate template=new PageTemplate();
			template.Application=Application;
			OdbClass.Create(template,tran);
			return template;
		}
		/// <summary>
		/// Gets page template based on id
		/// </summary>
		public override PageTemplate GetTemplate(Guid id)
		{
			return (PageTemplate)OdbClass.LoadByPrimaryKey(new PageTemplate(){ID=id,Application=app});
		}
		/// <summary>
		/// Gets page template based on name
		/// </summary>
		public override PageTemplate GetTemplate(string name)
		{
			PageTemplates templates=new PageTemplates();
			templates.Application=app;
			templates.Name=name;
			templates.LoadAll();
			if (templates.Count>0)
				return templates[0];
			return null;
		}
		/// <summary>
		/// Returns all page templates 
		/// </summary>
		public override IList<PageTemplate> GetTemplates()
		{
			PageTemplates templates=new PageTemplates();
			templates.Application=app;
			templates.Load();
			return templates;
		}
		/// <summary>
		/// Return all page templates which are active or not depending on incoming parameter
		/// </summary>
		public override IList<PageTemplate> GetTemplates(bool active)
		{
			ActiveTemplates templates=new ActiveTemplates();
			templates.Application=app;
			templates.Broken=active?0:1;
			templates.LoadAll();
			return templates;
		}
		
		/// <summary>
		/// Gets a web control based on id
		/// </summary>
		public override CmsWebControl GetControl(Guid id)
		{
			return (CmsWebControl)OdbClass.LoadByPrimaryKey(new CmsWebControl(){ID=id});
		}
		
		/// <summary>
		/// Sets a variable
		/// </summary>
		public override void SetVariable(string name,string value)
		{
			Transaction tran=new Transaction();
			Variable key=new Variable();
			key.Application=app;
			key.Name=name;
			Variable var=(Variable)OdbClass.LoadByPrimaryKey(key);
			if (var==null)
				tran.Create(var=key);
			else 
				tran.Join(var);
			var.Value=value;
			tran.Commit();
		}
		/// <summary>
		/// Gets a variable
		/// </summary>
		public override string GetVariable(string name)
		{
			Variable var=(Variable)OdbClass.LoadByPrimaryKey(new Variable(){Application=app,Name=name});
			if (var!=null)
				return var.Value;
			return string.Empty;
		}
		/// <summary>
		/// Gets a control based on component type
		/// </summary>
		public override IList<CmsWebControl> GetControls(Type type)
		{
			ControlsByType controls=new ControlsByType();
			controls.TypeName=type.FullName+", "+type.Assembly.FullName;
			controls.LoadAll();
			return controls;
		}
		/// <summary>
		/// Gets editor options for designer
		/// </summary>
		public override EditorOptionsControl GetEditorOptions(Guid id,string propName)
		{
			EditorOprionsById options=new EditorOprionsById();
			options.ControlID=id;
			options.PropertyName=propName;
			options.LoadAll();
			if (options.Count>0)
				return options[0];
			return null;
		}
		/// <summary>
		/// Creates content
		/// </summary>
		public override CmsContent CrateContent()
		{
			CmsContent content=new CmsContent();
			content.Application=app;
			return content;
		}

		/// <summary>
		/// Gets all content
		/// </summary>
		public override IList<CmsContent> GetAllContent()
		{
			CmsContentQuery query=new CmsContentQuery();
			query.Application=app;
			query.LoadAll();
			return query;
		}
		public override CmsContent GetContentById(Guid id)
		{
			return (CmsContent)OdbClass.LoadByPrimaryKey(new CmsContent(){ID=id,Application=app});
		}
		/// <summary>
		/// Initialize the provider
		/// </summary>
		public override void Initialize(string name, NameValueCollection config)
		{
			if (string.IsNullOrEmpty(name))
				name="NorrinexCmsProvider";
			if (string.IsNullOrEmpty(config["description"]))
			{
				config.Remove("description");
				config.Add("description",Telerik.Cms.Resources.Messages.M0000);
			}
			DataConnection.Initialize(false,typeof(CmsPage).Assembly);
			OdbDataProvider provider=NorrinexHelper.SetConnection(config["connectionStringName"]);
			provider.Upgrade();
			if (provider is SqlServer2000Provider || provider is SqlServer2005Provider)
			{
				//cleanup old data
				SQLDataProvider odb=provider as SQLDataProvider;
				Connection conn=odb.GetConnection();
				IDbCommand cmd=conn.CreateCommand();
				cmd.CommandText="select count(*) from sf_CmsPage where ParentId = '00000000-0000-0000-0000-000000000000'";
				int count=(int)cmd.ExecuteScalar();
				if (count>0)
				{
					conn.BeginTransaction();
					try
					{
						cmd=conn.CreateCommand();
						cmd.CommandText="update sf_CmsPage SET ParentId = NULL where ParentId = '00000000-0000-0000-0000-000000000000'";
						cmd.ExecuteNonQuery();
						cmd.CommandText="update sf_CmsPage SET TemplateId = NULL where TemplateId = '00000000-0000-0000-0000-000000000000'";
						cmd.ExecuteNonQuery();
						cmd.CommandText="update sf_CmsControlProperty SET ParentId = NULL where ParentId = '00000000-0000-0000-0000-000000000000'";
						cmd.ExecuteNonQuery();
						conn.Commit();
					}
					finally
					{
						conn.EndTransaction();
					}
				}
			}
			this.app=Telerik.ApplicationHelper.GetApplication(config);
			base.Initialize(name,config);
			config.Remove("name");
			config.Remove("connectionStringName");
		}
	}
}
