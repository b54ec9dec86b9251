/*
 * Provides a description attribute that takes a resource key and turns it into text from the
 * messages resource manager. The lookup happens on the first read of Description, and only once.
 */
using System.ComponentModel;

namespace Telerik.Cms.Engine
{
    [System.AttributeUsage(System.AttributeTargets.All)]
    internal class WebSysDescriptionAttribute : DescriptionAttribute
    {
        private bool replaced;
        internal WebSysDescriptionAttribute(string key) : base(key) { }

        public override string Description
        {
            get
            {
                if (!replaced)
                {
                    replaced = true;
                    // From here on, base.Description returns the looked-up text instead of the
                    // key.
                    DescriptionValue = Resources.Messages.ResourceManager.GetString(base.Description);
                }
                return base.Description;
            }
        }
        public override object TypeId
        {
            get
            {
                // Because it reports DescriptionAttribute's TypeId, attribute collections treat
                // this attribute as an ordinary DescriptionAttribute, and either one replaces the
                // other.
                return typeof(DescriptionAttribute);
            }
        }
    }

}
