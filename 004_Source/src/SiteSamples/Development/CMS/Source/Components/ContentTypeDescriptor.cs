using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Telerik.Cms.Engine
{
	/// <summary>
	/// Describes the meta data.
	/// </summary>
	public class ContentPropertyDescriptor : PropertyDescriptor
	{
		private IMetaInfo info;

		/// <summary>
		/// Initializes a new instance of the <see cref="ContentPropertyDescriptor"/> class.
		/// </summary>
		/// <param name="info">The information.</param>
		public ContentPropertyDescriptor(IMetaInfo info) : base(info.Key, null)
		{
			this.info = info;
		}

		/// <summary>
		/// When overridden in a derived class, gets the type of the component this property is bound to.
		/// </summary>
		/// <returns></returns>
		public override Type ComponentType
		{
			get
			{
				return typeof(IContent);
			}
		}

		/// <summary>
		/// When overridden in a derived class, gets a value indicating whether this property is read-only.
		/// </summary>
		/// <value><c>true</c> if this property is read-only; otherwise, <c>false</c>.</value>
		public override Boolean IsReadOnly
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// When overridden in a derived class, gets the current value of the property on a component.
		/// </summary>
		/// <param name="component">The component with the property for which to retrieve the value.</param>
		/// <returns></returns>
		public override Object GetValue(object component)
		{
			return ((IContent)component).GetMetaData(Name);
		}

		/// <summary>
		/// When overridden in a derived class, sets the value of the component to a different value.
		/// </summary>
		/// <param name="component">The component with the property value that is to be set.</param>
		/// <param name="value">The new value.</param>
		public override void SetValue(object component, object value)
		{
			((IContent)component).SetMetaData(Name, value);
		}

		/// <summary>
		/// When overridden in a derived class, returns whether resetting an object changes its value.
		/// </summary>
		/// <param name="component">The component to test for reset capability.</param>
		/// <returns></returns>
		public override Boolean CanResetValue(object component)
		{
			return false;
		}

		/// <summary>
		/// This member overrides PropertyDescriptor.PropertyType.
		/// </summary>
		public override Type PropertyType
		{
			get
			{
				switch (info.ValueType)
				{
					case MetaValueTypes.ShortText:
					case MetaValueTypes.LongText:
						return typeof(String);
					case MetaValueTypes.DateTime:
						return typeof(DateTime);
					case MetaValueTypes.Integer:
						return typeof(Int32);
					case MetaValueTypes.FloatingPoint:
						return typeof(Double);
					case MetaValueTypes.Binary:
						return typeof(Byte[]);
					default:
						return typeof(Object);
				}
			}
		}

		/// <summary>
		/// When overridden in a derived class, resets the value for this property of the component to the default value.
		/// </summary>
		/// <param name="component">The component with the property value that is to be reset to the default value.</param>
		public override void ResetValue(object component)
		{
		}

		/// <summary>
		/// When overridden in a derived class, determines a value indicating whether the value of this property needs to be persisted.
		/// </summary>
		/// <param name="component">The component with the property to be examined for persistence.</param>
		/// <returns></returns>
		public override Boolean ShouldSerializeValue(object component)
		{
			return false;
		}
	}

	internal class ContentTypeDescriptor : CustomTypeDescriptor
	{
		private IContent instance;

		internal ContentTypeDescriptor(ICustomTypeDescriptor parent, IContent instance) : base(parent)
		{
			this.instance = instance;
		}

		public override PropertyDescriptorCollection GetProperties()
		{
			PropertyDescriptorCollection pdc = base.GetProperties();
			
			// create a modifiable list
			List<PropertyDescriptor> props = new List<PropertyDescriptor>(pdc.Count);
			foreach(PropertyDescriptor pd in pdc) props.Add(pd);
			
			// add dynamic properties
			ContentManager manager = new ContentManager (instance.ProviderName);
			foreach (IMetaInfo info in manager.MetaKeys.Values)
				props.Add(new ContentPropertyDescriptor(info));
			
			return new PropertyDescriptorCollection((PropertyDescriptor[])props.ToArray(), true);
		}
	}
}
