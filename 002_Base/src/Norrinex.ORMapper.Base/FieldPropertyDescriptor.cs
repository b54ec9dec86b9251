/*
 * Exposes properties described by a FieldValueAttribute through the ComponentModel
 * PropertyDescriptor API, so bound code can read and write them by reflection on the attribute's
 * property. FieldPropertyDescriptor combines the object's own IPropertyFlags, access rights
 * checked through DataConnection.HasRight, the presence of a public setter and whether an
 * IOdbClass has a current transaction into StateFlags, then throws FendatoException on reads or
 * writes those flags forbid. The Bound descriptors wrap this: one calls IBindingSupport.EditObject
 * before writing and hands failures to AssignError, one shows the value as a string through the
 * field's TypeConverter, and two expose "$enabled" and "$available" booleans taken from the
 * object's flags.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Norrinex.ORMapper.Base {
	public class FieldPropertyDescriptor: PropertyDescriptor, IFieldPropertyDescriptor {
		[Translatable]
		private const string errMandatory="Value for property {0} is mandatory";
		private const string errReadonly="Value for property {0} is readonly";
		private const string errUnavailable="Value for property {0} is unavailable";
		/// <summary>
		/// The attribute carries the reflected property, converters, rights and mandatory or
		/// transient settings; the constructor also passes it to the base as the descriptor's only
		/// attribute.
		/// </summary>
		private FieldValueAttribute attr;
		
		public FieldPropertyDescriptor(FieldValueAttribute attribute)
			:base(attribute.PropertyName,new Attribute[] { attribute } )
		{
			attr=attribute;
		}
		/// <summary>
		/// Returns null when the class has no field attribute for the named property.
		/// </summary>
		public static FieldPropertyDescriptor GetProperty(Type classType, string property) {
			FieldValueAttribute fva=FieldValueAttribute.GetValueType(classType,property);
			if (fva!=null) return new FieldPropertyDescriptor(fva);
			return null;
		}
		/// <summary>
		/// Builds a new descriptor per call, so the read goes through GetValue and its availability
		/// check.
		/// </summary>
		public static object GetDescriptorValue(object fromObject, FieldValueAttribute attr) {
			FieldPropertyDescriptor pd=new FieldPropertyDescriptor(attr);
			return pd.GetValue(fromObject);
		}

		public override Type ComponentType { get {return attr.DeclaringType;} }

		public override Type PropertyType { get {return attr.PropertyType;} }

		public override bool IsReadOnly { 
			get {
				// GetSetMethod() without arguments finds only a public setter, so a private setter
				// also makes the property read-only.
				return attr.Property.GetSetMethod()==null; 
			} 
		}

		public override bool CanResetValue(object o) {return false;}

		public override void ResetValue(object o) {throw new NotImplementedException();}

		/// <summary>
		/// Transient fields are reported as not to be serialized.
		/// </summary>
		public override bool ShouldSerializeValue(object o) {
			return !attr.Transient;
		}

		public override System.ComponentModel.TypeConverter Converter {
			get { return attr.Converter;}
		}

		public override PropertyDescriptorCollection GetChildProperties(object parent, Attribute[] attrs) {return null;}

		/// <summary>
		/// For an IPropertyFlags object, needUpdate runs before the write, so a const or
		/// unavailable field throws and the property is left unchanged; any other object is written
		/// with no flag check.
		/// </summary>
		public override void SetValue(object parent, object val) {
			if (parent is IPropertyFlags) {
				IPropertyFlags pv=(IPropertyFlags)parent;
				needUpdate(pv);
				attr.Property.SetValue(parent,val,null);				
			} else attr.Property.SetValue(parent,val,null);

		}
		/// <summary>
		/// A mandatory field is rejected before any flag check; otherwise this writes exactly as
		/// SetValue does.
		/// </summary>
		public void SetNullValue(object parent, object val) {
			if (attr.IsMandatory) throw new FendatoException("errMandatory",errMandatory,new object[]{FieldAttributes.PropertyName});
			if (parent is IPropertyFlags) {
				IPropertyFlags pv=(IPropertyFlags)parent;
				needUpdate(pv);
				attr.Property.SetValue(parent,val,null);				
			} else attr.Property.SetValue(parent,val,null);
		}

		/// <summary>
		/// Only IPropertyFlags objects are checked, and a field flagged Noread throws instead of
		/// returning a value.
		/// </summary>
		public override object GetValue(object parent) {
			if (parent is IPropertyFlags) {
				IPropertyFlags pv=(IPropertyFlags)parent;
				needAccess(pv);
				return attr.Property.GetValue(parent,null);
			} else return attr.Property.GetValue(parent,null);
		}

		#region Format and serialize conversion methods
		/// <summary>
		/// TypeConverter.ConvertToString(object) uses the current culture; SetString goes through
		/// SetValue, so the same write checks apply.
		/// </summary>
		public string GetString(object parent) {
			return Converter.ConvertToString(GetValue(parent));
		}
		public void SetString(object parent, string text) {
			SetValue(parent, Converter.ConvertFromString(text));
		}
		public TypeConverter SerializeConverter { get { return attr.SerializeConverter; } }
		/// <summary>
		/// The invariant culture keeps serialized text independent of the machine's locale.
		/// </summary>
		public string GetSerializeString(object parent) {
			return SerializeConverter.ConvertToString(null, CultureInfo.InvariantCulture,GetValue(parent) );
		}
		public void SetSerializeString(object parent, string text) {
			SetValue(parent, SerializeConverter.ConvertFromString(null, CultureInfo.InvariantCulture,text));
		}
		#endregion
		
		#region Status flags access methods
		/// <summary>
		/// Only Noupdate decides enabling, so a field made Readonly and Const by a missing setter
		/// or transaction still counts as enabled.
		/// </summary>
		public bool IsEnabled(object parent,bool ignoreTransaction) {
			return ((Flags(parent, ignoreTransaction) & StateFlags.Noupdate)==0);
		}
		public bool IsEnabled(object parent) {
			return ((Flags(parent)& StateFlags.Noupdate)==0);
		}

		/// <summary>
		/// Const or Unavailable makes the field constant; needUpdate uses this, so without a
		/// current transaction every write to an IOdbClass throws.
		/// </summary>
		public bool IsConst(object parent) {
			return !((Flags(parent)&(StateFlags.Const|StateFlags.Unavailable))==0);
		}
		public bool IsAvailable(object parent) {
			return ((Flags(parent)& StateFlags.Noread)==0);
		}
		public virtual StateFlags Flags(object parent) { return Flags(parent,false);}
		/// <summary>
		/// Example: an IOdbClass with no current transaction, read by a user lacking the
		/// UpdateAccess right, yields Noupdate|Readonly|Const plus whatever the object itself
		/// reports.
		/// </summary>
		public virtual StateFlags Flags(object parent, bool ignoreTransaction) {
			StateFlags sf=StateFlags.None;
			if (parent is IPropertyFlags) sf=((IPropertyFlags)parent).GetPropertyFlags(attr.PropertyName);
			// A null right name means no check; when the right is missing the flag is added,
			// otherwise the literal 0 adds nothing.
			if (attr.ReadAccess!=null) sf|=DataConnection.HasRight(attr.ReadAccess)?0:StateFlags.Noread;
			if (attr.UpdateAccess!=null) sf|=DataConnection.HasRight(attr.UpdateAccess)?0:StateFlags.Noupdate;
			if (IsReadOnly) sf|=StateFlags.Readonly|StateFlags.Const;
			// Passing ignoreTransaction as true skips this rule, which lets IsEnabled ignore a
			// missing transaction.
			if (!ignoreTransaction && parent is IOdbClass &&((IOdbClass)parent).CurrentTransaction==null)
				sf|=StateFlags.Readonly|StateFlags.Const;
			return sf;
		}

		#endregion

		protected void needUpdate(IPropertyFlags provider) {
			if (IsConst(provider))
				throw new FendatoException("errReadonly",errReadonly, new object[]{this.Name});
		}
		protected void needAccess(IPropertyFlags provider) {
			if (!IsAvailable(provider))
				throw new FendatoException("errUnavailable",errUnavailable, new object[]{this.Name});
		}
		public FieldValueAttribute FieldAttributes { get {return attr;} }


	}

	#region BoundValueFieldDescriptor Class
	/// <summary>
	/// Adds binding support to writes; reads behave as in the base.
	/// </summary>
	public class BoundValueFieldDescriptor : FieldPropertyDescriptor {
		private IBindingSupport bs;
		private object defValue;

		/// <summary>
		/// Constructor for set-get descriptors
		/// </summary>
		public BoundValueFieldDescriptor(IBindingSupport bs, FieldValueAttribute attr) : base(attr) {
			this.bs=bs;
			// Only these five types get a default; for any other type the value stays null.
			if (PropertyType==typeof(string)) defValue="";
			if (PropertyType==typeof(long)) defValue=0L;
			if (PropertyType==typeof(int)) defValue=0;
			if (PropertyType==typeof(short)) defValue=(short)0;
			if (PropertyType==typeof(bool)) defValue=false;
		}


		public BoundValueFieldDescriptor(IBindingSupport bs, FieldValueAttribute attr,object defValue) : base(attr) {
			this.bs=bs;
			this.defValue=defValue;
		}

		/// <summary>
		/// Gets value for field.
		/// </summary>
		/// <param name="component">IOdbClass instance for get value</param>
		public override object GetValue(object component) {
			return base.GetValue (component);
		}
		/// <summary>
		/// Set value for field
		/// </summary>
		/// <param name="component">IOdbClass instance</param>
		/// <param name="value">Value for assign</param>
		public override void SetValue(object component, object value) {
			// EditObject runs before the base write, which still applies the flag checks; an
			// exception from either goes to AssignError when bs is set and is rethrown only when
			// bs is null.
			try {
				if (bs!=null && component is IOdbClass) 
					bs.EditObject(component as IOdbClass);
				base.SetValue (component, value);
			} catch(Exception e) {
				if (bs!=null) bs.AssignError(this,e);
				else throw e;
			}
		}
	}
	#endregion

	#region BoundStringPropertyDescriptor Class
	/// <summary>
	/// Presents any field as a string by delegating to an inner FieldPropertyDescriptor and its
	/// Converter.
	/// </summary>
	public class BoundStringPropertyDescriptor: PropertyDescriptor, IFieldPropertyDescriptor {
		private FieldPropertyDescriptor fd;
		private IBindingSupport bs;
		public BoundStringPropertyDescriptor(IBindingSupport bs, FieldValueAttribute attr) : base(attr.PropertyName,null) {
		    this.bs=bs;
			fd=new FieldPropertyDescriptor(attr);
		}

		public FieldPropertyDescriptor BaseDescriptor { get {return fd;} }
		public override Type PropertyType { get { return typeof(string);}}
		public override System.Type ComponentType { get {return fd.PropertyType;} }

		public override object GetValue(object component) {
			string t=fd.GetString(component);
			// A null conversion is shown as an empty string.
			if (t==null) return "";
			else return t;
		}

		public override void SetValue(object component, object value) {
			try {
				if (bs!=null && component is IOdbClass) 
					bs.EditObject(component as IOdbClass);
				// DBNull from a binding source is written as an empty string, which the field
				// converter must then parse.
				if (value is DBNull)
					fd.SetString(component,"");
				else
					fd.SetString(component,(string)value);
			} catch(Exception e) {
				if (bs!=null) bs.AssignError(this,e);
				else throw e;
			}
		}

		public override bool IsReadOnly { get { return fd.IsReadOnly;} }

		public override bool CanResetValue(object component) {
			return false;
		}

		/// <summary>
		/// This reaches FieldPropertyDescriptor.ResetValue, which throws NotImplementedException.
		/// </summary>
		public override void ResetValue(object component) {
			fd.ResetValue(component);
		}

		public override bool ShouldSerializeValue(object component) {
			return fd.ShouldSerializeValue (component);
		}

		public FieldValueAttribute FieldAttributes {get {return fd.FieldAttributes;}}
	}
	#endregion
	/// <summary>
	/// Boolean pseudo-property named "&lt;property&gt;$enabled" for binding a control's enabled
	/// state.
	/// </summary>
	public class BoundEnabledPropertyDescriptor: PropertyDescriptor {
		private FieldValueAttribute attr;
		public BoundEnabledPropertyDescriptor(FieldValueAttribute attr) : base(attr.PropertyName+"$enabled",null) {
			this.attr=attr;
		}

		public FieldValueAttribute FieldAttributes {get {return attr;}}
		public override System.Type PropertyType { get { return typeof(bool);}}
		public override System.Type ComponentType { get {return attr.DeclaringType;} }

		public override object GetValue(object component) {
			StateFlags sf=StateFlags.None;
			if (component is IPropertyFlags) sf=((IPropertyFlags)component).GetPropertyFlags(attr.PropertyName);
			// Reads only the object's own flags, so rights, setter presence and transaction state
			// do not affect it, unlike FieldPropertyDescriptor.IsEnabled.
			return (sf & StateFlags.Noupdate)==0;
		}

		public override void SetValue(object component, object value) {
			throw new NotImplementedException();
		}

		/// <summary>
		/// Read-only, and SetValue throws NotImplementedException.
		/// </summary>
		public override bool IsReadOnly { get { return true;} }

		public override bool CanResetValue(object component) {
			return false;
		}

		public override void ResetValue(object component) {
		}

		public override bool ShouldSerializeValue(object component) {
			return false;
		}
	}
	/// <summary>
	/// Boolean pseudo-property named "&lt;property&gt;$available", true unless the object's flags
	/// contain Noread; as above, access rights are not consulted.
	/// </summary>
	public class BoundAvailablePropertyDescriptor: PropertyDescriptor {
		private FieldValueAttribute attr;
		public BoundAvailablePropertyDescriptor(FieldValueAttribute attr) : base(attr.PropertyName+"$available",null) {
			this.attr=attr;
		}

		public FieldValueAttribute FieldAttributes {get {return attr;}}
		public override System.Type PropertyType { get { return typeof(bool);}}
		public override System.Type ComponentType { get {return attr.DeclaringType;} }

		public override object GetValue(object component) {
			StateFlags sf=StateFlags.None;
			if (component is IPropertyFlags) sf=((IPropertyFlags)component).GetPropertyFlags(attr.PropertyName);
			return (sf & StateFlags.Noread)==0;
		}

		public override void SetValue(object component, object value) {
			throw new NotImplementedException();
		}

		public override bool IsReadOnly { get { return true;} }

		public override bool CanResetValue(object component) {
			return false;
		}

		public override void ResetValue(object component) {
		}

		public override bool ShouldSerializeValue(object component) {
			return false;
		}
	}
}
