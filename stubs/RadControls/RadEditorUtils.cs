// Stand-in for Telerik RadControls (Telerik.WebControls.RadEditorUtils): the toolbars, tools and modules
// of a RadEditor. Each can be switched on or off; the editor shows the enabled ones.
using System.Collections.ObjectModel;

namespace Telerik.WebControls.RadEditorUtils
{
	public class Tool
	{
		internal Tool(string commandName)
		{
			CommandName = commandName;
			IsEnabled = true;
		}

		public string CommandName { get; private set; }
		public bool IsEnabled { get; set; }
	}

	public class Toolbar
	{
		private readonly ToolCollection tools = new ToolCollection();

		internal Toolbar(string name, params string[] commandNames)
		{
			Name = name;
			IsEnabled = true;
			foreach (string commandName in commandNames)
				tools.Add(new Tool(commandName));
		}

		public string Name { get; private set; }
		public bool IsEnabled { get; set; }
		public ToolCollection Tools { get { return tools; } }
	}

	public class Module
	{
		internal Module(string name)
		{
			Name = name;
			IsEnabled = true;
		}

		public string Name { get; private set; }
		public bool IsEnabled { get; set; }
	}

	public class ToolbarCollection : Collection<Toolbar>
	{
		/// <summary>The toolbar with the name, or null.</summary>
		public Toolbar this[string name]
		{
			get
			{
				foreach (Toolbar toolbar in this)
					if (toolbar.Name == name)
						return toolbar;
				return null;
			}
		}
	}

	public class ToolCollection : Collection<Tool>
	{
		/// <summary>The tool with the command name, or null.</summary>
		public Tool this[string commandName]
		{
			get
			{
				foreach (Tool tool in this)
					if (tool.CommandName == commandName)
						return tool;
				return null;
			}
		}
	}

	public class ModuleCollection : Collection<Module>
	{
		/// <summary>The module with the name, or null.</summary>
		public Module this[string name]
		{
			get
			{
				foreach (Module module in this)
					if (module.Name == name)
						return module;
				return null;
			}
		}
	}
}
