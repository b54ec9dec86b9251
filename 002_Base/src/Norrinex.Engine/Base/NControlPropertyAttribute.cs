using System;
using System.Reflection;
using Norrinex.ORMapper.Base;

namespace Norrinex.ORMapper.Base
{
    /// <summary>
    /// This annotation declares one property of a dbclass to be one of a set of predefined fixed associations
    /// with control functions in the dbclass.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class NControlPropertyAttribute : Attribute, IVerifyPropertyAttribute
    {
        private NControlPropertyTypes controlType;
        private int ordinal;

        public NControlPropertyAttribute(NControlPropertyTypes controlType)
        {
            this.controlType = controlType;
        }

        public NControlPropertyAttribute()
        {
        }

        /// <summary>
        /// The kind of control property represented by this attribute.  See the 
        /// documentation for NControlPropertyTypes for the list of control property types.
        /// </summary>
        public NControlPropertyTypes ControlType
        {
            get
            {
                return controlType;
            }
        }

        /// <summary>
        /// The same as ControlType, settable as a named argument.
        /// </summary>
        public NControlPropertyTypes ControlPropertyType
        {
            get { return controlType; }
            set { controlType = value; }
        }

        public int Ordinal
        {
            get
            {
                return ordinal;
            }
            set
            {
                ordinal = value;
            }
        }

        /// <summary>
        /// This helper method counts the number of control properties of a particular type
        /// defined in a class.
        /// </summary>
        /// <param name="controlType">The control property type</param>
        /// <param name="dbclassType">The Type of the dbclass</param>
        /// <returns>The number of such declared property attributes</returns>
        public static int CountControlProperties(NControlPropertyTypes controlType, Type dbclassType)
        {
            int it = 0;
            foreach (PropertyInfo pr in dbclassType.GetProperties(BindingFlags.Instance |
                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
            {
                foreach (NControlPropertyAttribute cpa in pr.GetCustomAttributes(typeof(NControlPropertyAttribute), false))
                {
                    if (cpa.ControlType == controlType)
                    {
                        it++;
                    }
                }
            }
            return it;
        }

        public void VerifyAttribute(PropertyInfo boundToProperty, IVerifyReport report)
        {
            if (boundToProperty.GetCustomAttributes(typeof(NControlPropertyAttribute), false).Length > 1)
            {
                report.ReportError(this, string.Format(
                    NNErrors.SR.errCtrlPropertyCount.Text, boundToProperty.DeclaringType, boundToProperty.Name));
            }

            if (boundToProperty.GetCustomAttributes(typeof(DBViewPropertyAttribute), false).Length > 0)
            {
                // The property is just a proxy to a column in a base class defined in a different
                // assembly..  We can't do anything to it.
                return;
            }

            foreach (PropertyInfo other in boundToProperty.DeclaringType.GetProperties(BindingFlags.Instance |
                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
            {
                if (other.Name == boundToProperty.Name)
                {
                    // It's the same one.
                    continue;
                }
                object[] attribs = other.GetCustomAttributes(typeof(NControlPropertyAttribute), false);
                if (attribs.Length == 0)
                {
                    continue;
                }
                NControlPropertyAttribute cpa = (NControlPropertyAttribute)attribs[0];
                if (cpa.ControlType == this.ControlType && cpa.Ordinal == this.Ordinal)
                {
                    report.ReportError(this, string.Format(
                    NNErrors.SR.errCtrlProperty.Text, boundToProperty.DeclaringType, boundToProperty.Name));
                }
            }
        }
    }
}
