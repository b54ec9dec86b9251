/*
 * Marks a DateTime property for the mapper and supplies its code generator, the type converter for
 * editing, the comparer and the value conversions for storage. Throughout, a DateTime with zero
 * ticks stands for "no value". ValueToDS stores it as null, ValueFromDS turns null back into a
 * zero-tick DateTime, the converter shows it as an empty string and parses an empty string back
 * into it, and the generated mandatory check throws on it.
 */
using System;
using System.ComponentModel;
using System.CodeDom;
using System.Globalization;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Base.Generator;
namespace Norrinex.ORMapper.Base
{
    /// <summary>
    /// DateTime property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DateValueAttribute : FieldValueAttribute
    {
        /// <summary>
        /// {0} is filled with the property name and {1} with the attribute's type name.
        /// </summary>
        [Translatable]
        const string errDateTimeType="DateValueAttribute can be only used with DateTime property. Error in property {0} type {1}";

        /// <summary>
        /// Display format.
        /// </summary>
        public string Format;

        /// <summary>
        /// Property is mandatory.
        /// </summary>
        public bool Mandatory;

        /// <summary>
        /// Create DateTime property
        /// </summary>
        public DateValueAttribute()
        {
        }

        public override bool IsMandatory
        {
            get
            {
                return Mandatory;
            }
        }

        #region Generator
        public override PropertyGenerator PropertyGenerator()
        {
            return new DateGenerator(this);
        }

        public override Type GetPersistType()
        {
            return typeof(DateTime);
        }

        public override Exception Validate()
        {
            Type dtType = typeof(DateTime);
            // A mismatch is returned rather than thrown; a null return means the property type is
            // exactly DateTime.
            if(PropertyType != dtType)
            {
                return new FendatoException("errDateTimeType",errDateTimeType, PropertyName,this.GetType().Name);
            }
            return null;
        }
        #endregion

        #region Editor

        public override TypeConverter Converter
        {
            get
            {
                return new DateFieldConverter(this);
            }
        }
        public override IComparer Comparer
        {
            get
            {
                return new DateComparer(this);
            }
        }

        public override PropertyDescriptor BindablePropertyDescriptor(IBindingSupport bs)
        {
            return new BoundStringPropertyDescriptor(bs,this);
        }
        #endregion

        
        #region ValueConversion

		/// <summary>
		/// A zero-tick value, the same as new DateTime(), is stored as null, and any other value is
		/// stored as it is.
		/// </summary>
		public static object ValueToDS(DateTime val)
		{
			if(val.Ticks==0)
				return null;
			else
				return val;
		}

		public static DateTime ValueFromDS(object val)
		{			
			// A null from storage becomes new DateTime(), which has zero ticks, so a round trip
			// through ValueToDS and ValueFromDS gives back the same empty value.
			if(val==null)
				return new DateTime();
			else
				return (DateTime)val;
		}
				
		#endregion

        #region Generator
        protected class DateGenerator : PropertyGenVT
		{			
			protected DateValueAttribute daAttr;

			public DateGenerator(DateValueAttribute daAttr)
                : base(daAttr,typeof(DateTime),false)
			{
				this.daAttr = daAttr;
			}

			public override void InitializePhase(GeneratorPhase phase, IGenerateReport report)
			{
				// Verification code is added, and then the phase still goes to the base class,
				// which handles load and save.
				if(phase is DefineVerifyValues)
					GenVerifyData((DefineVerifyValues)phase);
				
				base.InitializePhase (phase,report);
			}

			/// <summary>
			/// Сгенерировать код проверки обязательного значения
			/// </summary>
			protected void GenVerifyData(DefineVerifyValues dvv)
			{
				// When the value is not mandatory, the verify method gets no statement for this
				// property.
				if(!daAttr.IsMandatory)
					return;

				CodeConditionStatement st = new CodeConditionStatement();
				// Emits if (this.Name.Ticks == 0) throw new MandatoryException("Name"), which
				// reads the value through the public property rather than through the field.
				st.Condition = new CodeBinaryOperatorExpression(
					new CodePropertyReferenceExpression(new CodePropertyReferenceExpression(new CodeThisReferenceExpression(),MakeName(null)),"Ticks"),
					CodeBinaryOperatorType.ValueEquality,
					new CodePrimitiveExpression(0));
				st.TrueStatements.Add(new CodeThrowExceptionStatement(
				  new CodeObjectCreateExpression(typeof(MandatoryException),new CodePrimitiveExpression(MakeName(null)))));

				dvv.VerifyMethod.Statements.Add(st);
			}

            public override CodeTypeReference KeyType()
            {
                return GetPropertyReference();
            }
		}
        #endregion

        #region Editor Plugins
        /// <summary>
        /// Field editor.
        /// </summary>
        public class DateFieldConverter : DateTimeConverter
		{
			private DateValueAttribute dtAttr;
			protected internal DateFieldConverter(DateValueAttribute attribute)
			{
				this.dtAttr = attribute;
			}


			public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture , object convValue)
			{
				if(convValue is string)
				{
					string val = ((string)convValue).Trim();
					// Blank or whitespace-only input becomes the zero-tick "no value" date.
					if(val.Length==0)
						return new DateTime(0);
					if(dtAttr.Format!=null)
					{
						DateTime res = new DateTime();
						try
						{							
							// Parses exactly against Format with the supplied culture first; if
							// that throws, DateTime.Parse retries without the format.
							res = DateTime.ParseExact(val,dtAttr.Format,culture);
						}
						catch(Exception)
						{
							res = DateTime.Parse(val);
						}
						return res;
					}
					else
						return DateTime.Parse(val);
				}
				// Anything that is not a string falls back to the standard DateTimeConverter
				// behaviour.
				return base.ConvertFrom (context,culture,convValue);
			}
			
			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture,object convValue, Type destinationType)
			{
				if(destinationType==typeof(string))
				{
					// The value is assumed to be a DateTime, and a zero-tick value is shown as an
					// empty string, which ConvertFrom turns back into the same value.
					DateTime dt = (DateTime) convValue;
					if(dt.Ticks==0)
						return "";
					if(dtAttr.Format!=null)					
						return dt.ToString(dtAttr.Format);
					else
						return dt.ToString();
				}
				return base.ConvertTo (context,culture,convValue,destinationType);
			}
		}

		/// <summary>
		/// Comparer for filed value.
		/// </summary>
		public class DateComparer : PropertyComparer
		{
			public DateComparer(FieldValueAttribute attr) : base(attr)
			{
			}

			public override int Compare(object x, object y)
			{
				// Compares the underlying DateTime values chronologically rather than their text,
				// unlike the base string comparison.
				DateTime dtx = (DateTime)this.Descriptor.GetValue(x);
				DateTime dty = (DateTime)this.Descriptor.GetValue(y);
				return dtx.CompareTo(dty);
			}
		}
        #endregion
    }
}
