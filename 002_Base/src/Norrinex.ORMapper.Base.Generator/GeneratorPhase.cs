/*
 * Defines the phase objects passed to generators while CodeDOM code is produced. Each phase
 * carries the CodeDomProvider plus the namespace, type declaration, property or method that
 * generators add statements to. Receivers pick their work by testing a phase's runtime type, as
 * PropertyGenXml does with DefineViewLoad and DefineViewSave. The property sub-phases copy the
 * provider and type declaration from their parent when they are constructed, so the parent must be
 * filled in first. GeneratePhaseArgs pairs a phase with a report and a completion flag, and
 * DefineGetForeignKeys is the only phase that writes code itself.
 */
namespace Norrinex.ORMapper.Base.Generator
{
	using System;
	using System.CodeDom;
	using System.CodeDom.Compiler;

	/// <summary>
	/// Has no members of its own; it only serves as the common type that phase handlers test
	/// against.
	/// </summary>
	public abstract class GeneratorPhase
	{
		protected GeneratorPhase()
		{
		}	// GeneratorPhase
	}	// class GeneratorPhase

	/// <summary>
	/// DomCompiler stays null until a caller sets it; the sub-phase constructors below read it from
	/// their parent.
	/// </summary>
	public class CodeDomGen: GeneratorPhase
	{
		private CodeDomProvider domCompiler;

		public CodeDomProvider DomCompiler
		{
			get
			{
				return domCompiler;
			}
			set
			{
				domCompiler = value;
			}
		}	// DomCompiler
	}	// class CodeDomGen

	public class DefineClassPhase: CodeDomGen
	{
		private CodeNamespace cNamespace;

		public CodeNamespace CNamespace
		{
			get
			{
				return cNamespace;
			}
			set
			{
				cNamespace = value;
			}
		}
	}	// class DefineClassPhase

	public class PropertyDefineBase: CodeDomGen
	{
		private CodeTypeDeclaration	typeDeclaration;

		public CodeTypeDeclaration  TypeDeclaration
		{
			get
			{
				return typeDeclaration;
			}
			set
			{
				typeDeclaration = value;
			}
		}	// TypeDeclaration
	}	// class PropertyDefineBase

	/// <summary>
	/// Both flags default to false; this phase is the parent of BeforeReturnValue, BeforeSetValue
	/// and AfterSetValue.
	/// </summary>
	public class DefinePropertyPhase: PropertyDefineBase
	{
		private bool isClass;
		private bool isQuery;

		public bool IsClass
		{
			get
			{
				return isClass;
			}
			set
			{
				isClass = value;
			}
		}	// IsClass

		public bool IsQuery
		{
			get
			{
				return isQuery;
			}
			set
			{
				isQuery = value;
			}
		}	// IsQuery
	}	// class DefinePropertyPhase

	public class BeforeReturnValue: PropertyDefineBase
	{
		private DefinePropertyPhase	parentPhase;
		private CodeMemberProperty  codeProperty;

		/// <summary>
		/// The provider and type declaration are copied at construction, so later changes to the
		/// parent are not seen here; a null parent throws, and CodeProperty stays null until it is
		/// set.
		/// </summary>
		public BeforeReturnValue( DefinePropertyPhase parentPhase )
		{
			this.DomCompiler = parentPhase.DomCompiler;
			this.parentPhase = parentPhase;
			this.TypeDeclaration = parentPhase.TypeDeclaration;
		}	// BeforeReturnValue

		public DefinePropertyPhase ParentPhase
		{
			get
			{
				return this.parentPhase;
			}
			set
			{
				this.parentPhase = value;
			}
		}	// ParentPhase

		public CodeMemberProperty CodeProperty
		{
			get
			{
				return this.codeProperty;
			}
			set
			{
				this.codeProperty = value;
			}
		}	// CodeProperty
	}	// class BeforeReturnValue

	public class BeforeSetValue: PropertyDefineBase
	{
		private DefinePropertyPhase	parentPhase;
		private CodeMemberProperty  codeProperty;

		/// <summary>
		/// Copies from the parent just as BeforeReturnValue does, with the same null rules.
		/// </summary>
		public BeforeSetValue( DefinePropertyPhase parentPhase )
		{
			this.DomCompiler = parentPhase.DomCompiler;
			this.parentPhase = parentPhase;
			this.TypeDeclaration = parentPhase.TypeDeclaration;
		}	// BeforeSetValue

		public DefinePropertyPhase ParentPhase
		{
			get
			{
				return this.parentPhase;
			}
			set
			{
				this.parentPhase = value;
			}
		}	// ParentPhase

