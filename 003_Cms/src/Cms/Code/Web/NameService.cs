using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;

namespace Telerik.Cms.Hosting
{
	/// <summary>
	/// Names the components of the page editor's <see cref="DesignerHost"/>: a name is the type name
	/// followed by the first number that makes it unique on the page ("GenericContent1"), and a valid
	/// name is a valid control ID.
	/// </summary>
	public class NameService : INameCreationService
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="NameService"/> class.
		/// </summary>
		public NameService()
		{
		}

		/// <summary>
		/// Creates a name for a component of the given type that no component of the container has
		/// (nor any ID the <see cref="DesignerHost"/> knows to be taken on the page).
		/// </summary>
		/// <param name="container">The container the component goes into, or null.</param>
		/// <param name="dataType">The type of the component.</param>
		/// <returns>The new name.</returns>
		public string CreateName(IContainer container, Type dataType)
		{
			if (dataType == null)
				throw new ArgumentNullException("dataType");

			string baseName = dataType.Name;
			int tick = baseName.IndexOf('`');
			if (tick > 0)
				baseName = baseName.Substring(0, tick);
			char[] chars = baseName.ToCharArray();
			for (int i = 0; i < chars.Length; i++)
			{
				if (!char.IsLetterOrDigit(chars[i]) && chars[i] != '_')
					chars[i] = '_';
			}
			baseName = new string(chars);
			if (baseName.Length == 0 || !(char.IsLetter(baseName[0]) || baseName[0] == '_'))
				baseName = "_" + baseName;

			int number = 1;
			string name = baseName + number.ToString(CultureInfo.InvariantCulture);
			while (IsTaken(container, name))
			{
				number++;
				name = baseName + number.ToString(CultureInfo.InvariantCulture);
			}
			return name;
		}

		/// <summary>
		/// Gets a value indicating whether a name is a valid control ID: a letter or an underscore, then
		/// letters, digits or underscores.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns>True when the name is valid.</returns>
		public bool IsValidName(string name)
		{
			if (string.IsNullOrEmpty(name))
				return false;
			if (!char.IsLetter(name[0]) && name[0] != '_')
				return false;
			for (int i = 1; i < name.Length; i++)
			{
				if (!char.IsLetterOrDigit(name[i]) && name[i] != '_')
					return false;
			}
			return true;
		}

		/// <summary>
		/// Throws when a name is not a valid control ID.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <exception cref="ArgumentException">The name is not valid.</exception>
		public void ValidateName(string name)
		{
			if (!IsValidName(name))
				throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "'{0}' is not a valid name: it must start with a letter or an underscore and hold only letters, digits and underscores.", name), "name");
		}

		private static bool IsTaken(IContainer container, string name)
		{
			if (container == null)
				return false;
			DesignerHost host = container as DesignerHost;
			if (host != null && host.ComponentNames.Contains(name))
				return true;
			foreach (IComponent component in container.Components)
			{
				if (component.Site != null && string.Equals(component.Site.Name, name, StringComparison.OrdinalIgnoreCase))
					return true;
			}
			return false;
		}
	}
}
