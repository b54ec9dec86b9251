/*
 * Persistent metadata entry that holds one typed value per key, along with editor settings for
 * that key. Visible, Sortable, Searchable, Mandatory and DefaultValue are read from a meta key
 * description that is looked up lazily through the provider name and Key; fixed defaults apply
 * when none is found. Value reads and writes whichever storage property matches ValueType. Writes
 * check the runtime type and throw InvalidCastException for values that don't fit.
 */
using System;
using Norrinex.ORMapper.Base;
using Telerik.DataAccess.CustomTypes;
using Telerik.Cms.Engine.Resources;

namespace Telerik.Cms.Engine.PersistentObjects
{
	/// <summary>
	/// This is a persistent mapping to a database.
	/// </summary>
	[DataSource]
	[NObject(TableName="sf_CmsContentMetaData")]
	public partial class MetaData : IMetaData, IMetaInfo, IOdbClass, IOdbView
	{
		/// <summary>
		/// Cached description. It stays null while no provider is attached, so the lookup is
		/// retried on every access until one is.
		/// </summary>
		private IMetaInfo info;

		/// <summary>
		/// Is object's editor visible
		/// </summary>
		public bool Visible
		{
			// Without a description, Visible, Sortable and Searchable default to true, Mandatory
			// to false and DefaultValue to null.
			get { if (Info != null) return Info.Visible; return true; }
		}

		/// <summary>
		/// Is object sortable
		/// </summary>
		public bool Sortable
		{
			get { if (Info != null) return Info.Sortable; return true; }
		}

		/// <summary>
		/// Is object searchable
		/// </summary>
		public bool Searchable
		{
			get { if (Info != null) return Info.Searchable; return true; }
		}

		public bool Mandatory
		{
			get { if (Info != null) return Info.Mandatory; return false; }
		}

		public object DefaultValue
		{
			get { if (Info != null) return Info.DefaultValue; return null; }
		}

		public string Caption
		{
			// For example, Key "Release_Date" gives the caption "Release Date".
			get { return Key.Replace('_', ' '); }
		}

		public object Value
		{
			get
			{
				// An unrecognised ValueType reads as null, and the setter ignores it.
				switch (ValueType)
				{
					case MetaValueTypes.ShortText:
						return ShortText;
					case MetaValueTypes.LongText:
						return LongText;
					case MetaValueTypes.DateTime:

						// Writing null stores DateTime.MinValue, whose year is 1, so it reads back
						// here as null.
						if (DateTime.Year < 1753)
							return null;
							
						return DateTime;
					case MetaValueTypes.Integer:
						return IntegerValue;
					case MetaValueTypes.FloatingPoint:
						return FloatValue;
					case MetaValueTypes.Boolean:
						return Boolean;
					case MetaValueTypes.Binary:
						return Binary;
					default:
						return null;
				}
			}

			set
			{
				switch (ValueType)
				{
					case MetaValueTypes.ShortText:
						// A null string is stored as empty, so it reads back as "" rather than
						// null.
						if (value == null)
							ShortText = string.Empty;
						else
							if (value is string == false)
								ThrowCastException(value, "string", "string");
							else
								ShortText = (string)value;
						break;
					case MetaValueTypes.LongText:
						if (value == null)
							LongText = string.Empty;
						else
							if (value is string == false)
								ThrowCastException(value, "string", "string");
							else
								LongText = (string)value;
						break;
					case MetaValueTypes.DateTime:
						if (value != null && value is DateTime == false)
							ThrowCastException(value, "DateTime", "DateTime");
				
						DateTime = (value == null) ? DateTime.MinValue : (DateTime)value;
			
						break;
					case MetaValueTypes.Integer:
						if (value != null && (value is byte == false &&
							value is short == false &&
							value is int == false &&
							value is long == false))
							ThrowCastException(value, "long", "byte, short, int, long");

						// Any integral type is widened to long, so (short)5 is stored as 5L. Null
						// becomes 0.
						IntegerValue = (value == null) ? 0 : Convert.ToInt64(value);
						break;
					case MetaValueTypes.FloatingPoint:
						if (value != null && (value is float == false &&
							value is double == false))
							ThrowCastException(value, "double", "Single, double");

						// A float is widened to double. Null becomes 0.0.
						FloatValue = (value == null) ? 0.0 : Convert.ToDouble(value);
						break;
					case MetaValueTypes.Boolean:
						if (value != null && value is bool == false)
							ThrowCastException(value, "bool", "bool");

						// Null is stored as false.
						Boolean = (value != null && (bool)value);
						break;
					case MetaValueTypes.Binary:
						// There is no null case here: null fails this check and throws, with
						// "null" as its reported type.
						if (value is byte[] == false)
							ThrowCastException(value, "byte[]", "byte[]");

						Binary = (byte[])value;
						break;
				}
			}
		}

		private IMetaInfo Info
		{
            get
            {
                if (info == null)
                    if ((this as IOdbView).Provider != null)
                        info = ContentManager.Providers[(this as IOdbView).Provider.Name].MetaKeys[Key];
				
                return info;
            }
        }

		private void ThrowCastException(object value, string requiredType, string acceptedTypes)
		{
			// The message gets the actual type name, the required type, the Key and the accepted
			// types.
			string currentType = (value == null) ? "null" : value.GetType().FullName;
			throw new InvalidCastException(string.Format(Messages.MetadataFieldInvalidCast, 
				currentType, requiredType, Key, acceptedTypes));
		}
	}
}
