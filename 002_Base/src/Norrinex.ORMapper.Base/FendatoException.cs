using System;
using Norrinex.ORMapper.Support;

namespace Norrinex.ORMapper.Base
{
	/// <summary>The base class for all exceptions used within Fendato 2.1.</summary>
	[Serializable]
	public class FendatoException : ApplicationException
	{
		/// <summary>
		/// The constructor which takes an error message from the resources.
		/// Each resource string contains arguments, which can be specified using the same syntax
		/// as in the String.Format method.
		/// User-defined exception descendants can also use this class's constructor for initialization. 
		/// <p>To use such a class in the Fendato exception-handling scenario, it is necessary
		/// that all Fendato assemblies are loaded in the current application domain.</p>
		/// <pre>
		///     Sample usage:
		///     if(buttonIner.Enabled==false)
		///     {
		///       <j:b>new <j:k>FendatoException</j:k>("NNErrorButtonDisabled", "The button {0} is not enabled", buttonIner.Text)</j:b>;
		///     }
		/// </pre>
		/// </summary>
		/// <param name="exceptionName">An exception name which is used as the name of a string resource in the Errors resource table.
		/// The string resource is used to generate an exception message for the current UI Culture.</param>
		/// <param name="errorDescription">An error description which is used to generate an exception message, if the string resource
		/// is not found in the Errors resource table.</param>
		/// <param name="args">Can be specified as zero, one, or more string parameters, which are inserted into the generated message.</param>
		public FendatoException(String exceptionName, String errorDescription, params object[] args) :
			base(GetErrorMessage(System.Reflection.Assembly.GetCallingAssembly(), exceptionName, errorDescription, args))
		{
		}

		/// <summary>
		/// The constructor which takes an error message from the resources.
		/// Each resource string contains arguments, which can be specified using the same syntax
		/// as in the String.Format method.
		/// User-defined exception descendants can also use this class's constructor for initialization. 
		/// <p>To use such a class in the Fendato exception-handling scenario, it is necessary
		/// that all Fendato assemblies are loaded in the current application domain.</p>
		/// <pre>
		///     Sample usage:
		///     if(buttonIner.Enabled==false)
		///     {
		///       <j:b>new <j:k>FendatoException</j:k>(NNError.errButtonDisabled, buttonIner.Text)</j:b>;
		/// </pre>
		/// </summary>
		/// <param name="tString">A resource string reference 
		/// which is used to generate an exception message for the current UI Culture.</param>
		/// <param name="args">Can be specified as zero, one, or more string parameters, which are inserted into the generated message.</param>
		public FendatoException(TString tString, params object[] args) : base(String.Format(tString.Text, args))
		{
		}


		/// <summary>
		/// A constructor which takes no arguments.
		/// </summary>
		/// <p>This constructor should never be used in end-user code. It is intended for use
		/// by compiler generated code.</p>
		public FendatoException() : base()
		{
		}
    
    /// <summary>
    /// An extended contructor with an already instantiated exception which becomes the inner exception
    /// </summary>
    public FendatoException(Exception ex, TString tString, params object[] args) : base(String.Format(tString.Text, args), ex)
		{
		}


		/// <summary>
		/// This constructor is provided for exceptions, which take only one exception message parameter
		/// as a string, rather than as a resource reference.
		/// </summary>
		protected FendatoException( String exception ) : base(exception)
		{
		}

		/// <summary>
		/// The message text is looked up by name in the "Errors" resources of asm. If it is not
		/// found, the supplied description is used instead.
		/// </summary>
		private static String GetErrorMessage(System.Reflection.Assembly asm, string propertyName, string errorDescription, object[] args)
		{
			// asm is the assembly whose code called the constructor, so an exception declared in
			// another assembly reads that assembly's own Errors table.
			string error1=ResourceAccess.GetResource(asm, "Errors", propertyName);
			if(error1==null)
			{
				error1=errorDescription;
			}
			// Resource text and fallback text both go through String.Format. A placeholder with no
			// matching argument, or a stray brace, throws FormatException while the exception is
			// being built.
			return(String.Format(error1, args));
		}
	}
}
