/*
 * Records which RadEditor toolbars, tools and modules are enabled, packs that into the
 * ExtendedData bytes, and reapplies it when the control is rebuilt. SaveControlState writes an
 * array of string-to-bool dictionaries with binary serialization. LoadControl reads the array back
 * through a binder limited to those dictionary types and walks it in the same positional order.
 * Both methods must keep that layout in step: the toolbar map first, then one tool map per
 * toolbar, then the module map.
 */
using Norrinex.ORMapper.Base;
using Telerik.WebControls;
using RadEditorUtils = Telerik.WebControls.RadEditorUtils;
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace Telerik.Cms
{
  /// <summary>
  /// Mapped to a table in the database since it is neccesary to have a index in the 
  /// database for this table.
  /// </summary>
  [NObject(TableName="sf_EditorOptionsControl")]
	public partial class EditorOptionsControl : WebControlBase
	{
		public EditorOptionsControl(Type type):base(type) { }

		public EditorOptionsControl(Control control):base(control) { }


    public override Control LoadControl(TemplateControl template)
    {
      Control cnt = base.LoadControl(template);

      // Controls other than RadEditor, and empty stored data, come back exactly as the base
      // created them.
      if (cnt is RadEditor && ExtendedData.Length > 0)
      {
        Dictionary<string,bool>[] dics=null;

        using (Stream stream = new MemoryStream(ExtendedData))
        {
          BinaryFormatter formatter = new BinaryFormatter();
          formatter.Binder = new EditorOptionsBinder();
          dics = (Dictionary<string, bool>[])formatter.Deserialize(stream);
        }

        int i=0;
        RadEditor rt = (RadEditor)cnt;
        // The foreach expression is evaluated once, which leaves i at 1. Each toolbar entry then
        // consumes the next tool map, so the pairing relies on the toolbar map enumerating in the
        // order its keys were added when it was saved.
        foreach (KeyValuePair<string, bool> toolbarProps in dics[i++])
        {
          RadEditorUtils.Toolbar toolbar;
          // Unnamed toolbars were saved by position; for example, the key "tlbr$2" parses to index
          // 2.
          if (toolbarProps.Key.StartsWith("tlbr$"))
            toolbar = rt.Toolbars[int.Parse(toolbarProps.Key.Substring(5))];
          else
            toolbar=rt.Toolbars[toolbarProps.Key];
          Dictionary<string, bool> toolProps = dics[i++];
          // The tool map has already been consumed even when the toolbar is not found, which keeps
          // later toolbars aligned with their own maps.
          if (toolbar != null)
          {
            toolbar.IsEnabled = toolbarProps.Value;
            foreach (KeyValuePair<string, bool> toolProp in toolProps)
            {
              RadEditorUtils.Tool tool=toolbar.Tools[toolProp.Key];
              if (tool != null)
                tool.IsEnabled=toolProp.Value;
            }
          }
        }

        // The module map is read only if an entry remains after the toolbar and tool maps.
        if (dics.Length > i)
        {
          Dictionary<string, bool> moduleProps=dics[i++];
          foreach (KeyValuePair<string, bool> moduleProp in moduleProps)
          {
            RadEditorUtils.Module module = rt.Modules[moduleProp.Key];
            if (module != null)
              module.IsEnabled=moduleProp.Value;
          }
        }
      }

      return cnt;
    }

    protected override void  SaveControlState(Control control)
    {
      base.SaveControlState(control);

      if (control is RadEditor)
      {
        int i = 0;
        RadEditor rt = (RadEditor)control;
        // The array has one slot for the toolbar map, one per toolbar and one for modules, so
        // three toolbars give five slots.
        Dictionary<string,bool>[] dics = new Dictionary<string,bool>[rt.Toolbars.Count+2];

        Dictionary<string, bool> toolbars = new Dictionary<string, bool>();
        Dictionary<string, bool> modules = new Dictionary<string, bool>();

        dics[i++] = toolbars;

        foreach (RadEditorUtils.Toolbar toolbar in rt.Toolbars)
        {
          // Dictionary.Add throws on a duplicate key, so two toolbars with the same name, or two
          // tools with the same command name in one toolbar, stop the save.
          string name = string.IsNullOrEmpty(toolbar.Name) ? "tlbr$" + rt.Toolbars.IndexOf(toolbar) : toolbar.Name;
          toolbars.Add(name, toolbar.IsEnabled);

          Dictionary<string, bool> toolbarTools = new Dictionary<string, bool>();
          dics[i++] = toolbarTools;
          // Tools without a command name are left out, so on load they keep whatever state the
          // editor gives them.
          foreach (RadEditorUtils.Tool tool in toolbar.Tools)
            if (!string.IsNullOrEmpty(tool.CommandName))
              toolbarTools.Add(tool.CommandName, tool.IsEnabled);
        }

        foreach (RadEditorUtils.Module module in rt.Modules)
          modules.Add(module.Name, module.IsEnabled);

        dics[i++] = modules;

        using (MemoryStream ms = new MemoryStream())
        {
          BinaryFormatter bFormatter = new BinaryFormatter();
          bFormatter.Serialize(ms, dics);
          ExtendedData = ms.ToArray();
        }
      }
    }

    /// <summary>
    /// Allows only the types that make up the stored editor options.
    /// </summary>
    private sealed class EditorOptionsBinder : SerializationBinder
    {
      public override Type BindToType(string assemblyName, string typeName)
      {
        Type type = Type.GetType(typeName + ", " + assemblyName, false);
        // Type.GetType returns null for an unknown name, which falls through to the exception. A
        // string comparer, which a dictionary carries with it, is admitted only from the core
        // library.
        if (type == typeof(Dictionary<string, bool>[]) || type == typeof(Dictionary<string, bool>)
          || type == typeof(KeyValuePair<string, bool>[]) || type == typeof(KeyValuePair<string, bool>)
          || (type != null && type.Assembly == typeof(object).Assembly && typeof(IEqualityComparer<string>).IsAssignableFrom(type)))
          return type;
        // Throwing here aborts the whole Deserialize call in LoadControl.
        throw new SerializationException("Unexpected type in editor options: " + typeName);
      }
    }
	}
}
