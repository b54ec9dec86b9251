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
	/// IntegerAttribute att la bind unu obiect proprietate de tip integer.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class IntegerValueAttribute : FieldValueAttribute
	{	
		/// <summary>
		/// Daca poate avea valoare nula (int?)
		/// </summary>
		public bool Nullable;

		/// <summary>
		/// For ID field
		/// </summary>
		public bool AutoGenID;

		[Translatable]
		private const string errIntegerType = "The integer property {0}.{1} can be bound only to an integer type field";

		public IntegerValueAttribute()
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
		/// Persitent store type is int
		/// </summary>
		/// <returns>int</returns>
		public override Type GetPersistType()
		{
			return typeof(int);
		}

		/// <summary>
		/// Verifica atributul IntegerAttribute valid
		/// </summary>
		/// <returns></returns>
		public override Exception Validate()
		{
			Type t = typeof(int);
			Type nt = typeof(int?);

			// Only an exact int or int? property passes. An enum property is a distinct type and
			// is rejected even when it is backed by int.
			if(PropertyType != t && PropertyType != nt)
				return new FendatoException("errIntegerType", errIntegerType, this.GetType().Name, PropertyName);
			return null;
		}

		/// <summary>
		/// Intoarce un convertor de tip
		/// </summary>
		public override TypeConverter Converter
		{
			get { return new IntFieldConverter(this);}
		}

		/// <summary>
		/// Intoarce un comparator de proprietati
		/// </summary>
		public override IComparer Comparer
		{
			get { return new IntComparer(this);}
		}

		public override PropertyGenerator PropertyGenerator()
		{
			return new PropertyGenInt( this, typeof(int), Nullable, AutoGenID);
		}

		/// <summary>
		/// convert nullable property to object for DS
		/// </summary>
		/// <param name="val">value</param>
		/// <returns>null or value</returns>
		public static object ValueToDS(int? val)
		{
			if(val.HasValue) return val.Value;
			return null;
		}

		/// <summary>
		/// Convert not-nullable property to object for DS
		/// </summary>
		/// <param name="val">value object</param>
		/// <returns>value</returns>
		public static object ValueToDS(int val)
		{
			return val;
		}

		/// <summary>
		/// converteste din DS in value
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static int ValueFromDS(object val)
		{
			if(val == null) return 0;
			// The decimal branch truncates toward zero, so 3.9 becomes 3 and -3.9 becomes -3. It
			// throws OverflowException outside the int range.
			if(val is Decimal) return (int)((decimal)val);
			// Other types go through Convert, which rounds doubles to the nearest even value (2.5
			// becomes 2, 3.5 becomes 4) and parses strings with the current culture.
			return Convert.ToInt32(val);
		}

		/// <summary>
		/// converteste din DS in Nullable value
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static int? NullableValueFromDS(object val)
		{
			// Null is checked here because ValueFromDS maps null to 0.
			if(val == null) return null;
			return ValueFromDS(val);
		}

	#endregion

		/// <summary>
		/// Convertor de proprietati pentru int
		/// </summary>
		public class IntFieldConverter : Int32Converter
		{
			private IntegerValueAttribute iAttr;

			public IntFieldConverter(IntegerValueAttribute attribute)
			{
				iAttr = attribute;
			}

			public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object convValue, Type destinationType)
			{
				if(destinationType == typeof(string))
				{
					// Nullable bindings hold int? values and show null as an empty string. Both
					// branches ignore the culture argument and format with the current culture.
					if(iAttr.Nullable)
					{
						int? iVal = (int?)convValue;
						if(iVal == null) return "";
						return iVal.Value.ToString();
					}	
					return convValue.ToString();
				}
				return base.ConvertTo (context, culture, convValue, destinationType);
			}

			public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object convValue)
			{
				// Only nullable bindings take this path. Blank text becomes null, and other text
				// is parsed by int.Parse with the current culture, not the culture argument.
				// Mandatory bindings and non-string values go to Int32Converter.
				if(!(iAttr.IsMandatory) && convValue is string)
				{
					string sVal = ((string)convValue).Trim();
					if(sVal.Length == 0) return default(int?);
					return int.Parse(sVal);
				}
				return base.ConvertFrom (context, culture, convValue);
			}
		}

		/// <summary>
		/// Comparator for integer property
		/// </summary>
		public class IntComparer : PropertyComparer
		{
			public IntComparer(IntegerValueAttribute attr) : base(attr) {}

			public override int Compare (object x, object y)
			{
				int? v1 = (int?) this.Descriptor.GetValue(x);
				int? v2 = (int?) this.Descriptor.GetValue(y);
				// Nullable.Compare puts null before any value and treats two nulls as equal.
				return System.Nullable.Compare(v1, v2);
			}
		}
	}


	/// <summary>
	/// LongAttribute att la bind unu obiect proprietate de tip long.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class LongValueAttribute : FieldValueAttribute
	{	
		/// <summary>
		/// Daca poate avea valoare nula (long?)
		/// </summary>
		public bool Nullable;

		public bool AutoGenID;

		[Translatable]
		private const string errLongType = "Long property {0}.{1} can be bound only to a long field";

		public LongValueAttribute()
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
		/// Persitent store type is long
		/// </summary>
		/// <returns>long</returns>
		public override Type GetPersistType()
		{
			return typeof(long);
		}

		/// <summary>
		/// Verifica atributul LongValue valid
		/// </summary>
		/// <returns></returns>
		public override Exception Validate()
		{
			Type t = typeof(long);
			Type nt = typeof(long?);

			if(PropertyType != t && PropertyType != nt)
				return new FendatoException("errLongType", errLongType, this.GetType().Name, PropertyName);
			return null;
		}

		/// <summary>
		/// Intoarce un convertor de tip
		/// </summary>
		public override TypeConverter Converter
		{
			get { return new LongFieldConverter(this);}
		}

		/// <summary>
		/// Intoarce un comparator de proprietati
		/// </summary>
		public override IComparer Comparer
		{
			get { return new LongComparer(this);}
		}

		public override PropertyGenerator PropertyGenerator()
		{
			return new PropertyGenInt( this, typeof(long), Nullable, AutoGenID);
		}

		/// <summary>
		/// convert nullable property to object for DS
		/// </summary>
		/// <param name="val">value</param>
		/// <returns>null or value</returns>
		public static object ValueToDS(long? val)
		{
			if(val.HasValue) return val.Value;
			return null;
		}

		/// <summary>
		/// Convert not-nullable property to object for DS
		/// </summary>
		/// <param name="val">value object</param>
		/// <returns>value</returns>
		public static object ValueToDS(long val)
		{
			return val;
		}

		/// <summary>
		/// converteste din DS in value
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static long ValueFromDS(object val)
		{
			if(val == null) return 0;
			// A boxed int must be unboxed as int before widening. Unboxing it straight to long
			// throws InvalidCastException.
			if(val is Int32) return (int)val;
			// Decimal values are truncated toward zero and throw OverflowException outside the
			// long range.
			if(val is Decimal) return (long) ((decimal)val);
			// Any other value must be an exact boxed long.
			return (long)val;
		}

		/// <summary>
		/// converteste din DS in Nullable value
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static long? NullableValueFromDS(object val)
		{
			if(val == null) return null;
			return ValueFromDS(val);
		}

	#endregion

		/// <summary>
		/// Convertor de proprietati pentru long
		/// </summary>
		public class LongFieldConverter : Int64Converter
		{
			private LongValueAttribute lvAttr;

			public LongFieldConverter(LongValueAttribute attribute)
			{
				lvAttr = attribute;
			}

			public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object convValue, Type destinationType)
			{
				if(destinationType == typeof(string))
				{
					if(lvAttr.Nullable)
					{
						long? iVal = (long?)convValue;
						if(iVal == null) return "";

						// Only the nullable branch honours the culture argument. Non-nullable
						// values below are formatted with the current culture.
						if(culture != null) return iVal.Value.ToString(culture.NumberFormat);
						return iVal.Value.ToString();
					}	
					return convValue.ToString();
				}
				return base.ConvertTo (context, culture, convValue, destinationType);
			}

			public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object convValue)
			{
				// Blank text becomes null only for nullable bindings. Other text is parsed with
				// the current culture, and mandatory bindings use Int64Converter.
				if(!(lvAttr.IsMandatory) && convValue is string)
				{
					string sVal = ((string)convValue).Trim();
					if(sVal.Length == 0) return default(long?);
					return long.Parse(sVal);
				}
				return base.ConvertFrom (context, culture, convValue);
			}
		}

		/// <summary>
		/// Comparator for long property
		/// </summary>
		public class LongComparer : PropertyComparer
		{
			public LongComparer(LongValueAttribute attr) : base(attr) {}

			public override int Compare (object x, object y)
			{
				long? v1 = (long?) this.Descriptor.GetValue(x);
				long? v2 = (long?) this.Descriptor.GetValue(y);
				// If either side is null, Nullable.Compare orders null first. Otherwise the two
				// values are compared directly.
				if(!v1.HasValue || !v2.HasValue) return System.Nullable.Compare(v1, v2);

				if(v1 > v2) return 1;
				if(v1 < v2) return -1;
				return 0;
			}
		}
	}
}
