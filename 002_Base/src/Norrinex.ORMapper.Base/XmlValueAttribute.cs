/*
 * Marks a string property whose persist type is XmlReader; the static conversions pass the string
 * through unchanged. Its generator takes load code from PropertyGen, which calls ValueFromDS, but
 * replaces save. The replacement passes the raw _fld and _org fields and declares typeof(string)
 * instead of calling ValueToDS and using the persist type.
 */
using System;
using System.CodeDom;
using System.Xml;

using Norrinex.ORMapper.Base.FieldValueTypes;
using Norrinex.ORMapper.Base.Generator;

namespace Norrinex.ORMapper.Base
{

	/// <summary>
	/// This FieldValue is used with property of <see cref="string"/> type that are persisted using <see cref="System.Xml.XmlReader"/> type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	public class XmlValueAttribute : FieldValueAttribute
	{
		public XmlValueAttribute() { }

		public override Type GetPersistType() {
			return typeof (XmlReader);
		}

		/// <summary>
		/// An XML property is never reported as mandatory.
		/// </summary>
		public override bool IsMandatory { get { return false; } }

		#region FieldValueAttribute's abstracts

		public override PropertyGenerator PropertyGenerator()
		{
			return new PropertyGenXmlValue(this);
		}
		#endregion FieldValueAttribute's abstracts


		#region ValutToDS - No convert!
		public static object ValueToDS(string val) {
			return val;
		}

		public static string ValueFromDS(object val) {
			// A null stored value stays null; a non-string value throws InvalidCastException.
			return (string) val;
		}
		#endregion ValutToDS - No convert!
       

		#region TYPE TO CODE Property Generator
		public class PropertyGenXmlValue : PropertyGen
		{
			#region PropietyGenerator class

			public PropertyGenXmlValue(XmlValueAttribute xmlAttr) : base (xmlAttr, typeof(string)) {
			}

			public override void InitializePhase(GeneratorPhase phase, IGenerateReport report)
			{
				// Handling save here and returning skips PropertyGen's save, which would wrap the
				// values in ValueToDS and declare XmlReader as the type.
				if (phase is DefineViewSave) 
				{
					this.GenSaveProperty((DefineViewSave) phase);
					return;
				}

				// Called base to allow commands and verify method to be done
				base.InitializePhase (phase, report);

			}
			/// <summary>
			/// This method hides PropertyGen.GenSaveProperty; the call in InitializePhase binds to
			/// this one because it is made from this class.
			/// </summary>
			protected void GenSaveProperty(DefineViewSave dvs)
			{
				CodeVariableReferenceExpression serInfo = new CodeVariableReferenceExpression("serInfo");
				CodeMethodInvokeExpression mie = new CodeMethodInvokeExpression(serInfo, "SetValue",
					new CodePrimitiveExpression(MakeExternalName()), 
					new CodeThisReferenceExpression(),
					new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), MakeName("_fld")),
					new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), 
					dvs.IsClass ? MakeName("_org") : MakeName("_fld")), 
					new CodeTypeOfExpression(typeof(string))
					);
				dvs.SaveMethod.Statements.Add(new CodeExpressionStatement(mie));
			}


		#endregion PropietyGenerator class
		}
        
		#endregion TYPE TO CODE Property Generator
	}
}