		public CodeMemberProperty CodeProperty
		{
			get
			{
				return this.codeProperty;
			}
			set
			{
				this.codeProperty = value;
			}
		}	// CodeProperty
	}	// class BeforeSetValue

	public class AfterSetValue: PropertyDefineBase
	{
		private DefinePropertyPhase	parentPhase;
		private CodeMemberProperty  codeProperty;

		/// <summary>
		/// Copies from the parent just as BeforeReturnValue does, with the same null rules.
		/// </summary>
		public AfterSetValue( DefinePropertyPhase parentPhase )
		{
			this.DomCompiler = parentPhase.DomCompiler;
			this.parentPhase = parentPhase;
			this.TypeDeclaration = parentPhase.TypeDeclaration;
		}	// AfterSetValue

		public DefinePropertyPhase ParentPhase
		{
			get
			{
				return this.parentPhase;
			}
			set
			{
				this.parentPhase = value;
			}
		}	// ParentPhase

		public CodeMemberProperty CodeProperty
		{
			get
			{
				return this.codeProperty;
			}
			set
			{
				this.codeProperty = value;
			}
		}	// CodeProperty
	}	// class AfterSetValue

	/// <summary>
	/// PropertyGenXml appends its load statements to LoadMethod, so that method must be set before
	/// the phase is handed out.
	/// </summary>
	public class DefineViewLoad: PropertyDefineBase
	{
		private bool isClass;
		private CodeMemberMethod	loadMethod;

		public CodeMemberMethod LoadMethod
		{
			get
			{
				return this.loadMethod;
			}
			set
			{
				this.loadMethod = value;
			}
		}	// LoadMethod

		public bool IsClass
		{
			get
			{
				return this.isClass;
			}
			set
			{
				this.isClass = value;
			}
		}	// IsClass
	}	// class DefineViewLoad

	public class DefineViewLoaded: PropertyDefineBase
	{
		private bool isClass;
		private CodeMemberMethod	loadedMethod;

		public CodeMemberMethod LoadedMethod
		{
			get
			{
				return this.loadedMethod;
			}
			set
			{
				this.loadedMethod = value;
			}
		}	// LoadedMethod

		public bool IsClass
		{
			get
			{
				return this.isClass;
			}
			set
			{
				this.isClass = value;
			}
		}	// IsClass
	}	// class DefineViewLoaded

	public class DefineQueryGetResult: PropertyDefineBase
	{
		private CodeMemberMethod	getResultsMethod;

		public CodeMemberMethod GetResultsMethod
		{
			get
			{
				return this.getResultsMethod;
			}
			set
			{
				this.getResultsMethod = value;
			}
		}	// GetResultsMethod
	}	// class DefineQueryGetResult

	/// <summary>
	/// In PropertyGenXml.GenSaveProperty, IsClass decides whether the second saved value comes from
	/// the _org field or from the _fld field again.
	/// </summary>
	public class DefineViewSave: PropertyDefineBase
	{
		private bool isClass;
		private CodeMemberMethod	saveMethod;

		public CodeMemberMethod SaveMethod
		{
			get
			{
				return this.saveMethod;
			}
			set
			{
				this.saveMethod = value;
			}
		}	// SaveMethod

		public bool IsClass
		{
			get
			{
				return this.isClass;
			}
			set
			{
				this.isClass = value;
			}
		}	// IsClass
	}	// class DefineViewSave

	public class BeforeSavePropertyValue: PropertyDefineBase
	{
		private DefineViewSave	parentPhase;
		
		/// <summary>
		/// Takes the provider and type declaration from the save phase at construction; a null
		/// parent throws.
		/// </summary>
		public BeforeSavePropertyValue( DefineViewSave parentPhase )
		{
			this.DomCompiler = parentPhase.DomCompiler;
			this.TypeDeclaration = parentPhase.TypeDeclaration;
			this.parentPhase = parentPhase;
		}	// BeforeSavePropertyValue

		public DefineViewSave ParentPhase
		{
			get
			{
				return this.parentPhase;
			}
			set
			{
				this.parentPhase = value;
			}
		}	// ParentPhase
	}	// class BeforeSavePropertyValue

	public class DefineCopyState: PropertyDefineBase
	{
		private CodeMemberMethod	copyMethod;
		private CodeMemberMethod	undoMethod;

		public CodeMemberMethod CopyMethod
		{
			get
			{
				return this.copyMethod;
			}
			set
			{
				this.copyMethod = value;
			}
		}	// CopyMethod

