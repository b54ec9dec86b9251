/*
 * Holds a header tag attribute's name and an optional list of predefined values, set by the
 * constructors and exposed read-only.
 */
namespace Telerik.Cms.Web.UI
{
    internal class HeaderTagAttribute
    {
        private string name;
        private string[] predefinedValues;

        /// <summary>
        /// Passing null here yields a null PredefinedValues, not an empty array.
        /// </summary>
        public HeaderTagAttribute(string name) : this(name, null)
        {
        }

        public HeaderTagAttribute(string name, params string[] predefinedValues)
        {
            this.name = name;
            this.predefinedValues = predefinedValues;
        }

        public string Name
        {
            get { return this.name; }
        }

        public string[] PredefinedValues
        {
            get { return this.predefinedValues; }
        }
    }
}
