namespace Telerik.FileManager

{
	using System.Configuration;

	/// <summary>
	/// Represents a collection of <see cref="SystemAccountSettings"/>.
	/// </summary>
	[ConfigurationCollection(typeof(SystemAccountSettings))]
	public sealed class SystemAccountSettingsCollection : ConfigurationElementCollection
	{
		#region Constructors

		public SystemAccountSettingsCollection()
		{
		}

		#endregion

		#region	Properties

		/// <summary>
		/// Gets the <see cref="SystemAccountSettings"/> at a specified index.
		/// </summary>
		public SystemAccountSettings this[int index]
		{
			get
			{
				return (SystemAccountSettings)BaseGet(index);
			}

			set
			{
				if (BaseGet(index) != null)
				{
					BaseRemoveAt(index);
				}

				BaseAdd(index, value);
			}
		}

		/// <summary>
		/// Gets the <see cref="SystemAccountSettings"/> with a specified key.
		/// </summary>
		public new SystemAccountSettings this[string key]
		{
			get
			{
				return (SystemAccountSettings)BaseGet(key);
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Adds the specified settings to the collection.
		/// </summary>
		public void Add(SystemAccountSettings systemAccountSettings)
		{
			BaseAdd(systemAccountSettings);
		}

		/// <summary>
		/// Clears this instance.
		/// </summary>
		public void Clear()
		{
			BaseClear();
		}

		/// <summary>
		/// Creates a new element.
		/// </summary>
		protected override ConfigurationElement CreateNewElement()
		{
			return new SystemAccountSettings();
		}

		/// <summary>
		/// Gets a key representing the system account settings.
		/// </summary>
		/// <param name="element">Element.</param>
		/// <returns>Returns the name of the system account settings element.</returns>
		protected override object GetElementKey(ConfigurationElement element)
		{
			return ((SystemAccountSettings)element).Name;
		}

		/// <summary>
		/// Removes the system account settings with the specified name from the collection.
		/// </summary>
		/// <param name="name">The name of the settings to remove.</param>
		public void Remove(string name)
		{
			BaseRemove(name);
		}

		#endregion
	}
}
