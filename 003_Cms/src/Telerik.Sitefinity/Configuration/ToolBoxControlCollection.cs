/*
 * Holds ToolboxControlElement entries from configuration, keyed by Name; the configuration system
 * creates entries through the two CreateNewElement overloads.
 */
using System.Configuration;

namespace Telerik.Cms
{
    /// <summary>
    /// Represents a configuration collection of toolbox control elements.
    /// </summary>
    public class ToolBoxControlCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new ToolboxControlElement();
        }
        protected override ConfigurationElement CreateNewElement( string elementName )
        {
            return new ToolboxControlElement(elementName);
        }
        /// <summary>
        /// Elements of any other type make this cast throw InvalidCastException.
        /// </summary>
        protected override object GetElementKey( ConfigurationElement element )
        {
            return ((ToolboxControlElement)element).Name;
        }
        /// <summary>
        /// Adds an element through BaseAdd, so it is keyed like every other entry.
        /// </summary>
        public void Insert(ToolboxControlElement element) {
            base.BaseAdd(element);

        }
        }
}
