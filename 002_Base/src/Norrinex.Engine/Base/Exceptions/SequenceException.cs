using System;

namespace Norrinex.ORMapper.Exceptions
{
    /// <summary>
    /// An operation was called out of sequence or in a state that doesn't allow it.
    /// </summary>
    [Serializable()]
    public class SequenceException : Base.FendatoException
    {
        public SequenceException(string error, params object[] args) : base(string.Format(error, args)) { }
    }
}
