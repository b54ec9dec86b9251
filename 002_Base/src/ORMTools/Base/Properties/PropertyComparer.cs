/*
 * Orders two objects by the string form of one mapped field, which it gets through a
 * FieldPropertyDescriptor built from the field's attribute.
 */
using System.Collections;

namespace Norrinex.ORMapper.Base
{
    /// <summary>
    /// Comparer for filed value.
    /// </summary>
    public class PropertyComparer : IComparer
    {
        protected FieldPropertyDescriptor Descriptor;

        public PropertyComparer(FieldValueAttribute attr)
        {
            Descriptor = new FieldPropertyDescriptor(attr);
        }

        public virtual int Compare(object x, object y)
        {
            string valx = Descriptor.GetString(x);
            string valy = Descriptor.GetString(y);
            // The third argument makes the comparison case-insensitive, so "abc" and "ABC" compare
            // as equal.
            return string.Compare(valx,valy,true);
        }
    }
}
