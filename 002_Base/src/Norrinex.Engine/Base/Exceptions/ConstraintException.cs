/*
 * Exception carrying a constraint error message formatted from a template and arguments.
 */
using System;

namespace Norrinex.ORMapper.Base.Exceptions
{
    [Serializable()]
    public class ConstraintException : FendatoException
    {
        /// <summary>
        /// A placeholder index beyond args makes string.Format throw FormatException.
        /// </summary>
        public ConstraintException(string error, params object[] args) :
            base(string.Format(error, args))
        {
        }
    }
}
