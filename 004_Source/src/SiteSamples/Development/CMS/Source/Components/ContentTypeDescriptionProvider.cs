/*
 * Gives IContent instances a descriptor that wraps their default one and adds their provider's
 * meta keys as properties.
 */
using System;
using System.ComponentModel;

namespace Telerik.Cms.Engine
{
	internal class ContentTypeDescriptionProvider : TypeDescriptionProvider
	{
		internal ContentTypeDescriptionProvider(TypeDescriptionProvider parent) : base(parent)
		{
		}

		public override ICustomTypeDescriptor GetExtendedTypeDescriptor(Object instance)
		{
			// Non-content objects fall through to the parent provider unchanged.
			if (instance is IContent)
				return new ContentTypeDescriptor(GetTypeDescriptor(instance), (IContent)instance);
			else
				return base.GetExtendedTypeDescriptor (instance);
		}
	}	
}
