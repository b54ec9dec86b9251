using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization;
using System.Web.UI;
using Telerik.Cms;

namespace Telerik.Cms.Hosting
{
	/// <summary>
	/// The design host of the page editor (<see cref="Telerik.Cms.Web.EditPage"/>): it keeps the components
	/// of the edited page, names them, and gives <see cref="Telerik.Cms.Web.UI.ControlDesigner"/> the controls
	/// it shows. The editor shows the live controls of the page: no System.Design designer is created (on Mono
	/// their constructors throw), and the designer <see cref="GetDesigner"/> returns writes the HTML of the live
	/// control itself.
	/// </summary>
	public class DesignerHost : IContainer
	{
		private ServiceContainer services;
		private List<IComponent> components;
		private HashSet<string> componentNames;

		/// <summary>
		/// Initializes a new instance of the <see cref="DesignerHost"/> class.
		/// </summary>
		/// <param name="services">The services of the host; an <see cref="INameCreationService"/> among
		/// them names the components that have no ID.</param>
		public DesignerHost(ServiceContainer services)
		{
			if (services == null)
				throw new ArgumentNullException("services");
			this.services = services;
			this.components = new List<IComponent>();
			this.componentNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Gets the IDs already taken on the edited page (the page adds the IDs of the controls it loads);
		/// a name made for a component is none of them. Control IDs compare without case, as FindControl does.
		/// </summary>
		public ICollection<string> ComponentNames
		{
			get { return componentNames; }
		}

		/// <summary>
		/// Gets the components of the host.
		/// </summary>
		public ComponentCollection Components
		{
			get { return new ComponentCollection(components.ToArray()); }
		}

		/// <summary>
		/// Adds a component to the host, named after its ID when it is a control that has one, otherwise by
		/// the name creation service.
		/// </summary>
		/// <param name="component">The component to add.</param>
		public void Add(IComponent component)
		{
			Control control = component as Control;
			Add(component, control != null && !string.IsNullOrEmpty(control.ID) ? control.ID : null);
		}

		/// <summary>
		/// Adds a component to the host under the given name, or under a name the name creation service
		/// makes when <paramref name="name"/> is null. A component that is in the host already stays as it is.
		/// </summary>
		/// <param name="component">The component to add.</param>
		/// <param name="name">The name of the component, or null.</param>
		/// <exception cref="ArgumentException">Another component of the host has the name.</exception>
		public void Add(IComponent component, string name)
		{
			if (component == null)
				throw new ArgumentNullException("component");
			if (components.Contains(component))
				return;

			INameCreationService nameService = (INameCreationService)services.GetService(typeof(INameCreationService));
			if (name == null)
			{
				if (nameService != null)
					name = nameService.CreateName(this, component.GetType());
			}
			else
			{
				if (nameService != null)
					nameService.ValidateName(name);
				foreach (IComponent item in components)
				{
					if (item.Site != null && string.Equals(item.Site.Name, name, StringComparison.OrdinalIgnoreCase))
						throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "There is already a component named '{0}' on the page.", name));
				}
			}

			component.Site = new Site(this, component, name);
			components.Add(component);
			if (name != null)
				componentNames.Add(name);
		}

		/// <summary>
		/// Removes a component from the host.
		/// </summary>
		/// <param name="component">The component to remove.</param>
		public void Remove(IComponent component)
		{
			if (component == null || !components.Remove(component))
				return;
			if (component.Site != null && component.Site.Container == this)
				component.Site = null;
		}

		/// <summary>
		/// Gets the live control of a CMS control of the edited page and adds it to the host. A control
		/// without an ID is given its name in the host as ID, which the control editor keeps when it saves
		/// the control.
		/// </summary>
		/// <param name="control">The CMS control.</param>
		/// <param name="page">The page that loads the control.</param>
		/// <returns>The control the CMS control loads on the page (the same instance every time).</returns>
		public Control CreateComponent(CmsWebControl control, Page page)
		{
			if (control == null)
				throw new ArgumentNullException("control");

			Control live = control.LoadControl(page);
			if (!components.Contains(live))
			{
				// the control is rendered outside the page's tree: it has the page as it has there
				live.Page = page;
				Add(live);
				if (string.IsNullOrEmpty(live.ID) && live.Site != null && !string.IsNullOrEmpty(live.Site.Name))
					live.ID = live.Site.Name;
			}
			return live;
		}

