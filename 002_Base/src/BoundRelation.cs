/*
 * Describes a relation-valued field for data binding: it reports the field as a read-only
 * IBindingList. As an ITypedList, it gets the item properties and the list name from the class
 * type that OdbClassManager.QueryType resolves for the field's declared property type.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.Web.UI.WebControls;
using Norrinex.ORMapper.WebBinding;

namespace Norrinex.ORMapper.Base
{
	public class BoundRelationPropertyDescriptor : FieldPropertyDescriptor, ITypedList
	{
		private IBindingSupport bs;

		public BoundRelationPropertyDescriptor(IBindingSupport bs, FieldValueAttribute attr) : base(attr)
		{
			this.bs = bs;
		}
		public override Type PropertyType
		{
			get{ return typeof(IBindingList);}
		}

		#region Overriden methods
		public override object GetValue(object component) {
			return base.GetValue (component);
		}

		public override bool IsReadOnly 
		{
			get
			{
				return true;
			}
		}
		#endregion
		#region ITypedList Members

        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            // The binding support given to the constructor is passed on, so the child item
            // properties are built in the same binding context as the owning object.
            return QueryBase<IOdbClass>.TGetItemProperties(OdbClassManager.QueryType(this.FieldAttributes.PropertyType), this.bs, listAccessors);
        }

        public string GetListName(PropertyDescriptor[] listAccessors)
        {
            return QueryBase<IOdbClass>.TGetListName(OdbClassManager.QueryType(this.FieldAttributes.PropertyType), listAccessors);
        }

		#endregion
	}
}
