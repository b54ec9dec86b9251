/*
 * Lets a binding host edit objects and receive property assignment errors.
 */
using System;
using System.ComponentModel;

namespace Norrinex.ORMapper.Base
{
	public interface IBindingSupport
	{
		void EditObject(IOdbClass obj);
		void AssignError(PropertyDescriptor property, Exception ex);
		Type BoundBaseType { get; }
	}
}
