namespace Telerik.FileManager

{
	using System;
	using System.ComponentModel;
	using System.Web.UI;

	/// <summary>
	/// What the file manager (<see cref="ManageFiles"/>) shows: the folder tree beside the grid, the columns of
	/// the grid and its page size, the number of file inputs of the upload form and the upload history. The
	/// settings are kept in view state once the file manager tracks it.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class FileManagerVisualization : IStateManager
	{
		#region Members

		private StateBag viewState;
		private bool isTrackingViewState;

		#endregion

		#region C-tors

		/// <summary>
		/// Initializes a new instance of the <see cref="FileManagerVisualization"/> class.
		/// </summary>
		public FileManagerVisualization()
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets a value indicating whether the folder tree is shown beside the grid and the upload form.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(true)]
		[NotifyParentProperty(true)]
		public bool DisplayFolderTree
		{
			get
			{
				object value = this.ViewState["DisplayFolderTree"];
				return value != null ? (bool)value : true;
			}
			set
			{
				this.ViewState["DisplayFolderTree"] = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the upload form lists the files uploaded so far; when not
		/// set, the file manager goes back to the grid after an upload (unless the folder tree is shown).
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(true)]
		[NotifyParentProperty(true)]
		public bool DisplayUploadedFilesHistory
		{
			get
			{
				object value = this.ViewState["DisplayUploadedFilesHistory"];
				return value != null ? (bool)value : true;
			}
			set
			{
				this.ViewState["DisplayUploadedFilesHistory"] = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the grid shows the type of the files.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(true)]
		[NotifyParentProperty(true)]
		public bool DisplayFileTypeInGrid
		{
			get
			{
				object value = this.ViewState["DisplayFileTypeInGrid"];
				return value != null ? (bool)value : true;
			}
			set
			{
				this.ViewState["DisplayFileTypeInGrid"] = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the grid shows the date the files were last modified.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(true)]
		[NotifyParentProperty(true)]
		public bool DisplayDateInGrid
		{
			get
			{
				object value = this.ViewState["DisplayDateInGrid"];
				return value != null ? (bool)value : true;
			}
			set
			{
				this.ViewState["DisplayDateInGrid"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the number of file inputs the upload form starts with (more can be added).
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(1)]
		[NotifyParentProperty(true)]
		public int InitialUploadFileInputsCount
		{
			get
			{
				object value = this.ViewState["InitialUploadFileInputsCount"];
				return value != null ? (int)value : 1;
			}
			set
			{
				if (value < 1)
					throw new ArgumentOutOfRangeException("value");
				this.ViewState["InitialUploadFileInputsCount"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the number of files and folders on a page of the grid.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(10)]
		[NotifyParentProperty(true)]
		public int GridPageSize
		{
			get
			{
				object value = this.ViewState["GridPageSize"];
				return value != null ? (int)value : 10;
			}
			set
			{
				if (value < 1)
					throw new ArgumentOutOfRangeException("value");
				this.ViewState["GridPageSize"] = value;
			}
		}

		private StateBag ViewState
		{
			get
			{
				if (this.viewState == null)
				{
					this.viewState = new StateBag(false);
					if (this.isTrackingViewState)
						((IStateManager)this.viewState).TrackViewState();
				}
				return this.viewState;
			}
		}

		#endregion

		#region IStateManager Members

		bool IStateManager.IsTrackingViewState
		{
			get { return this.isTrackingViewState; }
		}

		void IStateManager.LoadViewState(object state)
		{
			if (state != null)
				((IStateManager)this.ViewState).LoadViewState(state);
		}

		object IStateManager.SaveViewState()
		{
			if (this.viewState != null)
				return ((IStateManager)this.viewState).SaveViewState();
			return null;
		}

		void IStateManager.TrackViewState()
		{
			this.isTrackingViewState = true;
			if (this.viewState != null)
				((IStateManager)this.viewState).TrackViewState();
		}

		#endregion
	}
}
