/*
 * Provides a field attribute whose values are persisted as XML text. A subclass names the
 * in-memory type through UnserializedType. The static ConvertToXml and ConvertFromXml translate
 * between object and string with XmlSerializer, and the nested PropertyGenXml emits load and save
 * code that calls those converters through the concrete attribute type. Generated code reads and
 * writes the current field (_fld) and the original field (_org) through a variable named serInfo.
 * DefineViewLoad and DefineViewSave phases are handled here, and any other phase goes to the base
 * PropertyGenerator.
 */
namespace Norrinex.ORMapper.Base
{
	using System;
	using System.IO;
	using System.Xml;
	using Norrinex.ORMapper.Base.Generator;
	using System.Xml.Serialization;



	public abstract class XmlSerializedValueAttribute: FieldValueAttribute
	{
		public XmlSerializedValueAttribute(): base()
		{
		}	// XmlSerializedValueAttribute

		/// <summary>
		/// The persist type is passed as typeof(XmlReader) as the last argument of the generated
		/// SetValue call.
		/// </summary>
		public override Type GetPersistType()
		{
			return typeof( XmlReader );
		}	// GetPersistType

		public override bool IsMandatory
		{
			get
			{
				return false;
			}
		}	// IsMandatory

		/// <summary>
		/// The unserialized type becomes the type of the generated property and of its default
		/// value.
		/// </summary>
		public override PropertyGenerator PropertyGenerator()
		{
			return new PropertyGenXml( this, UnserializedType );
		}	// PropertyGenerator

		/// <summary>
		/// A null value stays null; otherwise a new serializer is built for the given type on each
		/// call, and the XML is written to a string.
		/// </summary>
		public static string ConvertToXml( object val, Type unserializedType )
		{
			if ( val == null )
			{
				return null;
			}	// if

			StringWriter xml = new StringWriter();
			XmlSerializer xs = new XmlSerializer( unserializedType );

			xs.Serialize( xml, val );

			return xml.ToString();
		}	// ConvertToXml

		/// <summary>
		/// The value is cast to string, so a non-string throws, and a null value makes the
		/// StringReader throw; the generated load code checks for null before calling this method.
		/// </summary>
		public static object ConvertFromXml( object val, Type unserializedType )
		{
			XmlSerializer	xs = new XmlSerializer( unserializedType );
			StringReader	xml = new StringReader( (string) val );
			XmlReaderSettings	settings = new XmlReaderSettings();

			// Input that contains a DTD raises an XmlException, and with no resolver no external
			// resources are fetched.
			settings.DtdProcessing = DtdProcessing.Prohibit;
			settings.XmlResolver = null;

			using ( XmlReader reader = XmlReader.Create( xml, settings ) )
			{
				return xs.Deserialize( reader );
			}	// using
		}	// ConvertFromXml

		public abstract Type UnserializedType
		{
			get;
		}	// UnserializedType



		public class PropertyGenXml: Norrinex.ORMapper.Base.Generator.PropertyGenerator
		{
			/// <summary>
			/// The type is kept as a CodeTypeReference for the default(T) expression in the load
			/// code.
			/// </summary>
			public PropertyGenXml( FieldValueAttribute faAttr, Type propertyType ): base( faAttr )
			{
				this.propertyType2 = new System.CodeDom.CodeTypeReference( propertyType );
			}	// PropertyGenXml

			public override void InitializePhase
			(
				Norrinex.ORMapper.Base.Generator.GeneratorPhase phase,
				Norrinex.ORMapper.Base.Generator.IGenerateReport report
			)
			{
				if ( phase is Norrinex.ORMapper.Base.Generator.DefineViewLoad )
				{
					GenLoadProperty( (Norrinex.ORMapper.Base.Generator.DefineViewLoad) phase );
					return;
				}	// if

				if ( phase is Norrinex.ORMapper.Base.Generator.DefineViewSave )
				{
					GenSaveProperty( (Norrinex.ORMapper.Base.Generator.DefineViewSave) phase );
					return;
				}	// if

				base.InitializePhase( phase, report );
			}	// InitializePhase

			protected void GenLoadProperty( Generator.DefineViewLoad dvl )
			{
				// Adds the statement for the current value first and then the one for the original
				// value; each is an independent if/else statement.
				dvl.LoadMethod.Statements.Add( MakeLoad( false ) );
				dvl.LoadMethod.Statements.Add( MakeLoad( true ) );
			}	// GenLoadProperty