		/// <summary>
		/// Gets the designer of a control of the host: a <see cref="System.Web.UI.Design.ControlDesigner"/>
		/// whose design-time HTML is what the live control renders.
		/// </summary>
		/// <param name="component">The control.</param>
		/// <returns>The designer of the control.</returns>
		/// <exception cref="ArgumentException">The component is not a control.</exception>
		public IDesigner GetDesigner(IComponent component)
		{
			Control control = component as Control;
			if (control == null)
				throw new ArgumentException("Only controls can be shown on the page.", "component");
			return LiveControlDesigner.Create(control);
		}

		/// <summary>
		/// Removes every component from the host.
		/// </summary>
		public void Dispose()
		{
			foreach (IComponent component in components.ToArray())
				Remove(component);
		}

		/// <summary>
		/// The site of a component of the host. The page is served live, so the site is not in design mode:
		/// controls render as they do for visitors.
		/// </summary>
		private class Site : ISite
		{
			private DesignerHost host;
			private IComponent component;
			private string name;

			public Site(DesignerHost host, IComponent component, string name)
			{
				this.host = host;
				this.component = component;
				this.name = name;
			}

			public IComponent Component
			{
				get { return component; }
			}

			public IContainer Container
			{
				get { return host; }
			}

			public bool DesignMode
			{
				get { return false; }
			}

			public string Name
			{
				get { return name; }
				set { name = value; }
			}

			public object GetService(Type serviceType)
			{
				if (serviceType == typeof(IContainer))
					return host;
				return host.services.GetService(serviceType);
			}
		}

		/// <summary>
		/// The designer of a live control: its design-time HTML is the HTML the control renders now.
		/// </summary>
		/// <remarks>
		/// Mono's <see cref="System.Web.UI.Design.HtmlControlDesigner"/> constructor throws
		/// NotImplementedException, so there the designer is made without running the constructors of its
		/// bases; it uses none of the state they set up.
		/// The HTML is asked for before the page renders, and Mono lets a control that posts back (a button,
		/// a radio button list) render only while the page renders its form: the page is marked so meanwhile.
		/// </remarks>
		private class LiveControlDesigner : System.Web.UI.Design.ControlDesigner
		{
			private static bool constructorThrows;
			private static readonly MethodInfo ensureChildControls = typeof(Control).GetMethod("EnsureChildControls", BindingFlags.Instance | BindingFlags.NonPublic);
			private static readonly FieldInfo renderingForm = typeof(Page).GetField("renderingForm", BindingFlags.Instance | BindingFlags.NonPublic);
			private static readonly FieldInfo pageInRender = typeof(ClientScriptManager).GetField("_pageInRender", BindingFlags.Instance | BindingFlags.NonPublic);

			private Control liveControl;

			public static LiveControlDesigner Create(Control control)
			{
				LiveControlDesigner designer = null;
				if (!constructorThrows)
				{
					try
					{
						designer = new LiveControlDesigner();
					}
					catch (NotImplementedException)
					{
						constructorThrows = true;
					}
				}
				if (designer == null)
				{
					designer = (LiveControlDesigner)FormatterServices.GetUninitializedObject(typeof(LiveControlDesigner));
					GC.SuppressFinalize(designer);
				}
				designer.liveControl = control;
				return designer;
			}

			public override string GetDesignTimeHtml()
			{
				try
				{
					if (ensureChildControls != null)
						ensureChildControls.Invoke(liveControl, null);
				}
				catch (TargetInvocationException e)
				{
					ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}

				Page page = liveControl.Page;
				ClientScriptManager scripts = page == null ? null : page.ClientScript;
				object wasRenderingForm = Mark(renderingForm, page, true);
				object wasInRender = Mark(pageInRender, scripts, true);
				try
				{
					using (StringWriter text = new StringWriter(CultureInfo.InvariantCulture))
					{
						HtmlTextWriter writer = new HtmlTextWriter(text);
						liveControl.RenderControl(writer);
						writer.Flush();
						return text.ToString();
					}
				}
				finally
				{
					Mark(renderingForm, page, wasRenderingForm);
					Mark(pageInRender, scripts, wasInRender);
				}
			}

			/// <summary>
			/// Sets a field of the page's (when there are the page and the field) and returns what it held.
			/// </summary>
			private static object Mark(FieldInfo field, object owner, object value)
			{
				if (field == null || owner == null || value == null)
					return null;
				object old = field.GetValue(owner);
				field.SetValue(owner, value);
				return old;
			}
		}
	}
}
