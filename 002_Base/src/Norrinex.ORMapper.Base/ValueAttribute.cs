using System;
using Norrinex.ORMapper.Base.Generator;

namespace Norrinex.ORMapper.Base
{
	/// <summary>Boolean field definition</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class BooleanValueAttribute : FieldValueAttribute
	{
		/// <summary>Is the value nullable (next to True/False false allowed)</summary>
		public bool Nullable = false;
		/// <summary>Save as Int32</summary>
		public bool AsInteger = false;
		/// <summary>Save as Int16</summary>
		public bool AsShort = false;

		/// <summary>Constructor</summary>
		public BooleanValueAttribute() { }
		/// <summary>Is it a required value, otherwise it is optional</summary>
		public override bool IsMandatory { 
			get { return !Nullable; } 
		}
		/// <summary>Get a persist type</summary>
		public override Type GetPersistType()
		{ 
			// AsInteger is checked first, so when both flags are set the value is stored as Int32.
			if (AsInteger) return typeof(int);
			if (AsShort) return typeof(short);
			return typeof(bool); 
		}
		/// <summary>Validate the type and value</summary>
		public override Exception Validate() { return null; }
		/// <summary>Generate the property</summary>
		public override PropertyGenerator PropertyGenerator() { 
			return new BooleanPropertyGen(this, Nullable);
		}
		/// <summary>Convert a value from DS to external type</summary>
		public static bool ValueFromDS(object val) {
			/// NULLxx
			if (val == null) return false;
			if (val is bool) return (bool)val;
			// Only positive values read as true, so -1 reads as false, not true.
			if (val is short) return (short)val > 0;
			if (val is int) return (int)val > 0;
			if (val is decimal) return (decimal)val > 0M;
			// Any other type, such as long or string, reads as false rather than throwing.
			return false;
		}

		/// <summary>Convert a value from DS to external type</summary>
		public static bool? NullableValueFromDS(object val)
		{
			/// NULLxx
			if (val == null) return null;
			// A non-null value of an unrecognised type becomes false, not null.
			return ValueFromDS(val);
		}		

		/// <summary>Save an object as a integer value</summary>
		public static object SaveAsInt32(bool? value) { 
			// A null value stays null instead of becoming 0.
			if (value.HasValue) return value.Value ? 1 : 0;
			return null;
		}
		/// <summary>Save an object as a integer value</summary>
		public static object SaveAsInt32(bool value) { 
			return value ? 1 : 0;
		}
		/// <summary>Save an object as a integer value</summary>
		public static object SaveAsInt16(bool value) { 
			// The cast makes the boxed value a short instead of an int.
			return (short)(value ? 1 : 0);
		}
		/// <summary>Save an object as a integer value</summary>
		public static object SaveAsInt16(bool? value) { 
			if (value.HasValue) return (short)(value.Value ? 1 : 0);
			return null;
		}
		/// <summary>Save an object as a boolean</summary>
		public static object SaveAsBool(bool value) { return value; }
		/// <summary>Save an object as a boolean</summary>
		public static object SaveAsBool(bool? value) { 
			if (value.HasValue) return value.Value; 
			return null;
		}
	}
}