		public CodeMemberMethod UndoMethod
		{
			get
			{
				return this.undoMethod;
			}
			set
			{
				this.undoMethod = value;
			}
		}	// UndoMethod
	}	// class DefineCopyState

	public class DefineVerifyValues: PropertyDefineBase
	{
		private CodeMemberMethod	verifyMethod;

		public CodeMemberMethod VerifyMethod
		{
			get
			{
				return this.verifyMethod;
			}
			set
			{
				this.verifyMethod = value;
			}
		}	// VerifyMethod
	}	// class DefineVerifyValues

	public class DefineCreateValues: PropertyDefineBase
	{
		private CodeMemberMethod	createMethod;

		public CodeMemberMethod CreateMethod
		{
			get
			{
				return this.createMethod;
			}
			set
			{
				this.createMethod = value;
			}
		}	// CreateMethod
	}	// class DefineCreateValues

	public class DefineDeleteValues: PropertyDefineBase
	{
		private CodeMemberMethod	deleteMethod;

		public CodeMemberMethod DeleteMethod
		{
			get
			{
				return this.deleteMethod;
			}
			set
			{
				this.deleteMethod = value;
			}
		}	// DeleteMethod
	}	// class DefineDeleteValues
	
	/// <summary>
	/// GetKey1Method and GetKey2Method must both be set before AddKey is called, and FKCount is the
	/// index the next key will get.
	/// </summary>
	public class DefineGetForeignKeys: PropertyDefineBase
	{
		private CodeMemberMethod	getKey1Method;
		private CodeMemberMethod	getKey2Method;
		private int					fkCount;
		
		public CodeMemberMethod GetKey1Method
		{
			get
			{
				return getKey1Method;
			}
			set
			{
				getKey1Method = value;
			}
		}	// GetKey1Method
		
		public CodeMemberMethod GetKey2Method
		{
			get
			{
				return getKey2Method;
			}
			set
			{
				getKey2Method = value;
			}
		}	// GetKey2Method
		
		public int FKCount
		{
			get
			{
				return fkCount;
			}
			set
			{
				fkCount = value;
			}
		}	// FKCount
		
		/// <summary>
		/// Adds the same createKey statement to both methods: in the first it is guarded by index
		/// == FKCount, and in the second by keyType == typeof(keyType). For example, starting from
		/// 0, three calls give branches for index 0, 1 and 2 and leave FKCount at 3. The generated
		/// methods must provide variables named index and keyType, because the conditions refer to
		/// them only by name.
		/// </summary>
		public void AddKey( CodeStatement createKey, CodeTypeReference keyType )
		{
			this.getKey1Method.Statements.Add( new CodeConditionStatement
			(
				new CodeBinaryOperatorExpression
				(
					new CodeVariableReferenceExpression( "index" ),
					CodeBinaryOperatorType.ValueEquality,
					new CodePrimitiveExpression( fkCount )
				),
				new CodeStatement[]{ createKey }
			) );
			
			this.getKey2Method.Statements.Add( new CodeConditionStatement
			(
				new CodeBinaryOperatorExpression
				(
					new CodeVariableReferenceExpression( "keyType" ),
					CodeBinaryOperatorType.IdentityEquality,
					new CodeTypeOfExpression( keyType )
				),
				new CodeStatement[]{ createKey }
			) );
			
			// The count goes up only after both branches are added, so the index branch just
			// written uses the number this key had before the call.
			fkCount++;
		}	// AddKey
	}	// class DefineGetForeignKeys

	/// <summary>
	/// The phase and report are fixed at construction; IsCompleted starts out false and is left for
	/// handlers to set.
	/// </summary>
	public class GeneratePhaseArgs: EventArgs
	{
		private GeneratorPhase	phase;
		private IGenerateReport report;
		private bool			isCompleted;


		public GeneratePhaseArgs( GeneratorPhase phase, IGenerateReport report )
		{
			this.phase = phase;
			this.report = report;
		}	// GeneratePhaseArgs

		public GeneratorPhase Phase
		{
			get
			{
				return phase;
			}
		}	// Phase

		public IGenerateReport Report
		{
			get
			{
				return report;
			}
		}	// Report

		public bool IsCompleted
		{
			get
			{
				return this.isCompleted;
			}
			set
			{
				this.isCompleted = value;
			}
		}	// IsCompleted
	}	// class GeneratePhaseArgs
}	// namespace Norrinex.ORMapper.Base.Generator
