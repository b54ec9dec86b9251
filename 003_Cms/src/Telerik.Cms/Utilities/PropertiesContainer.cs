using System;
using System.Collections.Generic;
using System.Collections;

namespace Telerik.Cms
{
    public interface IPropertiesContainer
    {
        Guid ID { get; }
        /// <summary>
        /// Gets the dynamic properties.
        /// </summary>
        /// <value>An IList of <see cref="CmsControlProperty"/> objects.</value>
        IList<CmsControlProperty> Properties { get; }

        /// <summary>
        /// Gets the static properties.
        /// </summary>
        /// <value>An IList of <see cref="CmsControlProperty"/> objects.</value>
        IList<CmsControlProperty> Properties_static { get; }

        /// <summary>
        /// Creates a new CmsControlProperty and adds it to Properties collection.
        /// </summary>
        /// <returns>The newly created property.</returns>
        CmsControlProperty CreateNewProperty();
    }
}
