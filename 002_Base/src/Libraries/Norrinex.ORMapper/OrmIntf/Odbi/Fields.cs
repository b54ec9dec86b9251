using System;
using System.ComponentModel;
using Norrinex.ORMapper.Base.Exceptions;
using Norrinex.ORMapper.Base.Generator;
using USR = Norrinex.ORMapper.Base.NNError2;

namespace Norrinex.ORMapper.Base
{
	///----------------------------------------------
	/// Handling enumerations
	///----------------------------------------------
	/// <summary>EnumValueAttribute Attribute</summary>
	///<remarks> Use it for any enum property of ODM class definition.</remarks>
	[AttributeUsage(AttributeTargets.Property)]
	public class EnumValueAttribute : FieldValueAttribute
	{
		/// <summary> In case of sworage DBMS if the value has to be saved as short 16 bit</summary>
		public bool AsShort = false;
		/// <summary>Constructor</summary>
		public EnumValueAttribute() {}

		public override Type GetPersistType()
		{
			if (AsShort) return typeof(short);
			return typeof(int);
		}

		/// <summary>Validation</summary>
		public override Exception Validate() { 
			return null; 
		}
		/// <summary>Validation</summary>
		public override PropertyGenerator PropertyGenerator()
		{ 
			return new Norrinex.ORMapper.CodeGen.EnumPropertyGen(this);
		} 

		/// <summary>Convert a value from the data set</summary>
		public static int ValueFromDS(object val)
		{
			if (val == null) return 0;
			if (val is short) return (short)val;
			if (val is int) return (int)val;
			return 0;
		}

		/// <summary>Override a type converter</summary>
		public override TypeConverter Converter
		{
			get { return new EnumFieldConverter(this); }
		}
		/// <summary>Converter class</summary>
		public class EnumFieldConverter : EnumConverter 
		{
			private EnumValueAttribute enAttr;
			/// <summary>Constructor</summary>
			public EnumFieldConverter(EnumValueAttribute attribute)
				: base(attribute.PropertyType) {
				enAttr = attribute;
			}
		}
	}
}
