/*
 * Builds CodeDOM attribute declarations. A GenAttributeBase wraps one CodeAttributeDeclaration and
 * appends positional or named arguments through the static AddAttribute, which turns a runtime
 * value into a CodeDOM expression chosen by the value's type. GenAttributeCollection then hands
 * each wrapped declaration to a target collection. Named booleans that are false and named numbers
 * that are zero are dropped, so such named values only appear when they differ from zero or false;
 * positional arguments keep them, and a null value adds nothing at all.
 */
namespace Norrinex.ORMapper.Base.Generator
{
	using System;
	using System.CodeDom;


	public class GenAttributeBase
	{
		[Translatable]
		private const string	errAttrValueName = "Attribute {0} does not have the named value {1}";
		private CodeAttributeDeclaration	declaration;

		/// <summary>
		/// The attribute type name is taken as given, and the declaration starts with no arguments.
		/// </summary>
		public GenAttributeBase( string attrTypeName )
		{
			this.declaration = new CodeAttributeDeclaration( attrTypeName );
		}	// GenAttributeBase

		public CodeAttributeDeclaration Declaration 
		{
			get
			{
				return this.declaration;
			}
		}	// Declaration

		public void AddNamedValue( string name, object value )
		{
			AddAttribute( this.declaration, name, value );
		}	// AddNamedValue

		/// <summary>
		/// Passes a null name, so the value becomes a positional argument; the order of these calls
		/// is the order of the constructor arguments in the generated attribute.
		/// </summary>
		public void AddContructorValue( object value )
		{
			AddAttribute( this.declaration, null, value );
		}	// AddContructorValue

		/// <summary>
		/// Types are tested in a fixed order, and the value types are matched exactly, so a boxed
		/// byte, float or decimal matches none of them and reaches the exception at the end.
		/// </summary>
		public static void AddAttribute( CodeAttributeDeclaration cad, string name, object value )
		{
			// A null value adds no argument even when positional, so any later positional argument
			// moves up one place.
			if ( value == null )
			{
				return;
			}	// if

			// boolean constant
			if ( value is bool )
			{
				// A named false is left out, while a positional false is kept because it holds a
				// constructor slot.
				if
				(
					( ( bool )value ) ||
					( name == null )
				)
				{
					if ( name != null )
					{
						cad.Arguments.Add( new CodeAttributeArgument( name, new CodePrimitiveExpression( (bool)value ) ) );
					}	// if
                    else
					{
						cad.Arguments.Add( new CodeAttributeArgument( new CodePrimitiveExpression( (bool)value ) ) );
					}	// else
				}	// if

				return;
			}	// if

			// For example, ("Length", 0) adds nothing, ("Length", 5) adds Length = 5, and (null,
			// 0) adds a positional 0; the long, short and double branches below follow the same
			// rule.
			if ( value is int )
			{
				if
				(
					( ( int )value != 0 )		||
					( name == null )
				)
				{
					if ( name != null )
					{
						cad.Arguments.Add( new CodeAttributeArgument( name, new CodePrimitiveExpression( value ) ) );
					}	// if
					else
					{
						cad.Arguments.Add( new CodeAttributeArgument( new CodePrimitiveExpression( value ) ) );
					}	// else
				}	// if

				return;
			}	// if

			if ( value is long )
			{
				if
				(
					( ( long )value != 0 ) ||
					( name == null )
				)
				{
					if ( name != null )
					{
						cad.Arguments.Add( new CodeAttributeArgument( name, new CodePrimitiveExpression( value ) ) );
					}	// if
					else
					{
						cad.Arguments.Add( new CodeAttributeArgument( new CodePrimitiveExpression( value ) ) );
					}	// else
				}	// if

				return;
			}	// if

			if ( value is short )
			{
				if
				(
					( ( short )value != 0 ) ||
					( name == null )
				)
				{
					if ( name != null )
					{
						cad.Arguments.Add( new CodeAttributeArgument( name, new CodePrimitiveExpression( value ) ) );
					}	// if
					else
					{
						cad.Arguments.Add( new CodeAttributeArgument( new CodePrimitiveExpression( value ) ) );
					}	// else
				}	// if

				return;
			}	// if

			if ( value is double )
			{
				if
				(
					( ( double )value != 0.0 ) ||
					( name == null )
				)
				{
					if ( name != null )
					{
						cad.Arguments.Add( new CodeAttributeArgument( name, new CodePrimitiveExpression( value ) ) );
					}	// if
					else
					{
						cad.Arguments.Add( new CodeAttributeArgument( new CodePrimitiveExpression( value ) ) );
					}	// else
				}	// if

				return;
			}	// if

			if ( value is string )
			{
				// Null was already returned above, so this test is always true and every string is
				// added, the empty string included.
				if
				(
					( value != null ) ||
					( name == null )
				)
				{
					if ( name == null )
					{
						cad.Arguments.Add( new CodeAttributeArgument( new CodePrimitiveExpression( value ) ) );
					}	// if
					else
					{
						cad.Arguments.Add( new CodeAttributeArgument( name, new CodePrimitiveExpression( value ) ) );
					}	// else
				}	// if

				return;
			}	// if

			if ( value.GetType().IsEnum )
			{
				CodeExpression	ex;
				// Enum.ToString joins the member names of a combined flags value with ", ", so for
				// example "Read, Write" becomes Type.Read | Type.Write in the generated code.
				string[]	memberNames = value.ToString().Split( new string[] { ", " }, StringSplitOptions.None );

				ex = new CodeFieldReferenceExpression
				(
					new CodeTypeReferenceExpression
					(
						new CodeTypeReference
						(
							value.GetType()
						)
					),
					memberNames[ 0 ]
				);

				for ( int i = 1; i < memberNames.Length; i++ )
				{
					ex = new CodeBinaryOperatorExpression
					(
						ex,
						CodeBinaryOperatorType.BitwiseOr,
						new CodeFieldReferenceExpression( new CodeTypeReferenceExpression( new CodeTypeReference( value.GetType() ) ), memberNames[ i ] )
					);
				}	// for

				if ( name == null )
				{
					cad.Arguments.Add( new CodeAttributeArgument( ex ) );
				}	// if
				else
				{
					cad.Arguments.Add( new CodeAttributeArgument( name, ex ) );
				}	// else

				return;
			}	// if

			if ( value is CodeTypeReference )
			{
				// A type reference is emitted as typeof(T) rather than as a primitive.
				CodeTypeOfExpression	typeOf = new CodeTypeOfExpression( (CodeTypeReference) value );

				if ( name == null )
				{
					cad.Arguments.Add( new CodeAttributeArgument( typeOf ) );
				}	// if
				else
				{
					cad.Arguments.Add( new CodeAttributeArgument( name, typeOf ) );
				}	// else

				return;
			}	// if

			// Any value type not handled above stops generation here.
			throw new NotImplementedException( "Property type " + value.GetType().ToString() );
		}	// AddAttribute
	}	// class GenAttributeBase

    /// <summary>
    /// GenAttributes adds each generator's declaration object itself, in list order, so values
    /// added to a generator afterwards also show up in the target collection.
    /// </summary>
    public class GenAttributeCollection: System.Collections.Generic.List<GenAttributeBase>
	{
		public void GenAttributes( CodeAttributeDeclarationCollection decls )
		{
			foreach ( GenAttributeBase generator in this )
			{
				decls.Add( generator.Declaration );
			}	// foreach
		}	// GenAttributes
	}	// GenAttributeCollection
}	// namespace Norrinex.ORMapper.Base.Generator
