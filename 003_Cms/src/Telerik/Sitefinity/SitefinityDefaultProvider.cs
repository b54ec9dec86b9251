/*
 * Stores CMS pages and named variables for one application through the ORM data provider that
 * Initialize selects. Initialize must run first, because it sets app and odbProvider, and every
 * query and load filters on both. Page reads go through the current data cache. Writes lock the
 * provider instance, reuse a page's existing transaction or start a new one, and refuse pages
 * loaded by another provider. Ordinals of sibling pages are kept as 0..n-1 with no gaps; moves,
 * reparenting and deletes renumber the affected siblings. Each CmsPage change notifies the cache
 * dependency handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration.Provider;
using Telerik.Cms;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.DataProviders;
using System.Collections;
using System.Reflection;
using Telerik.DataAccess;

namespace Telerik.Sitefinity
{
	/// <summary>
	/// This is a default implementation of the coontent management system provider
	/// </summary>
	public class DefaultProvider:SitefinityProvider
	{
		private string app;
		#region "Provider initialization"
		/// <summary>
		/// Gets the application
		/// </summary>
		public override string Application
		{
			get { return app; }
		}
		private OdbDataProvider odbProvider;
		#endregion
		#region "Variables"
		/// <summary>
		/// Sets the value of the variable
		/// </summary>
		public override void SetVariable(string name,string value)
		{
			Transaction tran=new Transaction();
			Variable key=new Variable();
			key.Application=app;
			key.Name=name;
			// Variables are keyed by application and name; a missing key is created and an
			// existing one joined, so SetVariable works as an upsert.
			Variable var=(Variable)OdbClass.LoadByPrimaryKey(key,odbProvider,ObDataCache.Current);
			if (var==null)
				tran.Create(var=key);
			else 
				tran.Join(var);
			var.Value=value;
			tran.Commit();
		}
		/// <summary>
		/// Gets the value of the variable
		/// </summary>
		public override string GetVariable(string name)
		{
			Variable var=(Variable)OdbClass.LoadByPrimaryKey(new Variable(){Application=app,Name=name},odbProvider,ObDataCache.Current);
			if (var!=null)
				return var.Value;
			return string.Empty;
		}
		#endregion
		#region "Page operations"
		/// <summary>
		/// Gets the specified page
		/// </summary>
		public override PageBase GetPage(Guid id)
		{
			return GetPage(id,false);
		}
		/// <summary>
		/// Gets the specified page
		/// </summary>
		public override Telerik.Cms.PageBase GetPage(Guid id, bool forEdit)
		{
			// Guid.Empty never names a page, so it returns null without a query.
			if (id==Guid.Empty)
				return null;
			PageBase page=new PageBase();
			page.Application=app;
			page.ID=id;
			page=(PageBase)OdbClass.LoadByPrimaryKey(page,odbProvider,ObDataCache.Current);
			// When forEdit is set, a page with no transaction is joined to a new one, so later
			// saves, deletes and ordinal changes commit it.
			if (forEdit && page!=null)
			{
				IOdbClass odb=page;
				if (odb.CurrentTransaction==null)
					new Transaction().Join(odb);
			}
			return page;
		}
		/// <summary>
		/// Gets all the pages by default provider
		/// </summary>
		public override IList GetPages()
		{
			CmsPages result=new CmsPages();
			result.Provider=odbProvider;
			result.Application=app;
			result.LoadAll();
			return result;
		}
		
		/// <summary>
		/// Gets the children of the page
		/// </summary>
		public override IList GetPages(System.Guid parentID)
		{
			// Guid.Empty as the parent means top-level pages.
			if (parentID==Guid.Empty)
				return GetRootPages();
			GetPages result=new GetPages();
			result.Provider=odbProvider;
			result.Application=app;
			result.ParentID=parentID;
			result.LoadAll();
			return result;
		}
		/// <summary>
		/// Gets the root pages
		/// </summary>
		private IList GetRootPages()
		{
			GetRootPages result=new GetRootPages();
			result.Provider=odbProvider;
			result.Application=app;
			result.LoadAll();
			return result;
		}
		/// <summary>
		/// Saves page by the default provider
		/// </summary>
		public override void SavePage(Telerik.Cms.PageBase page)
		{
			if (page==null)
				throw new ArgumentNullException("page");
			lock(this)
			{
				IOdbClass odb=page;
				// A page loaded by another provider instance cannot be committed here.
				if (odb.Provider!=odbProvider)
					throw new InvalidOperationException(Telerik.Cms.Resources.Messages.LoadedFromDifferentProvider);
				Transaction tran=odb.CurrentTransaction;
				if (tran==null)
				{
					tran=new Transaction();
					// An object in the Data state is created in this provider; any other state is
					// joined as an existing record.
					if (odb.CurrentState==OdbObjectStates.Data)
						tran.Create(odb,odbProvider);
					else
						tran.Join(odb);
				}
				tran.Commit();
				if (page is Telerik.Cms.CmsPage)
					CacheDependencyHandler.Notify(typeof(Telerik.Cms.CmsPage));
			}
		}
		/// <summary>
		/// Deletes page
		/// </summary>
		public override void DeletePage(Guid id)
		{
			DeletePage(GetPage(id,true));
		}
		
		/// <summary>
		/// Deletes the page from db using default provider
		/// </summary>
		public override void DeletePage(Telerik.Cms.PageBase page)
		{
			if (page==null)
				throw new ArgumentNullException("page");
			lock(this)
			{
				IOdbClass odb=page;
				if (odb.Provider!=odbProvider)
					throw new InvalidOperationException(Telerik.Cms.Resources.Messages.LoadedFromDifferentProvider);
				Transaction tran=odb.CurrentTransaction;
				if (tran==null)
				{
					tran=new Transaction();
					tran.Join(odb);
				}
				// After the page is removed, its former siblings are renumbered to close the gap,
				// and then committed in a second step.
				if (page is Telerik.Cms.CmsPage)
				{
					Guid parentId=((CmsPage)page).ParentID;
					page.Delete();
					tran.Commit();
					ArrangeChildPages(parentId,tran);
					tran.Commit();
					CacheDependencyHandler.Notify(typeof(Telerik.Cms.CmsPage));
				}
				else
				{
					odb.Delete();
					tran.Commit();
				}
			}
		}
		/// <summary>
		/// Sets page ordinal in the parent collection
		/// </summary>
		public override void SetPageOrdinal(Guid pageId, int ordinal)
		{
			SetPageOrdinal((CmsPage)GetPage(pageId,true),ordinal);
		}
		
		/// <summary>
		/// Sets page ordinal in the parent collection
		/// </summary>
		public override void SetPageOrdinal(CmsPage page, int ordinal)
		{
			SetPageOrdinal(page,ordinal,true);
		}
		/// <summary>
		/// When check is true, the page must already be among its parent's children. SetParent
		/// passes false because the child has just moved.
		/// </summary>
		private void SetPageOrdinal(CmsPage page, int ordinal,bool check)
		{
			if (page==null)
				throw new ArgumentNullException("page");
			lock(this)
			{
			int oldOrdinal=page.Ordinal;
			if (oldOrdinal!=ordinal)
			{
				QueryProcedure<CmsPage> query=(QueryProcedure<CmsPage>)GetPages(page.ParentID);
				bool exists=query.Contains(page);
				if (check && !exists)
					throw new InvalidOperationException();
				// Out-of-range targets go to the end: with 5 siblings that include the page,
				// ordinal 9 or -1 becomes 4; if the page is not in the list, it becomes 5.
				if (ordinal<0 || ordinal>query.Count-1)
					ordinal=exists?query.Count-1:query.Count;
				if (oldOrdinal!=ordinal)
				{
					IOdbClass odb=page;
					if (odb.Provider!=odbProvider)
						throw new InvalidOperationException(Telerik.Cms.Resources.Messages.LoadedFromDifferentProvider);
					Transaction tran=odb.CurrentTransaction;
					if (tran==null)
					{
						tran=new Transaction();
						tran.Join(odb);
					}
					// Renumbering first makes each sibling's ordinal equal its index, and the
					// re-sort keeps the list in that order, so query[i] below is the page with
					// ordinal i.
					if (ArrangePages(query,tran))
						query.Sort("Ordinal",System.ComponentModel.ListSortDirection.Ascending);
					// Moving a page from 1 to 3 shifts indexes 2..3 down to 1..2. Moving it from 3
					// to 1 shifts indexes 1..2 up to 2..3. The page then takes the target ordinal.
					int delta,start,end;
					if (page.Ordinal<ordinal)
					{
						delta=-1;
						start=page.Ordinal+1;
						end=ordinal;
					}
					else
					{
						delta=1;
						start=ordinal;
						end=page.Ordinal-1;
					}
					for (int i=start;i<=end;i++)
					{
						CmsPage child=query[i];
						tran.Join(child);
						child.Ordinal=i+delta;
					}
					page.Ordinal=ordinal;
					tran.Commit();
					CacheDependencyHandler.Notify(typeof(Telerik.Cms.CmsPage));
				}
			}
			}
		}
		
		/// <summary>
		/// Sets the page parent
		/// </summary>
		public override void SetParent(Guid childId,Guid parentId,int ordinal)
		{
			CmsPage child=(CmsPage)GetPage(childId,true);
			CmsPage parent=(CmsPage)GetPage(parentId,false);
			SetParent(child,parent,ordinal);
		}
		
		/// <summary>
		/// Sets the page parent
		/// </summary>
		public override void SetParent(CmsPage child,CmsPage parent,int ordinal)
		{
			if (child==null)
				throw new ArgumentNullException("child");
			lock(this)
			{
				// Nothing changes when the parent is the same object. Otherwise the parent is
				// committed first, the old siblings are closed up, and the child is placed at the
				// ordinal under its new parent.
				CmsPage oldParent=child.Parent;
				if (oldParent!=parent)
				{
					IOdbClass odb=child;
					if (odb.Provider!=odbProvider)
						throw new InvalidOperationException(Telerik.Cms.Resources.Messages.LoadedFromDifferentProvider);
					Transaction tran=odb.CurrentTransaction;
					if (tran==null)
					{
						tran=new Transaction();
						tran.Join(child);
					}
					child.Parent=parent;
					tran.Commit();
					ArrangeChildPages(oldParent==null?Guid.Empty:oldParent.ID,tran);
					SetPageOrdinal(child,ordinal,false);
					// The transaction is committed again only if it is still active after
					// SetPageOrdinal, which may have committed it already.
					if (tran.IsActive)
						tran.Commit();
					CacheDependencyHandler.Notify(typeof(Telerik.Cms.CmsPage));
				}
			}
		}
		/// <summary>
		/// Creates a root page
		/// </summary>
		public override RootPage CreateRootPage()
		{
			Transaction tran=new Transaction();
			RootPage page=new RootPage();
			page.Application=app;
			page.Name="root";
			tran.Create(page,odbProvider);
			tran.Commit();
			return page;
		}
		/// <summary>
		/// Gets the root page
		/// </summary>
		public override RootPage GetRootPage()
		{
			RootPageQuery query=new RootPageQuery();
			query.Provider=odbProvider;
			query.Application=app;
			query.LoadAll();
			if (query.Count>0)
				return query[0];
			return null;
		}
		private void ArrangeChildPages(Guid id,Transaction tran)
		{
			ArrangePages((QueryProcedure<CmsPage>)GetPages(id),tran);
		}
		/// <summary>
		/// Gives each page in list order the ordinal equal to its index, joining only pages that
		/// change, and returns whether any changed. For example, ordinals 0,2,5 become 0,1,2.
		/// </summary>
		private bool ArrangePages(QueryProcedure<CmsPage> query,Transaction tran)
		{
			bool arranged=false;
			for (int i=0;i<query.Count;i++)
			{
				if (query[i].Ordinal!=i)
				{
					CmsPage page=query[i];
					tran.Join(page);
					page.Ordinal=i;
					arranged=true;
				}
			}
			return arranged;
		}
		/// <summary>
		/// Defaults the name and description, connects the ORM to the named connection string under
		/// this provider's name, then reads the application before base initialization. The name
		/// and connectionStringName entries are removed from config afterwards.
		/// </summary>
		public override void Initialize(string name, NameValueCollection config)
		{
			if (string.IsNullOrEmpty(name))
				name="DefaultSitefinityProvider";
			if (string.IsNullOrEmpty(config["description"]))
			{
				config.Remove("description");
				config.Add("description",Telerik.Cms.Resources.Messages.M0000);
			}
			Assembly assembly=Assembly.GetExecutingAssembly();
			DataConnection.Initialize(false,assembly);
			this.odbProvider=NorrinexHelper.SetConnection(config["connectionStringName"],name);
			app=Telerik.ApplicationHelper.GetApplication(config);
			base.Initialize (name, config);
			config.Remove("name");
			config.Remove("connectionStringName");
		}
		#endregion
	}
}
