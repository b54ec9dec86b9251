/*
 * Renders a list of master page template files, each with a thumbnail, a link that opens its
 * preview page in a new window, and a select button. Every path in the bound data source becomes
 * one item. The item is built either from the user control named by TemplateUrl, placed in a
 * TemplateLibraryItemView and searched for controls by ID, or from hand-built dl/dt/dd markup.
 * During data binding each item gets its name and command argument, and a bitmap of its preview
 * page is requested on a separate STA thread before the image is pointed at the saved file or a
 * default gif. Clicking select raises Select with the template file name; an empty list shows a
 * fallback template whose button redirects to the file manager.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.Remoting;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Resources = Telerik.Cms.Resources;

using Telerik.Security;
using Telerik.Cms;
using Telerik.Web;
using Telerik.Web.UI;

namespace Telerik.Cms.Web.UI
{
	[PersistChildren(true)]
	[ParseChildren(false)]
    public class TemplateLibrary : CompositeDataBoundControl
	{
		/// <summary>
		/// Raised when an item's select button is clicked; the CommandArgument is the template file
		/// name set during data binding.
		/// </summary>
		public event CommandEventHandler Select;

		/// <summary>
		/// Created on first access and kept for the life of this control.
		/// </summary>
		private CmsManager Manager
		{
			get
			{
				if (manager == null) manager = new CmsManager();
				return manager;
			}
		}

		private CmsManager manager;

		private ITemplate itemTemplate;

        /// <summary>
        /// Only used when it maps to a file that exists; otherwise every item falls back to the
        /// built-in markup.
        /// </summary>
        private string templateUrl;

        /// <summary>
        /// Template URL
        /// </summary>
        public string TemplateUrl
        {
            set { templateUrl = value; }
            get { return templateUrl; }
        }

        /// <summary>
        /// Reassigned for every item, so after the loop it refers to the last item's button; each
        /// button's handler is attached inside the loop.
        /// </summary>
        private LinkButton selectLink;

		protected override HtmlTextWriterTag TagKey
		{
			get { return HtmlTextWriterTag.Div; }
		}

        /// <summary>
        /// Each data item is a file path; the returned count is the number of items created, which
        /// the data-bound base class keeps.
        /// </summary>
        protected override int CreateChildControls(IEnumerable dataSource, bool dataBinding)
		{
			int count = 0;

            if (dataSource != null)
            {
                FileInfo template;

                IEnumerator templateEnumerator = dataSource.GetEnumerator();
                while (templateEnumerator.MoveNext())
                {
                    // A data item that is not a string throws an InvalidCastException here.
                    template = new FileInfo((string)templateEnumerator.Current);

                    HtmlGenericControl templateNameCtrl;
                    System.Web.UI.WebControls.Image image;

                    // Checked again for every item, so all items in one pass use the same layout.
                    if (!string.IsNullOrEmpty(TemplateUrl) && File.Exists(this.Page.MapPath(TemplateUrl)))
                    {
                        TemplateLibraryItemView itemView = new TemplateLibraryItemView(template, count);
                        this.Controls.Add(itemView);

                        ITemplate selectedControlTemplate = this.Page.LoadTemplate(TemplateUrl);
                        selectedControlTemplate.InstantiateIn(itemView);

                        // The user control must contain controls with the IDs templateName,
                        // imageLink, image, previewLink and selectTemplate.
                        templateNameCtrl = Telerik.Web.UI.ControlHelper.GetChildControl<HtmlGenericControl>(itemView, "templateName");

                        HyperLink imageLink = Telerik.Web.UI.ControlHelper.GetChildControl<HyperLink>(itemView, "imageLink");
                        imageLink.Attributes.Add("href", "#");
                        // For a template named Main.master this opens the app-relative
                        // ~/Admin/PreviewMaster.aspx?masterPageFile=Main.master in a new window.
                        imageLink.Attributes.Add("onclick", "window.open('" + this.Page.ResolveUrl(string.Format("~/Admin/PreviewMaster.aspx?masterPageFile={0}", HttpUtility.UrlEncode(template.Name))) + "', '_blank', '');");

                        image = Telerik.Web.UI.ControlHelper.GetChildControl<System.Web.UI.WebControls.Image>(itemView, "image");
                        
                        HyperLink previewLink = Telerik.Web.UI.ControlHelper.GetChildControl<HyperLink>(itemView, "previewLink");
                        previewLink.Attributes.Add("href", "#");
                        previewLink.Attributes.Add("onclick", "window.open('" + this.Page.ResolveUrl(string.Format("~/Admin/PreviewMaster.aspx?masterPageFile={0}", HttpUtility.UrlEncode(template.Name))) + "', '_blank', '');");

                        selectLink = Telerik.Web.UI.ControlHelper.GetChildControl<LinkButton>(itemView, "selectTemplate");
                        // Attached each time the children are built, so the click can be routed to
                        // Select on postback.
                        selectLink.Command += new CommandEventHandler(selectLink_Command);
                    }
                    else
                    {
                        //Create container
                        HtmlGenericControl div = new HtmlGenericControl("dl");
                        Controls.Add(div);

                        HtmlGenericControl dt = new HtmlGenericControl("dt");
                        div.Controls.Add(dt);

                        //Thumbnail image
                        image = new System.Web.UI.WebControls.Image();
                        dt.Controls.Add(image);

                        //Create name
                        HtmlGenericControl dd = new HtmlGenericControl("dd");
                        div.Controls.Add(dd);
                        templateNameCtrl = new HtmlGenericControl("h3");
                        templateNameCtrl.Attributes.Add("class", "templateName");
                        dd.Controls.Add(templateNameCtrl);
                                                
                        HtmlGenericControl em = new HtmlGenericControl("em");
                        em.Attributes.Add("class", "preview");
                        dd.Controls.Add(em);

                        HyperLink previewLink = new HyperLink();
                        previewLink.Attributes.Add("href", "#");
                        previewLink.Attributes.Add("onclick", "window.open('" + this.Page.ResolveUrl(string.Format("~/Admin/PreviewMaster.aspx?masterPageFile={0}", HttpUtility.UrlEncode(template.Name))) + "', '_blank', '');");
                        previewLink.Text = Resources.Messages.Preview;
                        em.Controls.Add(previewLink);
                        
                        //Apply link
                        selectLink = new LinkButton();
                        selectLink.CssClass = "CmsButLeft dark";
                        selectLink.Command += new CommandEventHandler(selectLink_Command);
                        dd.Controls.Add(selectLink);                        

                        HtmlGenericControl strong = new HtmlGenericControl("strong");
                        strong.Attributes.Add("class", "CmsButRight dark");
                        strong.InnerText = Resources.Messages.SelectTemplate;
                        selectLink.Controls.Add(strong);                       
                    }

					// Name, command argument and thumbnail are only set while binding; when
					// children are rebuilt without binding, this block is skipped.
					if (dataBinding)
					{
						templateNameCtrl.InnerText = template.Name;
						
						//Apply arguments
						selectLink.CommandArgument = template.Name;

                        try
                        {
                            ThumbData th = new ThumbData();
                            th.file = template;

                            // The preview page needs an absolute URL, built from the current host
                            // with the http scheme, and the current request's cookies are passed
                            // along with it.
                            th.url = "http://" + this.Page.Request.Url.Authority + this.Page.ResolveUrl(string.Format("~/Admin/PreviewMaster.aspx?masterPageFile={0}", HttpUtility.UrlEncode(template.Name)));
                            th.cookies = this.Page.Request.Cookies;

                            // The bitmap is made on its own single-threaded apartment thread. Join
                            // waits at most ten seconds per template; if that runs out the thread
                            // keeps going, the file may not exist yet, and the default image is
                            // shown.
                            Thread t = new Thread(new ParameterizedThreadStart(doTemplateThumbnail));
                            t.SetApartmentState(ApartmentState.STA);
                            t.Start(th);
                            t.Join(10000);
						}
                        catch (Exception ex)
                        {
                        	System.Diagnostics.Trace.WriteLine(string.Format(Resources.Messages.ThumbnailException, ex.Message));
                        }
                        
                        // For Site.Master the base name is Site, so the image looked for is
                        // ~/App_Master/Library/Thumbs/Site.bmp, the same path doTemplateThumbnail
                        // writes to.
                        string imageSrc = "~/App_Master/Library/Thumbs/" + getThumbBaseName(template.Name) + ".bmp";

                        if (File.Exists(this.Page.MapPath(imageSrc)))
							image.ImageUrl = imageSrc;
						else
                            image.ImageUrl = "~/App_Master/Library/Thumbs/Default.gif";
					}

					count++;
				}

                //If empty
                if (dataSource == null || count == 0)
                {
                    // Shown instead of any items when the source yields none; its gotoadmin button
                    // sends the user to the file manager.
                    ITemplate emptyTemplate = Page.LoadTemplate("~/Admin/Templates/Page Templates/NoMasterPagesTemplate.ascx");
                    emptyTemplate.InstantiateIn(this);

                    LinkButton selectButton = Telerik.Web.UI.ControlHelper.GetChildControl<LinkButton>(this, "gotoadmin");
                    selectButton.Command += new CommandEventHandler(button_Command);
                }
			}

			return count;
		}

        /// <summary>
        /// Cuts the name at the first ".master", ignoring case, dropping everything after it:
        /// "a.master.bak" becomes "a"; a name without it is returned unchanged.
        /// </summary>
        private static string getThumbBaseName(string name)
        {
            int index = name.IndexOf(".master", StringComparison.OrdinalIgnoreCase);
            return index < 0 ? name : name.Remove(index);
        }

        /// <summary>
        /// Runs on the worker thread started during binding; every exception is caught and traced,
        /// since an unhandled exception on that thread would end the process.
        /// </summary>
        private void doTemplateThumbnail(object _data)
        {
            try
            {
            ThumbData data = _data as ThumbData;
            WebPageBitmap p = new WebPageBitmap(data.url, data.cookies, 1024, 768, 320, 240);
            
            Bitmap bitmap = p.GetBitmap();
            // no screenshot (no browser on the server): the default thumbnail shows
            if (bitmap == null)
                return;
            
            // Creates the library and thumbs folders on first use so the save below has a target.
            if (!Directory.Exists(this.Page.Server.MapPath("~/App_Master/Library")))
				Directory.CreateDirectory(this.Page.Server.MapPath("~/App_Master/Library"));
				
			if (!Directory.Exists(this.Page.Server.MapPath("~/App_Master/Library/Thumbs")))
				Directory.CreateDirectory(this.Page.Server.MapPath("~/App_Master/Library/Thumbs"));

            // Uses the same base name as the lookup in CreateChildControls, so the saved file is
            // found there.
            string outfile = this.Page.Server.MapPath("~/App_Master/Library/Thumbs/") + getThumbBaseName(data.file.Name) + ".bmp";
            
            bitmap.Save(outfile);            
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(Resources.Messages.ThumbnailException, ex.Message));
            }
        }

        /// <summary>
        /// Navigate to download page
        /// </summary>
		private void button_Command(object sender, CommandEventArgs e)
		{
			// HttpUtility.UrlEncode turns App_Master/Library into App_Master%2fLibrary; passing
			// true ends the current response after the redirect.
			this.Page.Response.Redirect("~/Admin/Files.aspx?path=" + HttpUtility.UrlEncode("App_Master/Library"), true);
		}

		private void selectLink_Command(object sender, CommandEventArgs e)
		{
			OnSelect(e);
		}

		/// <summary>
		/// Raises Select only when something has subscribed.
		/// </summary>
		protected void OnSelect(CommandEventArgs e)
		{
			if (Select != null) Select(this, e);
		}
	}

	/// <summary>
	/// Naming container for one item built from the TemplateUrl control; the data item is the
	/// template's FileInfo and the index is its position, which is also returned as the display
	/// index.
	/// </summary>
	public class TemplateLibraryItemView : Control, IDataItemContainer
	{
		private object dataItem;
		private int dataIndex;

		public TemplateLibraryItemView(object dataItem, int dataIndex)
		{
			this.dataItem = dataItem;
			this.dataIndex = dataIndex;
		}

		#region IDataItemContainer Members

		public object DataItem
		{
            get { return dataItem; }
		}

		public int DataItemIndex
		{
            get { return dataIndex; }
		}

		public int DisplayIndex
		{
            get { return dataIndex; }
		}

		#endregion
	}

    /// <summary>
    /// Bundles what doTemplateThumbnail needs, since a ParameterizedThreadStart passes a single
    /// object.
    /// </summary>
    class ThumbData
    {
        public FileInfo file;
        
        public string url;

        public HttpCookieCollection cookies;
    }
}
