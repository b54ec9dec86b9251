/*
 * Exception whose Message is looked up lazily by error code from the ResourceManager each subclass
 * supplies, so the base is given an empty message.
 */
namespace Telerik
{
	using System;
	using System.Resources;

	public abstract class TelerikException : Exception
	{
		private string _code;
		
        private string[] _inserts = new string[0];

		//abstract property.
		protected abstract ResourceManager ResourceManager {get;}

		public TelerikException(string errorCode)
		{
			_code = errorCode;
		}

		public TelerikException(string errorCode, params string[] inserts)
		{
			_code = errorCode;
			_inserts = inserts;
		}

		public TelerikException(string errorCode, Exception innerException) 
			: base(String.Empty, innerException)
		{
			_code = errorCode;			
		}

		public TelerikException(string errorCode, Exception innerException, params string[] inserts)
			: base(String.Empty, innerException)
		{
			_code = errorCode;
			_inserts = inserts;
		}

		public virtual string ErrorCode
		{
			get { return _code; }
		}

		public override string Message
		{
			get
			{
				// With inserts, the resource text is a format string, e.g. "Module {0} missing"
				// with ["X"] gives "Module X missing"; without them, the text is returned
				// unformatted.
				if (_inserts.Length > 0)
					return String.Format(ResourceManager.GetString(_code), _inserts);
				else
					return ResourceManager.GetString(_code);
			}
		}
	}
}
