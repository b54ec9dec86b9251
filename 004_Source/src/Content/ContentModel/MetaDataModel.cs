using System;
using Telerik.Cms.Engine.Resources;

namespace Telerik.Cms.Engine
{
	///<exclude/>
	/// <summary>
	/// Metadata fields 
	/// </summary>
	public struct MetaInfo : IMetaInfo
	{
		private MetaValueTypes type;
		private string key;
		private bool visible;
		private bool sortable;
		private bool searchable;
		private bool mandatory;
		private object defaultValue;

		/// <summary>
		/// Construct a Metainfo.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="type"></param>
		public MetaInfo(string key, MetaValueTypes type) : this(key, type, true, true, true, true, null)
		{ }

		/// <summary>
		/// Full constructor
		/// </summary>
		/// <param name="key"></param>
		/// <param name="type"></param>
		/// <param name="visible"></param>
		/// <param name="searchable"></param>
		/// <param name="sortable"></param>
		/// <param name="mandatory">If a property has no data is still should handle it - as an empty column or something</param>
		/// <param name="defaultValue">Must be a valid instance of the types described as above else an exception is raised.</param>
		/// <example>
		/// Construct this way </p>
		/// MetaInfo(key, MetaValueTypes.ShortText, true, true, true, true, (object)"Default") 
		/// </p>
		/// to avoid overload conflicts.
		/// </example>
		public MetaInfo(string key, MetaValueTypes type, bool visible, bool searchable, bool sortable, bool mandatory, object defaultValue)
		{
			this.key = key;
			this.type = type;
			this.visible = visible;
			this.searchable = searchable;
			this.sortable = sortable;
			this.mandatory = mandatory;
			this.defaultValue = null;
		
			if (defaultValue != null)
			{
				//default value is set to the right type
				switch(type)
				{
					case MetaValueTypes.ShortText:
					case MetaValueTypes.LongText:
						/// validate default value is string
						if(defaultValue != null && !(defaultValue is string))
							throw new InvalidCastException(string.Format(Messages.InvalidDefaultValue, key, "string"));
						this.defaultValue = defaultValue;
						break;
					case MetaValueTypes.Boolean:
						if (defaultValue is bool)
							this.defaultValue = defaultValue;
						else if (defaultValue is string)
						{
							string str = (string)defaultValue;
							if (!string.IsNullOrEmpty(str))
								this.defaultValue = bool.Parse(str);
						}
						else if (defaultValue != null)
						{
							throw new InvalidCastException(string.Format(Messages.InvalidDefaultValue, key, "bool"));
						}
						break;
					case MetaValueTypes.DateTime:
						if (defaultValue is DateTime)
							this.defaultValue = defaultValue;
						else if (defaultValue is string)
						{
							string str = (string)defaultValue;
							if (!string.IsNullOrEmpty(str))
								this.defaultValue = DateTime.Parse(str);
						}
						else if (defaultValue != null)
						{
							throw new InvalidCastException(string.Format(Messages.InvalidDefaultValue, key, "DateTime"));
						}
						break;
					case MetaValueTypes.FloatingPoint:
						if (defaultValue is double || defaultValue is float)
							this.defaultValue = defaultValue;
						else if (defaultValue is string)
						{
							string str = (string)defaultValue;
							if (!string.IsNullOrEmpty(str))
								this.defaultValue = double.Parse(str);
						}
						else if (defaultValue != null)
						{
							throw new InvalidCastException(string.Format(Messages.InvalidDefaultValue, key, "Single or double"));
						}
						break;
					case MetaValueTypes.Integer:
						if (defaultValue is byte || defaultValue is short || defaultValue is int || defaultValue is long)
							this.defaultValue = defaultValue;
						else if (defaultValue is string)
						{
							string str = (string) defaultValue;
							if (!string.IsNullOrEmpty(str))
								this.defaultValue = long.Parse(str);
						}
						else if (defaultValue != null)
						{
							throw new InvalidCastException(string.Format(Messages.InvalidDefaultValue, key, "byte, short, int or long"));
						}
						break;
					default:
						this.defaultValue = defaultValue;
						break;
				}
			}
		}

		/// <summary>
		/// Data type of field.
		/// </summary>
		public MetaValueTypes ValueType
		{
			get{return type;}
		}

		/// <summary>
		/// Field name/key.
		/// </summary>
		public string Key
		{
			get{return key;}
		}

		/// <summary>
		/// Vsiual name of field.
		/// </summary>
		public string Caption
		{
			get { return Key.Replace('_', ' '); }
		}

		/// <summary>
		/// True if the field should be visible in a grid or another data view.
		/// </summary>
		public bool Visible
		{
			get { return visible; }
		}

		/// <summary>
		/// True if the field could be used to sort the data.
		/// </summary>
		public bool Sortable
		{
			get { return sortable; }
		}

		/// <summary>
		/// True if the field could be used to search the data.
		/// </summary>
		public bool Searchable
		{
			get { return searchable; }
		}

		/// <summary>
		/// True if the field is required - this is when the value cannot be null.
		/// </summary>
		public bool Mandatory
		{
			get { return mandatory; }
		}

		/// <summary>
		/// Default value for for this field.
		/// </summary>
		public object DefaultValue
		{
			get { return defaultValue; }
		}
	}
}
