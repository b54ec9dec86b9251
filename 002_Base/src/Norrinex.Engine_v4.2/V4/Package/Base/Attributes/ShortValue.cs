using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using Norrinex.ORMapper.Base.Generator;

namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// ShortAttribute att la bind unu obiect proprietate de tip short.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class ShortValueAttribute : FieldValueAttribute
	{
		/// <summary>
		/// Daca proprietatea poate fi nula
		/// </summary>
		public bool Nullable;


		[Translatable]
		private const string errShortType = "The short property {0}.{1} can bound only to a short field";

		public ShortValueAttribute()
		{
		}

		/// <summary>
		/// A field must be mandatory is not nullable or this calue is not defaulted
		/// </summary>
		public override bool IsMandatory
		{
			get { return !Nullable;}
		}

	#region overrides

		/// <summary>
		/// Persitent store type is short
		/// </summary>
		/// <returns>short</returns>
		public override Type GetPersistType()
		{
			return typeof(short);
		}

		/// <summary>
		/// Verifica atributul ShortValue valid
		/// </summary>
		/// <returns></returns>
		public override Exception Validate()
		{
			Type t = typeof(short);
			Type nt = typeof(short?);

			// Only an exact short or short? property passes. An int property is rejected even when
			// its values would fit.
			if(PropertyType != t && PropertyType != nt)
				return new FendatoException("errShortType", errShortType, this.GetType().Name, PropertyName);
			return null;
		}

		/// <summary>
		/// Intoarce un convertor de tip
		/// </summary>
		public override TypeConverter Converter
		{
			get { return new ShortFieldConverter(this);}
		}

		/// <summary>
		/// Intoarce un comparator de proprietati
		/// </summary>
		public override IComparer Comparer
		{
			get { return new ShortComparer(this);}
		}

		public override PropertyGenerator PropertyGenerator()
		{
			return new PropertyGenVT( this, typeof(Int16), Nullable);
		}

		/// <summary>
		/// convert nullable property to object for DS
		/// </summary>
		/// <param name="val">value</param>
		/// <returns>null or value</returns>
		public static object ValueToDS(Int16? val)
		{
			if(val.HasValue) return val.Value;
			return null;
		}

		/// <summary>
		/// Convert not-nullable property to object for DS
		/// </summary>
		/// <param name="val">value object</param>
		/// <returns>value</returns>
		public static object ValueToDS(Int16 val)
		{
			return val;
		}

		/// <summary>
		/// converteste din DS in value
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static Int16 ValueFromDS(object val)
		{
			if(val == null) return 0;
			// A boxed int must be unboxed as int first. The narrowing cast keeps only the low 16
			// bits in an unchecked context, so 40000 becomes -25536.
			if(val is Int32) return (Int16)(int)val;
			// Convert.ToInt16 rounds to the nearest even value (2.5 becomes 2) and throws
			// OverflowException outside -32768 to 32767.
			if(val is Decimal) return Convert.ToInt16((decimal) val);
			// Any other value must be an exact boxed short.
			return (Int16)val;
		}

		/// <summary>
		/// converteste din DS in Nullable value
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static Int16? NullableValueFromDS(object val)
		{
			// Null is checked here because ValueFromDS maps null to 0.
			if(val == null) return null;
			return ValueFromDS(val);
		}
	#endregion

		/// <summary>
		/// Convertor de proprietati pentru short
		/// </summary>
		public class ShortFieldConverter : Int16Converter
		{
			private ShortValueAttribute fvAttr;

			public ShortFieldConverter(ShortValueAttribute attribute)
			{
				fvAttr = attribute;
			}

			public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object convValue, Type destinationType)
			{
				if(destinationType == typeof(string))
				{
					if(this.fvAttr.Nullable)
					{
						short? iVal = (short?)convValue;
						if(iVal == null) return "";
						return iVal.Value.ToString();
					}	
					return convValue.ToString();
				}
				return base.ConvertTo (context, culture, convValue, destinationType);
			}

			public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object convValue)
			{
				// Blank text becomes null only for nullable bindings. Other text is parsed by
				// short.Parse with the current culture, and mandatory bindings use Int16Converter.
				if(!(fvAttr.IsMandatory) && convValue is string)
				{
					string sVal = ((string)convValue).Trim();
					if(sVal.Length == 0) return default(short?);
					return short.Parse(sVal);
				}
				return base.ConvertFrom (context, culture, convValue);
			}
		}

		/// <summary>
		/// Comparator for short property
		/// </summary>
		public class ShortComparer : PropertyComparer
		{
			public ShortComparer(ShortValueAttribute attr) : base(attr) {}

			public override int Compare (object x, object y)
			{
				short? v1 = (short?) this.Descriptor.GetValue(x);
				short? v2 = (short?) this.Descriptor.GetValue(y);
				// Nullable.Compare puts null before any value and treats two nulls as equal.
				return System.Nullable.Compare(v1, v2);
			}
		}

		
	}
}
