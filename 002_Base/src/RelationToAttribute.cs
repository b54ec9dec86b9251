/*
 * Marks a property as a relation to child objects. The attribute is transient and has no persisted
 * type; it produces its property code through RelationPropertyGenerator and binds through
 * BoundRelationPropertyDescriptor. It also belongs to named groups, and for a matching group it
 * can list the relation's current members.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using Norrinex.ORMapper.Base.Generator;
using Norrinex.ORMapper.WebBinding;
using Norrinex.ORMapper.CodeGen;
using System.Collections.Generic;
using System.Collections;

namespace Norrinex.ORMapper.Base
{
public class RelationToAttribute : FieldValueAttribute, IGroup
	{
    [Translatable] private const string errNoBList = "Internal error: Relation is not a IBindingListo or IRelation!";
		public string ChildLinkProperty;
		public string MemberLink;
		public string MemberType;
		GroupList groupList;
		
		public RelationToAttribute()
		{
			Transient = true;
		    groupList = new GroupList();
		}

		public override Norrinex.ORMapper.Base.Generator.PropertyGenerator PropertyGenerator()
		{
			return new Norrinex.ORMapper.CodeGen.RelationPropertyGenerator(this);
		}


		/// <summary>
		/// Returns void, as the relation has no persisted value of its own.
		/// </summary>
		/// <returns>void</returns>
		public override Type GetPersistType()
		{
			return typeof(void);
			
		}
		
		public override System.ComponentModel.PropertyDescriptor BindablePropertyDescriptor(IBindingSupport bs)
		{
			return new BoundRelationPropertyDescriptor(bs, this);
		}

        #region IGroup Members

        public string Groups
        {
            get { return this.groupList.Groups; }
            set { this.groupList.Groups = value; }
        }

        public override void VerifyAttribute(PropertyInfo boundToProperty, IVerifyReport report)
        {
            base.VerifyAttribute(boundToProperty, report);
        }

        /// <summary>
        /// Returns null when groupName is not one of this attribute's groups. Otherwise it reads
        /// the relation value from parent through a FieldPropertyDescriptor, throws when that value
        /// is not an IBindingList, and copies its items into a new list. Later changes to the
        /// relation do not affect that list.
        /// </summary>
        IEnumerable<IOdbView> IGroup.EnumMembers(object parent, string groupName)
        {
            if (!this.groupList.HasGroup(groupName)) return null;
            FieldPropertyDescriptor fpd = new FieldPropertyDescriptor(this);
            IBindingList members = fpd.GetValue(parent) as IBindingList;
            if (members == null) throw new FendatoException("errNoBList", errNoBList);
            List<IOdbView> result = new List<IOdbView>();
            foreach (IOdbView item in members) result.Add(item);
            return result;
        }

       #endregion
	}
}
