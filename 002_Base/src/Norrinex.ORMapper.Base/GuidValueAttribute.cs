/*
 * Marks a Guid property for persistence and hands code generation to PropertyGenGuid along with
 * its AutoGenGUID and Mandatory flags. The static conversions map between Guid values and stored
 * values, treating Guid.Empty and null as the same absent value in both directions.
 */
using System;
using System.CodeDom;
using Norrinex.ORMapper.Base.Generator;

namespace Norrinex.ORMapper.Base
{


	/// <summary>
	/// Descriptor de propiedad GUID.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	public class GuidValueAttribute : FieldValueAttribute
	{
		[Obsolete("Use mandatory flag for GUID. This field have no effect..")]
		public bool Nullable;

		public bool Mandatory;

		public bool AutoGenGUID;

		public GuidValueAttribute() { }

		public override bool IsMandatory { get { return Mandatory; } }

		public override Type GetPersistType() {
			return typeof(Guid);
		}

		public override PropertyGenerator PropertyGenerator()
		{
			return new PropertyGenGuid(this, typeof(Guid), this.AutoGenGUID, this.Mandatory);
		}

		#region ValuesToDS 
		public static object ValueToDS(Guid? val) {
			if (val != null) {
				return (Guid) val;
			} else {
				return null;
			}
		}

		public static object ValueToDS(Guid val) {
			// An unset Guid is stored as null; ValueFromDS turns null back into Guid.Empty.
			if (val == Guid.Empty) {
				return null;
			} else {
				return val;
			}
		}

		public static Guid ValueFromDS(object val) {
			if (val == null) {
				return Guid.Empty;
			} else if (val is string) {
				// String values are parsed by the Guid constructor, which throws FormatException
				// on text that is not a Guid.
				return new Guid((string) val);
			} else {
				// Any other value is unboxed and throws InvalidCastException if it is not a Guid.
				return (Guid) val;
			}
		}

		public static Guid? NullableValueFromDS(object val) {
			if (val == null) {
				return null;
			} else {
				return ValueFromDS(val);
			}
		}
    #endregion ValuesToDS
 
	}
}
