/*
 * Event arguments holding a return value and an optional exception, both fixed at construction,
 * plus a flag that handlers can set.
 */
using System;

namespace Telerik.Security.WebControls 
{
	public class UsersDataSourceStatusEventArgs : System.EventArgs 
	{
		private System.Exception _exception;
		private bool _exceptionHandled;
		private object _returnValue;
        
        /// <summary>
        /// Chains with a null exception, so Exception returns null.
        /// </summary>
        public UsersDataSourceStatusEventArgs(object returnValue) 
            : this(returnValue, null)
        {
        }

        public UsersDataSourceStatusEventArgs(object returnValue, System.Exception exception) 
        {
            _returnValue = returnValue;
            _exception = exception;
        }

        public System.Exception Exception 
        {
            get 
            {
                return _exception;
            }
        }
        
        /// <summary>
        /// The only writable member; it starts false and is stored whether or not Exception is
        /// null.
        /// </summary>
        public bool ExceptionHandled 
        {
            get 
            {
                return _exceptionHandled;
            }
            set 
            {
                _exceptionHandled = value;
            }
        }

        public object ReturnValue 
        {
            get 
            {
                return _returnValue;
            }
        }
	}
}
