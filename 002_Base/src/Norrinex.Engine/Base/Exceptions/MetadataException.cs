/*
 * Metadata error exception whose message is formatted like ConstraintException's.
 */
using System;

namespace Norrinex.ORMapper.Exceptions
{
    [Serializable()]
    public class MetadataException : Base.FendatoException
    {
        public MetadataException(string error, params object[] args) : base(string.Format(error, args)) { }
    }
}
