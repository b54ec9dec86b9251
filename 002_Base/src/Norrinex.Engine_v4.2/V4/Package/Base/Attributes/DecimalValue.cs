using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using System.Data.Common;
using Norrinex.ORMapper.Base.Generator;

namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// DecimalAttribute att la bind unu obiect proprietate daunumar cu zecimale. Folosit in 
	/// formate si numar.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class DecimalValueAttribute : FieldValueAttribute
	{
		/// <summary>
		/// Numarul de zecimale (ex 1.111 => 3)
		/// </summary>
		public int		Scale;
		/// <summary>
		/// Daca proprietatea poate fi nula
		/// </summary>
		public bool Nullable;
		/// <summary>
		/// Precizie: numarul total de cifre
		/// </summary>
		public int		Precision;

		[Translatable]
		private const string errDecimalType = "The decimal property {0}.{1} can be bound only to a decimal field";

		public DecimalValueAttribute()
		{
		}

		/// <summary>
		/// A field must be mandatory is not nullable or this calue is not defaulted
		/// </summary>
		public override bool IsMandatory
		{
			get { return !Nullable;}
		}

		/// <summary>
		/// Persitent store type is decimal
		/// </summary>
		/// <returns>decimal</returns>
		public override Type GetPersistType()
		{
			return typeof(Decimal);
		}

		/// <summary>
		/// Verifica atributul DecimalValue valid
		/// </summary>
		/// <returns></returns>
		public override Exception Validate()
		{
			Type t = typeof(Decimal);
			Type nt = typeof(Decimal?);

			// Only an exact decimal or decimal? property passes. Any other numeric type is
			// rejected, even one that would convert without loss.
			if(PropertyType != t && PropertyType != nt)
				return new FendatoException("errDecimalType", errDecimalType, GetType().Name, PropertyName);
			// Precision is 0 when the attribute leaves it unset, so every decimal binding must
			// give it explicitly. Scale may stay 0.
			if(Precision == 0)
				return new FendatoException(FieldValue_Errors.SR.errNoPrecision);
			return null;
		}

		/// <summary>
		/// Intoarce modul cum va fi legata proprietatea de un control cu BusinessBindingSource
		/// </summary>
		/// <param name="bs">binding source asocciation</param>
		/// <returns>un BoundStringPropertyDescriptor</returns>
		public override PropertyDescriptor BindablePropertyDescriptor(IBindingSupport bs)
		{
			return new BoundStringPropertyDescriptor(bs, this);
		}

		/// <summary>
		/// Intoarce un convertor de tip
		/// </summary>
		public override TypeConverter Converter
		{
			get { return new DecimalFieldConverter(this);}
		}

		/// <summary>
		/// Intoarce un comparator de proprietati
		/// </summary>
		public override IComparer Comparer
		{
			get { return new DecimalComparer(this);}
		}

		protected override void WriteExtraAttributes(XmlElement classElement, XmlElement propertyElement, Type boundToClass, FieldValueAttribute boundToProperty, bool fHistory)
		{
			WriteXmlStruct.CreateAttribute(propertyElement, "Scale", this.Scale.ToString());
			WriteXmlStruct.CreateAttribute(propertyElement, "Precision", this.Precision.ToString());
		}


		public override PropertyGenerator PropertyGenerator()
		{
			return new PropertyGenVT( this, typeof(decimal), Nullable);
		}

		/// <summary>
		/// convert nullable property to object for DS
		/// </summary>
		/// <param name="val">value</param>
		/// <returns>null or value</returns>
		public static object ValueToDS(decimal? val)
		{
			if(val.HasValue) return val.Value;
			return null;
		}

		/// <summary>
		/// Convert not-nullable property to object for DS
		/// </summary>
		/// <param name="val">value object</param>
		/// <returns>value</returns>
		public static object ValueToDS(decimal val)
		{
			return val;
		}

		/// <summary>
		/// converteste din DS in value
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static decimal ValueFromDS(object val)
		{
			// A null from the store reads as 0. Any other value must already be a boxed decimal,
			// because the unboxing cast accepts no other type.
			if(val == null) return (decimal)0.0;
			return (decimal) val;
		}

		/// <summary>
		/// converteste din DS in Nullable value
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static decimal? NullableValueFromDS(object val)
		{
			// Null is checked here because ValueFromDS would otherwise turn it into 0.
			if(val == null) return null;
			return ValueFromDS(val);
		}

		/// <summary>
		/// Convertor de proprietati pentru decimal
		/// </summary>
		public class DecimalFieldConverter : TypeConverter
		{
			private DecimalValueAttribute dvAttr;

			protected internal DecimalFieldConverter(DecimalValueAttribute attribute)
			{
				this.dvAttr	= attribute;
			}

			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				if(sourceType == typeof(string)) return true;
				return base.CanConvertFrom (context, sourceType);
			}

			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			{
				if(destinationType == typeof(string)) return true;
				return base.CanConvertTo (context, destinationType);
			}

			public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object convValue, Type destinationType)
			{
				if(destinationType == typeof(string))
				{
					decimal decVal = 0.0M;

					// Nullable bindings hold decimal? values, and a missing value shows as an
					// empty string rather than as zero.
					if(this.dvAttr.Nullable)
					{
						decimal? decValN = (Decimal?)convValue;
						if(decValN == null) return "";
						decVal = decValN.Value;
					}
					else decVal = (decimal)convValue;

					// "F" plus Scale fixes the number of decimals shown. With Scale 2, 3.14159
					// gives "3.14" and 2 gives "2.00". Without a culture, the current culture's
					// separator is used.
					if(culture != null) 
						return decVal.ToString("F" + this.dvAttr.Scale.ToString(), culture.NumberFormat);
					return decVal.ToString("F" + this.dvAttr.Scale.ToString());
				}
				return base.ConvertTo (context, culture, convValue, destinationType);
			}

			public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object convValue)
			{
				if(dvAttr.Nullable)
				{
					// Blank or whitespace-only text becomes null for nullable bindings. Non-blank
					// text without a culture reaches the parse below.
					if(((string)convValue).Trim().Length == 0) return default(decimal?);
					if(culture != null) return decimal.Parse(((string)convValue).Trim(), culture.NumberFormat);
					decimal? decN = decimal.Parse(((string)convValue).Trim());
				}
				
				// Text is trimmed before parsing, and text that is not a number makes
				// decimal.Parse throw FormatException.
				if(culture != null) 
					return decimal.Parse(((string)convValue).Trim(), culture.NumberFormat);
				return decimal.Parse(((string)convValue).Trim());
			}
		}

		/// <summary>
		/// Comparator for decimal property
		/// </summary>
		public class DecimalComparer : PropertyComparer
		{
			public DecimalComparer(FieldValueAttribute attr) : base(attr) {}

			public override int Compare (object x, object y)
			{
				decimal? v1 = (decimal?) this.Descriptor.GetValue(x);
				decimal? v2 = (decimal?) this.Descriptor.GetValue(y);

				// Two nulls compare equal, and a null first value sorts before any number.
				if(v1 == v2) return 0;
				// When only v2 is null, the lifted < yields false and the result is 1, so nulls
				// still sort first.
				if(!v1.HasValue || v1 < v2) return -1;
				return 1;
			}
		}
	}
}
