using System;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace Telerik.Cms.Hosting
{
	/// <summary>
	/// The root designer of the CMS pages (<see cref="Telerik.Cms.Web.InternalPage"/>,
	/// <see cref="Telerik.Cms.Web.EditPage"/>). The CMS edits its pages in the browser, so the only view
	/// it offers is the page itself.
	/// </summary>
	public class CmsWebRootDesigner : IRootDesigner
	{
		private IComponent component;
		private DesignerVerbCollection verbs;

		/// <summary>
		/// Gets the page the designer is for.
		/// </summary>
		public IComponent Component
		{
			get { return component; }
		}

		/// <summary>
		/// Gets the design-time verbs of the page: none.
		/// </summary>
		public DesignerVerbCollection Verbs
		{
			get
			{
				if (verbs == null)
					verbs = new DesignerVerbCollection();
				return verbs;
			}
		}

		/// <summary>
		/// Gets the view technologies of the designer: the default one only.
		/// </summary>
		public ViewTechnology[] SupportedTechnologies
		{
			get { return new ViewTechnology[] { ViewTechnology.Default }; }
		}

		/// <summary>
		/// Prepares the designer for a page.
		/// </summary>
		/// <param name="component">The page.</param>
		public void Initialize(IComponent component)
		{
			this.component = component;
		}

		/// <summary>
		/// Gets the view of the page: the page itself.
		/// </summary>
		/// <param name="technology">The view technology; only <see cref="ViewTechnology.Default"/>.</param>
		/// <returns>The page.</returns>
		public object GetView(ViewTechnology technology)
		{
			if (technology != ViewTechnology.Default)
				throw new ArgumentException("The CMS page designer offers only the default view.", "technology");
			return component;
		}

		/// <summary>
		/// Does nothing: a page has no default design-time action.
		/// </summary>
		public void DoDefaultAction()
		{
		}

		/// <summary>
		/// Releases the page.
		/// </summary>
		public void Dispose()
		{
			component = null;
		}
	}
}
