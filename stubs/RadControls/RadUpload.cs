// Stand-in for Telerik RadControls (Telerik.WebControls): RadUpload, file inputs in a multipart form.
// The posted files with an allowed extension become UploadedFiles; UploadedFile.SaveAs writes one to
// disk and, when the file exists and may not be overwritten, raises FileExists instead (or throws an
// IOException when nobody handles it). An Add button (ControlObjectsVisibility.AddButton) posts back
// for one more input, up to MaxFileInputsCount. The client hooks are kept, not called.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	public delegate void UploadedFileEventHandler(object sender, UploadedFileEventArgs e);

	[Flags]
	public enum ControlObjectsVisibility
	{
		None = 0,
		AddButton = 1
	}

	public class RadUpload : WebControl, IPostBackDataHandler
	{
		private UploadedFileCollection uploadedFiles;

		public event UploadedFileEventHandler FileExists;

		public string Skin { get { return ViewState.Get("Skin", "Default"); } set { ViewState["Skin"] = value; } }
		public string SkinsPath { get { return ViewState.Get("SkinsPath", string.Empty); } set { ViewState["SkinsPath"] = value; } }
		/// <summary>
		/// Only stored: the Add button's text stays "Add" whatever this is set to, unlike
		/// RadUpload, which takes its button texts from the localization for the chosen language.
		/// </summary>
		public string Language { get { return ViewState.Get("Language", string.Empty); } set { ViewState["Language"] = value; } }
		public string[] AllowedFileExtensions { get { return ViewState.Get("AllowedFileExtensions", new string[0]); } set { ViewState["AllowedFileExtensions"] = value; } }
		public ControlObjectsVisibility ControlObjectsVisibility { get { return ViewState.Get("ControlObjectsVisibility", ControlObjectsVisibility.AddButton); } set { ViewState["ControlObjectsVisibility"] = value; } }
		public int InitialFileInputsCount { get { return ViewState.Get("InitialFileInputsCount", 1); } set { ViewState["InitialFileInputsCount"] = value; } }

		/// <summary>The most file inputs the Add button gives; 0 for no limit.</summary>
		public int MaxFileInputsCount { get { return ViewState.Get("MaxFileInputsCount", 0); } set { ViewState["MaxFileInputsCount"] = value; } }
		public bool OverwriteExistingFiles { get { return ViewState.Get("OverwriteExistingFiles", false); } set { ViewState["OverwriteExistingFiles"] = value; } }
		public string OnClientFileSelected { get { return ViewState.Get("OnClientFileSelected", string.Empty); } set { ViewState["OnClientFileSelected"] = value; } }
		public string OnClientAdding { get { return ViewState.Get("OnClientAdding", string.Empty); } set { ViewState["OnClientAdding"] = value; } }

		private int AddedInputs { get { return ViewState.Get("AddedInputs", 0); } set { ViewState["AddedInputs"] = value; } }

		private int InputCount
		{
			get
			{
				int count = Math.Max(1, InitialFileInputsCount + AddedInputs);
				return MaxFileInputsCount > 0 ? Math.Min(count, MaxFileInputsCount) : count;
			}
		}

		/// <summary>The files posted through this control's inputs that have an allowed extension.</summary>
		public UploadedFileCollection UploadedFiles
		{
			get
			{
				if (uploadedFiles == null)
				{
					List<UploadedFile> list = new List<UploadedFile>();
					HttpContext context = HttpContext.Current;
					if (context != null && context.Request.HttpMethod == "POST")
					{
						HttpFileCollection files = context.Request.Files;
						string prefix = UniqueID + "$file";
						for (int i = 0; i < files.Count; i++)
						{
							HttpPostedFile file = files[i];
							string key = files.AllKeys[i];
							if (key == null || !key.StartsWith(prefix, StringComparison.Ordinal) || file == null || string.IsNullOrEmpty(file.FileName))
								continue;
							UploadedFile uploaded = new UploadedFile(this, file);
							if (IsAllowed(uploaded.GetExtension()))
								list.Add(uploaded);
						}
					}
					uploadedFiles = new UploadedFileCollection(list);
				}
				return uploadedFiles;
			}
		}

		private bool IsAllowed(string extension)
		{
			string[] allowed = AllowedFileExtensions;
			if (allowed == null || allowed.Length == 0)
				return true;
			foreach (string item in allowed)
				if (string.Equals(item, extension, StringComparison.OrdinalIgnoreCase))
					return true;
			return false;
		}

		internal bool OnFileExists(UploadedFile file)
		{
			if (FileExists == null)
				return false;
			FileExists(this, new UploadedFileEventArgs(file));
			return true;
		}

		bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			if (postCollection[UniqueID + "$add"] != null)
				AddedInputs++;
			return false;
		}

		void IPostBackDataHandler.RaisePostDataChangedEvent()
		{
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			RadHelper.RegisterSkin(this, SkinsPath, Skin);
			if (Page != null)
			{
				if (Page.Form != null)
					Page.Form.Enctype = "multipart/form-data";
				if ((ControlObjectsVisibility & ControlObjectsVisibility.AddButton) != 0)
					Page.RegisterRequiresPostBack(this);
			}
		}

		protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			string css = CssClass;
			CssClass = ("RadUpload RadUpload_" + Skin + " " + css).Trim();
			base.AddAttributesToRender(writer);
			CssClass = css;
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			string accept = string.Join(",", AllowedFileExtensions ?? new string[0]);
			int count = InputCount;
			for (int i = 0; i < count; i++)
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Class, "ruFileWrap");
				writer.RenderBeginTag(HtmlTextWriterTag.Div);
				writer.AddAttribute(HtmlTextWriterAttribute.Type, "file");
				writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID + "$file" + i);
				if (i == 0 && ID != null)
					writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_file");
				if (accept.Length > 0)
					writer.AddAttribute("accept", accept);
				if (MaxFileInputsCount != 1)
					writer.AddAttribute("multiple", "multiple");
				writer.RenderBeginTag(HtmlTextWriterTag.Input);
				writer.RenderEndTag();
				writer.RenderEndTag();
			}
			if ((ControlObjectsVisibility & ControlObjectsVisibility.AddButton) != 0 && (MaxFileInputsCount == 0 || count < MaxFileInputsCount))
				writer.Write("<input type=\"submit\" class=\"ruAdd\" name=\"{0}$add\" value=\"Add\" />", UniqueID);
		}
	}

	public class UploadedFile
	{
		private readonly RadUpload owner;
		private readonly HttpPostedFile file;

		internal UploadedFile(RadUpload owner, HttpPostedFile file)
		{
			this.owner = owner;
			this.file = file;
		}

		/// <summary>The file's name without the client's path.</summary>
		public string GetName()
		{
			string name = file.FileName;
			return name.Substring(Math.Max(name.LastIndexOf('\\'), name.LastIndexOf('/')) + 1);
		}

		/// <summary>The extension with its dot, e.g. ".dll".</summary>
		public string GetExtension()
		{
			return Path.GetExtension(GetName());
		}

		/// <summary>Writes the file. An existing file is replaced only when overwrite is true; otherwise the
		/// upload's FileExists event is raised, or an IOException thrown when it has no handler.</summary>
		public void SaveAs(string fileName, bool overwrite)
		{
			if (!overwrite && File.Exists(fileName))
			{
				if (!owner.OnFileExists(this))
					throw new IOException("The file '" + fileName + "' already exists.");
				return;
			}
			file.SaveAs(fileName);
		}
	}

	public class UploadedFileCollection : ReadOnlyCollection<UploadedFile>
	{
		internal UploadedFileCollection(IList<UploadedFile> files)
			: base(files)
		{
		}
	}

	public class UploadedFileEventArgs : EventArgs
	{
		private readonly UploadedFile uploadedFile;

		internal UploadedFileEventArgs(UploadedFile uploadedFile)
		{
			this.uploadedFile = uploadedFile;
		}

		public UploadedFile UploadedFile { get { return uploadedFile; } }
	}
}