			/// <summary>
			/// Emits: if (serInfo.GetValue(name, fOriginal) == null) this.field = default(T); else
			/// this.field = (T)Attr.ConvertFromXml(serInfo.GetValue(name, fOriginal), typeof(T)).
			/// When the value is present, the generated code calls GetValue twice, and fOriginal
			/// picks the _org or _fld suffix.
			/// </summary>
			private System.CodeDom.CodeStatement MakeLoad( bool fOriginal )
			{
				System.CodeDom.CodeVariableReferenceExpression	serInfo = new System.CodeDom.CodeVariableReferenceExpression( "serInfo" );
				Type	unserType = ( (XmlSerializedValueAttribute) this.fvAttr).UnserializedType;
				System.CodeDom.CodeConditionStatement			ifNull;

				ifNull = new System.CodeDom.CodeConditionStatement();

				ifNull.Condition = new System.CodeDom.CodeBinaryOperatorExpression
				(
					new System.CodeDom.CodeMethodInvokeExpression
					(
						serInfo,
						"GetValue",
						new System.CodeDom.CodePrimitiveExpression( MakeExternalName() ),
						new System.CodeDom.CodePrimitiveExpression( fOriginal )
					),
					System.CodeDom.CodeBinaryOperatorType.IdentityEquality,
					new System.CodeDom.CodePrimitiveExpression( null )
				);

				ifNull.TrueStatements.Add
				(
					new System.CodeDom.CodeAssignStatement
					(
						new System.CodeDom.CodeFieldReferenceExpression
						(
							new System.CodeDom.CodeThisReferenceExpression(),
							MakeName( fOriginal ? "_org" : "_fld" )
						),
						new System.CodeDom.CodeDefaultValueExpression( this.propertyType2 )
					)
				);
				
				System.CodeDom.CodeAssignStatement	assignVal;
				
				assignVal = new System.CodeDom.CodeAssignStatement();

				assignVal.Left = new System.CodeDom.CodeFieldReferenceExpression
				(
					new System.CodeDom.CodeThisReferenceExpression(),
					MakeName( fOriginal ? "_org" : "_fld" )
				);

				// The converter is called through the concrete attribute type, so the generated
				// code refers to the subclass name, which inherits the static method.
				assignVal.Right = new System.CodeDom.CodeCastExpression
				(
					unserType,
					new System.CodeDom.CodeMethodInvokeExpression
					(
						new System.CodeDom.CodeTypeReferenceExpression( this.fvAttr.GetType() ),
						"ConvertFromXml",
						new System.CodeDom.CodeMethodInvokeExpression
						(
							serInfo,
							"GetValue",
							new System.CodeDom.CodePrimitiveExpression( MakeExternalName() ),
							new System.CodeDom.CodePrimitiveExpression( fOriginal )
						),
						new System.CodeDom.CodeTypeOfExpression( unserType )
					)
				);

				ifNull.FalseStatements.Add( assignVal );

				return ifNull;
			}	// MakeLoad

			/// <summary>
			/// Emits serInfo.SetValue(name, this, ConvertToXml(this._fld), ConvertToXml(IsClass ?
			/// this._org : this._fld), typeof(XmlReader)); when IsClass is false, both XML values
			/// come from the current field.
			/// </summary>
			protected void GenSaveProperty( Generator.DefineViewSave dvs )
			{
				System.CodeDom.CodeVariableReferenceExpression	serInfo = new System.CodeDom.CodeVariableReferenceExpression("serInfo");
				System.CodeDom.CodeMethodInvokeExpression		setExp;
				Type	unserType = ( (XmlSerializedValueAttribute) this.fvAttr).UnserializedType;
				
				setExp = new System.CodeDom.CodeMethodInvokeExpression
				(
					serInfo,
					"SetValue",
					new System.CodeDom.CodePrimitiveExpression( MakeExternalName() ),
					new System.CodeDom.CodeThisReferenceExpression(),
					new System.CodeDom.CodeMethodInvokeExpression
					(
						new System.CodeDom.CodeTypeReferenceExpression( this.fvAttr.GetType() ),
						"ConvertToXml",
						new System.CodeDom.CodeFieldReferenceExpression
						(
							new System.CodeDom.CodeThisReferenceExpression(),
							MakeName( "_fld" )
						),
						new System.CodeDom.CodeTypeOfExpression( unserType )
					),
					new System.CodeDom.CodeMethodInvokeExpression
					(
						new System.CodeDom.CodeTypeReferenceExpression( this.fvAttr.GetType() ),
						"ConvertToXml",
						new System.CodeDom.CodeFieldReferenceExpression
						(
							new System.CodeDom.CodeThisReferenceExpression(),
							dvs.IsClass ? MakeName( "_org" ) : MakeName( "_fld" )
						),
						new System.CodeDom.CodeTypeOfExpression( unserType )
					),
					new System.CodeDom.CodeTypeOfExpression( this.fvAttr.GetPersistType() )
				);
				dvs.SaveMethod.Statements.Add( new System.CodeDom.CodeExpressionStatement( setExp ) );
			}	// GenSaveProperty
		}	// class PropertyGenXml
	}	// class XmlSerializedValueAttribute
}	// namespace Norrinex.ORMapper.Base
