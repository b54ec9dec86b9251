/*
 * Provides the editing header for a staged CMS page or page template: it builds a transaction
 * control, a binder over the staged page, a title, template and theme selectors, Done and Cancel
 * commands, a preview link, a toolbox and two modal windows. DataMode decides which parts
 * CreateChildControls builds, so it must be set before child controls are created. Setting
 * StagedPage joins the page to the Manager's transaction and fills the selectors. AddContol,
 * MoveControl and DeleteControl edit the page, commit that transaction and raise
 * ControlsCollectionChanged. OnPreRender aims the preview link at the page, and Button_Command
 * checks the page in or undoes the checkout, then redirects to an admin list.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telerik.Cms;
using Norrinex.ORMapper.WebBinding;
using System.ComponentModel;
using Telerik.Workflow;
using Telerik.WebControls;

namespace Telerik.Cms.Web.UI
{
      [ToolboxData("<{0}:ToolBar runat=server></{0}:ToolBar>")]
    public class ToolBar :CompositeControl
    {

          #region Data Members

          /// <summary>
          /// Backing delegate for the ControlsCollectionChanged event; it stays null until a
          /// handler subscribes.
          /// </summary>
          EventHandler<EventArgs> ControlsCollectionChangedDelegate;
          /// <summary>
          /// Round-tripped through control state as the only element of a one-item array.
          /// </summary>
          bool isCallBack = false;
          /// <summary>
          /// Created lazily by the Manager getter over the transaction of webTran, never directly.
          /// </summary>
          CmsManager manager = null;
          /// <summary>
          /// Holds the staged page as its Root and is bound to webTran by ID in
          /// CreateChildControls.
          /// </summary>
          StagedPage_WB webBinder;
          WebTransaction webTran;
          PageTitle title;
          RadWindow ctrlProps;
          RadWindow uplCtrls;
          RadWindowManager winManager;
          HyperLink preview;
          DropDownList templates;
          DropDownList themes;
          Toolbox toolbox;
          HtmlGenericControl desProp;
          /// <summary>
          /// Defaults to CmsPage; CreateChildControls, the StagedPage setter, OnPreRender and
          /// Button_Command all branch on it.
          /// </summary>
          PageMode pMode = PageMode.CmsPage;
          HtmlGenericControl templateTitle;
          Guid returnTemplate = Guid.Empty;

        #endregion

        #region Public Members

        [Browsable(false)]
        public CmsManager Manager
        {
              get
              {
                  // EnsureChildControls must run first because webTran only exists after
                  // CreateChildControls, and the manager must share its transaction so commits
                  // cover the binder's page.
                  if (manager == null)
                  {
                      EnsureChildControls();
                      manager = new CmsManager(webTran.Transaction);
                  }
                  return manager; 
              }
        }

        [Browsable(false)]
        public StagedPage StagedPage
        {
              get
              {
                  EnsureChildControls();
                  StagedPage page = this.webBinder.Root;
                  // A root loaded without a transaction is joined to the manager's transaction, so
                  // later Commit or Rollback calls include it.
                  if (page != null && ((Norrinex.ORMapper.Base.IOdbClass)page).CurrentTransaction == null)
                      this.Manager.Transaction.Join(this.webBinder.Root);
                  return page;
              }
              set
              {
                  EnsureChildControls();
                  webBinder.Root = value;
                  // The same join as in the getter; a null value only clears the binder's root and
                  // skips all list binding below.
                  if (value != null && ((Norrinex.ORMapper.Base.IOdbClass)value).CurrentTransaction == null)
                      this.Manager.Transaction.Join(value);
                  if (value != null)
                  {
                      ListItem selectedTemplate;
                      // The templates list is only created outside template mode in
                      // CreateChildControls, so it is bound only under the same condition.
                      if (DataMode != PageMode.PageTemplate)
                      {
                          //templates
                          templates.DataSource = Manager.GetTemplates(true);
                          templates.DataBind();
                          if (value.Template != null)
                          {
                              // Matching is by value because the list uses ID as DataValueField;
                              // if the page's template is not in the list, nothing is marked
                              // selected here.
                              selectedTemplate = templates.Items.FindByValue(value.Template.ID.ToString());
                              if (selectedTemplate != null)
                                  selectedTemplate.Selected = true;
                          }
                          else
                          {
                              // A page with no template gets an extra "None" entry with value
                              // "none", added after binding so DataBind does not clear it.
                              selectedTemplate = new ListItem("None", "none");
                              templates.Items.Add(selectedTemplate);
                              selectedTemplate.Selected = true;
                          }
                      }
                      //themes
                      themes.DataSource = UrlHelper.GetThemes();
                      themes.DataBind();
                      // The empty-valued entry is inserted after DataBind and sits at index 0;
                      // OnPreRender relabels it in page mode.
                      themes.Items.Insert(0, new ListItem(Telerik.Cms.Resources.Messages.NoTheme, string.Empty));
                      // Themes are matched by display text, not value; if none matches, the
                      // DropDownList falls back to showing its first item, the no-theme entry.
                      ListItem item = themes.Items.FindByText(value.Theme);
                      if (item != null)
                          item.Selected = true;
                  }
              }
        }

        /// <summary>
        /// Must be assigned before child controls are created; changing it afterwards does not
        /// rebuild the header that CreateChildControls laid out.
        /// </summary>
        public PageMode DataMode
        {
              set { this.pMode = value; }
              get { return this.pMode; }
        }

        /// <summary>
        /// Adds a toolbox control to the specified zone of the staged page.
        /// </summary>
        /// <param name="controlName">The name of the toolbox control.</param>
        /// <param name="zoneId">The id of the zone.</param>
        public void AddContol(string controlName, string zoneId)
        {
              if (StagedPage != null)
              {
                  // The name is looked up in CmsHelper.ToolboxControls; an item with a Url is
                  // added by that Url, otherwise by its type.
                  CmsToolboxItem item = CmsHelper.ToolboxControls[controlName];
                  if (string.IsNullOrEmpty(item.Url))
                      StagedPage.AddControl(zoneId, item.GetItemType());
                  else
                      StagedPage.AddControl(zoneId, item.Url);
                  // Each edit is committed at once, then subscribers are told that the page's
                  // control set changed.
                  this.Manager.Transaction.Commit();
                  OnControlsCollectionChanged(EventArgs.Empty);
              }
        }

        /// <summary>
        /// Same as the two-argument overload but inserts at the given ordinal position in the zone,
        /// and does nothing when the toolbox item has a non-null Exception.
        /// </summary>
        public void AddContol(string controlName, string zoneId, int ordinal)
        {
            
              if (StagedPage != null)
              {
                  CmsToolboxItem item = CmsHelper.ToolboxControls[controlName];
                  if (item.Exception == null)
                  {
                      if (string.IsNullOrEmpty(item.Url))
                          StagedPage.AddControl(zoneId, item.GetItemType(),ordinal);
                      else
                          StagedPage.AddControl(zoneId, item.Url,ordinal);
                      this.Manager.Transaction.Commit();
                      OnControlsCollectionChanged(EventArgs.Empty);
                  }
              }
        }

        public void EditControl(Guid id)
        {
              if (StagedPage != null)
              {
                  StagedControlLink link= null;
                  // Takes the first link whose ControlID equals id and stops searching there.
                  for (int i = 0; i < StagedPage.CmsControls.Count; i++)
                  {
                      StagedControlLink aux = StagedPage.CmsControls_static[i];
                      if (aux.ControlID.Equals(id))
                      {
                          link = aux;
                          break;
                      }
                  }
                  if (link != null)
                  {
                      
                  }
              }
        }

        /// <summary>
        /// Discards uncommitted changes in the shared transaction, then clears the binder's root
        /// through the StagedPage setter.
        /// </summary>
        public void Cancel()
        {
              if (StagedPage != null)
              {
                  this.webTran.Transaction.Rollback();
                  StagedPage = null;
              }
        }

        //Remove a control from staged page by its id
        public void DeleteControl(Guid id)
        {
              if (StagedPage != null)
              {
                  StagedPage.RemoveControl(id);
                  this.Manager.Transaction.Commit();
                  OnControlsCollectionChanged(EventArgs.Empty);
              }
        }

        /// <summary>
        /// Moves a control to different container of the staged page.
        /// </summary>
        /// <param name="id">The id of the control for the control to be moved.</param>
        /// <param name="containerId">Id of the container in which the control should be moved.</param>
        /// <param name="ordinal">
        /// The control position in the container - ordinal.
        /// </param>
        public void MoveControl(Guid id, string containerId, int ordinal)
        {
              if (StagedPage != null)
              {
                  // The move is committed immediately and raises ControlsCollectionChanged like
                  // add and delete.
                  StagedPage.MoveControl(id, containerId, ordinal);
                  this.Manager.Transaction.Commit();
                  OnControlsCollectionChanged(EventArgs.Empty);
              }
        }

        /// <summary>
        /// Expands/collapses the control panel according to the parameter value.
        /// </summary>
        /// <param name="expand">
        /// If <c>true</c> the panel is expanded; otherwise, the panel is collapsed.
        /// </param>
        public void ExpandToolbox(bool expand)
        {
              EnsureChildControls();
              toolbox.Expanded = expand;
        }



        #endregion

        #region Custom Events

        /// <summary>
        /// Explicit accessors route subscriptions into the private delegate that
        /// OnControlsCollectionChanged invokes.
        /// </summary>
        public event EventHandler<EventArgs> ControlsCollectionChanged
        {
              add { ControlsCollectionChangedDelegate += value; }
              remove { ControlsCollectionChangedDelegate -= value; }
        }

        #endregion

          #region Protected Members

          protected override HtmlTextWriterTag TagKey
          {
              get { return HtmlTextWriterTag.Div; }
          }

          /// <summary>
          /// Base is not called, so this method writes only the class attribute; CmsPageToolBar is
          /// used whenever CssClass is empty.
          /// </summary>
          protected override void AddAttributesToRender(HtmlTextWriter writer)
          {
              writer.AddAttribute(HtmlTextWriterAttribute.Class, string.IsNullOrEmpty(CssClass) ? "CmsPageToolBar" : CssClass);
          }

          /// <summary>
          /// Runs after postback events, so the preview link and permission check reflect any
          /// change made to the page during the request.
          /// </summary>
          protected override void OnPreRender(EventArgs e)
          {
              base.OnPreRender(e);
              if (this.StagedPage != null)
              {
                  PageBase page;
                  string theme;
                  switch (this.DataMode)
                  {
                      case PageMode.PageTemplate:
                          // In template mode the staged page's parent is a PageTemplate; a
                          // template named Main yields the preview URL
                          // ~/Main.template?cmspagemode=preview.
                          page = (PageTemplate)this.StagedPage.Parent;
                          //Configure preview link
                          theme = HttpUtility.HtmlEncode(page.Name) + ".template";
                          preview.NavigateUrl = "~/" + theme + "?" + "cmspagemode" + "=preview";
                          templateTitle.InnerText = ((PageTemplate)page).Name;
                          break;
                      default:
                          // In page mode the parent is a CmsPage; the preview uses its default URL
                          // unless UrlPath.IsAbsolute reports it absolute, in which case the first
                          // entry of Urls is resolved instead.
                          page = (CmsPage)this.StagedPage.Parent;
                          //Configure preview link
                          theme = ((CmsPage)page).DefaultUrl.Url;
                          if (UrlPath.IsAbsolute(theme))
                              theme = UrlPath.ResolveUrl(((CmsPage)page).Urls[0].Url, true);
                          else
                              theme = UrlPath.ResolveUrl(theme, true);
                          preview.NavigateUrl = theme + "?" + "cmspagemode" + "=preview";
                          // Relabels the empty theme entry inserted by the StagedPage setter,
                          // since in page mode no theme means the template's theme.
                          themes.Items[0].Text = Telerik.Cms.Resources.Messages.TemplateTheme;
                          break;
                  }
                  // Users without ModifyLayout rights on the parent page lose the whole template
                  // and theme panel.
                  PagePermission permission = new PagePermission(page, PageRights.ModifyLayout);
                  if (!permission.CheckDemand())
                      desProp.Visible = false;
              }
          }

          #endregion

          #region Life Cycle

          protected override void OnInit(EventArgs e)
          {
              base.OnInit(e);
              //Register the Page to load your control state data
              if (Page != null) this.Page.RegisterRequiresControlState(this);
          }

          protected override void LoadControlState(object savedState)
          {
              // Expects the one-element array produced by SaveControlState; index 0 holds a bool.
              object[] aux = (object[])savedState;
              this.isCallBack = (bool)aux[0];
          }

          protected override object SaveControlState()
          {
              return new object[] { this.isCallBack };
          }

          /// <summary>
          /// Builds the header in a fixed order: the transaction first, then the binder that names
          /// it by ID, then the layout, buttons, toolbox and windows.
          /// </summary>
          protected override void CreateChildControls()
          {
              //Transaction
              webTran = new WebTransaction();
              webTran.ID = "webTran1";
              Controls.Add(webTran);
              
              //Binder
              webBinder = new StagedPage_WB();
              webBinder.ID = "webBinder1";
              // The binder finds its transaction through this ID, so webTran must be added before
              // it.
              webBinder.WebTransactionID = webTran.ID;
              Controls.Add(webBinder);

              HtmlGenericControl main = new HtmlGenericControl("div");
              main.Attributes.Add("class", "cmshdr");
              Controls.Add(main);

              HtmlGenericControl props = new HtmlGenericControl("div");
              props.Attributes.Add("class", "PagePropInfo");
              main.Controls.Add(props);
              // Only CmsPage and PageTemplate are handled; CmsPage shows a data-bound PageTitle,
              // the template mode an anchor whose text OnPreRender sets.
              switch (this.DataMode)
              {
                  case PageMode.CmsPage:
                      //Title
                      this.title = new PageTitle();
                      this.title.TextAlign = PageTitle.TextRender.Right;
                      // The title binds to the staged page through the binder's ID rather than by
                      // direct assignment.
                      this.title.DataSourceID = this.webBinder.ID;
                      props.Controls.Add(this.title);
                      break;
                  case PageMode.PageTemplate:
                      //Title
                      HtmlGenericControl title = new HtmlGenericControl("div");
                      title.Attributes.Add("class", "PagesTitle");
                      props.Controls.Add(title);
                      this.templateTitle = new HtmlGenericControl("a");
                      this.templateTitle.Attributes.Add("href", "#");
                      title.Controls.Add(templateTitle);
                      break;
              }
              
              
              desProp = new HtmlGenericControl("div");
              // View state is off for the panel, so the Visible = false that OnPreRender may set
              // is recomputed on each request instead of carried over.
              desProp.EnableViewState = false;
              desProp.Attributes.Add("class", "PageDesProp");
              props.Controls.Add(desProp);
              if (this.DataMode != PageMode.PageTemplate)
              {
                  HtmlGenericControl temp = new HtmlGenericControl("div");
                  temp.Attributes.Add("class", "PageDesPropTemp");
                  desProp.Controls.Add(temp);
                  Telerik.Web.UI.LabelHelpBox help = new Telerik.Web.UI.LabelHelpBox();
                  help.LabelText = Telerik.Cms.Resources.Messages.PageTemplate;
                  // The help box targets the dropdown by ID, so the string must match templates.ID
                  // below.
                  help.TargetID = "templates";
                  help.HelpBoxCssClass = "HelpBox";
                  help.AlternateText = Telerik.Cms.Resources.Messages.aboutPageTemplates;
                  help.Controls.Add(new LiteralControl(Telerik.Cms.Resources.Messages.HelpBoxTemplates));
                  temp.Controls.Add(help);
                  templates = new DropDownList();
                  templates.ID = "templates";
                  templates.DataTextField = "Name";
                  templates.DataValueField = "ID";
                  // Both dropdowns call the client-side toolbox.SetTheme on change instead of
                  // posting back.
                  templates.Attributes.Add("onchange", "toolbox.SetTheme()");
                  temp.Controls.Add(templates);
              }

              HtmlGenericControl th = new HtmlGenericControl("div");
              th.Attributes.Add("class", "PageDesPropTh");
              desProp.Controls.Add(th);
              Telerik.Web.UI.LabelHelpBox lhelp = new Telerik.Web.UI.LabelHelpBox();
              lhelp.LabelText = Telerik.Cms.Resources.Messages.Theme;
              lhelp.TargetID = "themes";
              lhelp.HelpBoxCssClass = "HelpBox";
              lhelp.AlternateText = Telerik.Cms.Resources.Messages.AboutThemes;
              lhelp.Controls.Add(new LiteralControl(Telerik.Cms.Resources.Messages.HelpBoxThemes));
              th.Controls.Add(lhelp);
              themes = new DropDownList();
              themes.ID = "themes";
              themes.Attributes.Add("onchange", "toolbox.SetTheme()");
              th.Controls.Add(themes);

              HtmlGenericControl but = new HtmlGenericControl("div");
              but.Attributes.Add("class", "cmspgcmds");
              main.Controls.Add(but);
              LinkButton button1 = new LinkButton();
              button1.CommandName = "Done";
              button1.Attributes.Add("class", "CmsButLeft ok");
              // Done and Cancel share Button_Command, which tells them apart by CommandName.
              button1.Command+=new CommandEventHandler(Button_Command);
              but.Controls.Add(button1);
              HtmlGenericControl button1Text =  new HtmlGenericControl("strong");
              // The label follows the same setting that makes the Done command start a workflow in
              // page mode instead of publishing.
              if (ConfigHelper.CmsHandler.AllowPageWorkflow)
                  button1Text.InnerText = Telerik.Cms.Resources.Messages.SaveChanges;
              else
                  button1Text.InnerText = Telerik.Cms.Resources.Messages.Publish;
              button1Text.Attributes.Add("class", "CmsButRight light");
              button1.Controls.Add(button1Text);

              preview = new HyperLink();
              preview.Attributes.Add("class", "CmsButLeft light");
              // Preview opens in a new window; its NavigateUrl is set only in OnPreRender, once
              // the staged page is known.
              preview.Target = "_blank";
              but.Controls.Add(preview);
              HtmlGenericControl buttonText = new HtmlGenericControl("strong");
              buttonText.Attributes.Add("class", "CmsButRight light");
              buttonText.InnerText = Telerik.Cms.Resources.Messages.PreviewChanges;
              preview.Controls.Add(buttonText);

              Label label1 = new Label();
              label1.Attributes.Add("class", "cmsorlbl");
              label1.Text = Telerik.Cms.Resources.Messages.Or;
              but.Controls.Add(label1);

              LinkButton button2 = new LinkButton();
              button2.CommandName = "Cancel";
              button2.Attributes.Add("class", "cmscclcmd");
              button2.Text = Telerik.Cms.Resources.Messages.CancelEditing;
              button2.Command += new CommandEventHandler(Button_Command);
              but.Controls.Add(button2);

              toolbox = new Toolbox();
              // Links the toolbox to this control through its ID.
              toolbox.ToolBarID = this.ID;
              toolbox.EnablePanelDrag = false;
              Controls.Add(toolbox);
              //Create windows for control properties and uploading controls
              CreateControlWindow();
          }

          /// <summary>
        /// Creates the control properties window and the control upload window
        /// </summary>
        private void CreateControlWindow()
        {
            // Both windows share one manager and skin and are not shown on page load; they are
            // opened from the client side.
            winManager=new RadWindowManager();
            winManager.SkinsPath = "~/Admin/Common/Skins/Window";
            winManager.Skin = "Sitefinity";
            winManager.ID="winManager";           
            winManager.VisibleOnPageLoad = false;
            Controls.Add(winManager);
            ctrlProps=new RadWindow();
            ctrlProps.ID="CtrlProps";
            ctrlProps.SkinsPath = "~/Admin/Common/Skins/Window";
            ctrlProps.Skin = "Sitefinity";
            ctrlProps.InitialBehavior = ctrlProps.InitialBehavior | RadWindowBehaviorFlags.Close;
            ctrlProps.Modal = true;
            ctrlProps.Width =  Unit.Pixel(800);
            ctrlProps.Height = Unit.Pixel(600);
            ctrlProps.ShowContentDuringLoad = true;
            ctrlProps.Title = "Properties";
            winManager.Windows.Add(ctrlProps);
            uplCtrls = new RadWindow();
            uplCtrls.ID = "UplCtrls";
            uplCtrls.SkinsPath = "~/Admin/Common/Skins/Window";
            uplCtrls.Skin = "Sitefinity";
            uplCtrls.InitialBehavior = uplCtrls.InitialBehavior | RadWindowBehaviorFlags.Close;
            uplCtrls.Modal = true;
            uplCtrls.Width = Unit.Pixel(800);
            uplCtrls.Height = Unit.Pixel(640);
            uplCtrls.ShowContentDuringLoad = true;
            uplCtrls.Title = "Upload Controls";
            uplCtrls.OnClientClose = "OnCtrlUploaderClose";
            winManager.Windows.Add(uplCtrls);

            // Defines the handler named in uplCtrls.OnClientClose, so closing the upload window
            // refreshes the toolbox on the client. This requires Page to be non-null when child
            // controls are created.
            Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "winClose", "function OnCtrlUploaderClose(win){toolbox.Refresh();}", true);
        }

        /// <summary>
        /// Terminates any workflow already registered under the page's id, then passes that same id
        /// both as the ItemId parameter and as the third argument to CreateWorkflow for a new
        /// PageWorkflow.
        /// </summary>
        private void StartWorkflow(Guid id)
        {
            //If there is a workflow instance for the page, terminate it
            WorkflowRuntime.Instance.TerminateWorkflow(id);

            //Start a new workflow
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("ItemId", id);
            WorkflowInstance workflowInstance = WorkflowRuntime.Instance.CreateWorkflow(typeof(PageWorkflow), parameters, id);
            workflowInstance.Start();
        }

        private void Button_Command(Object sender, CommandEventArgs e)
        {
              
              // The id is read before the switch so the redirects below can use it after check-in,
              // publish or undo.
              Guid id = StagedPage.ID;
              bool published = false;
              switch (e.CommandName)
              {
                  case "Done":
                      StagedPage.CheckIn();
                      // Pages under workflow are handed to StartWorkflow; templates, and pages
                      // when workflow is off, are published directly. Either way the commit
                      // follows.
                      if (this.DataMode != PageMode.PageTemplate && ConfigHelper.CmsHandler.AllowPageWorkflow)
                          StartWorkflow(StagedPage.ID);
                      else
                      {
                          this.StagedPage.Publish();
                      }
                      Manager.Transaction.Commit();
                      published = true;
                      break;
                  // Returns before the redirect logic, leaving the editor on the current page.
                  case "Preview":
                      return;
                  case "Cancel":
                      this.StagedPage.UndoCheckOut();
                      Manager.Transaction.Commit();
                      break;
              }

              // Redirect target: templates go to the template list; pages go to it when
              // returntemplate or returnTemplates is present; otherwise, for example, Done on page
              // g yields ~/Admin/Pages.aspx?select=g&action=saved.
              switch (this.DataMode)
              {
                  case PageMode.PageTemplate:
                      Page.Response.Redirect("~/Admin/Templates.aspx?select=" + id, true);
                      break;
                  default:
                      if (!string.IsNullOrEmpty(this.Page.Request.QueryString["returntemplate"]))
                          Page.Response.Redirect("~/Admin/Templates.aspx?select=" + this.Page.Request.QueryString["returntemplate"], true);
                      else if (!string.IsNullOrEmpty(this.Page.Request["returnTemplates"]))
                          Page.Response.Redirect("~/Admin/Templates.aspx");
                      else
                      {
                          string url = "~/Admin/Pages.aspx?select=" + id;
                          if (published)
                              url += "&action=saved";
                          Page.Response.Redirect(url, true);
                      }
                      break;
              }
        }

        #endregion

        #region Events

        /// <summary>
        /// Passes this control as sender; the null check makes raising the event with no
        /// subscribers a no-op.
        /// </summary>
        protected void OnControlsCollectionChanged(EventArgs e)
        {
              if (ControlsCollectionChangedDelegate != null)
                  ControlsCollectionChangedDelegate(this, e);
        }

        #endregion

        /// <summary>
        /// Selects between editing a regular CMS page and a page template, which changes the
        /// header's layout, preview URL and redirect target.
        /// </summary>
        public enum PageMode
        {
            CmsPage,
            PageTemplate
        }
    }
}
