/*
 * Describes a link property for the mapper. It holds which local fields carry the foreign key,
 * index and constraint options, whether the link is mandatory, and which load groups include it.
 * It supplies LinkPropertyGenerator to emit the code, and writes an index over the link fields
 * into the XML class description. It also offers the static group check that the generated loaded
 * method calls at run time.
 */
using System;
using System.Collections.Generic;
using System.CodeDom;
using System.Xml;

using Norrinex.ORMapper.Base.Generator;

namespace Norrinex.ORMapper.Base
{
    public class LinkToAttribute : FieldValueAttribute, IGroup
    {
        /// <summary>
        /// Comma-separated names of the local key fields; SetLinkInfo fills it and the readers
        /// below split it on ','.
        /// </summary>
        public string LinkFields;
        public bool Indexed;
        public string IndexName;
        public string ContraintName;
        public bool Mandatory;
        public bool NonLazy;
        public ConstraintModes Constraint;

        private GroupList groupList;

        public LinkToAttribute()
        {
            Indexed = true;
            groupList = new GroupList();
        }

        public override PropertyGenerator PropertyGenerator()
        {
            return new LinkPropertyGenerator(this);
        }

        /// <summary>
        /// Each name is looked up on DeclaringType, so the list follows the order in which the
        /// names appear in LinkFields.
        /// </summary>
        public List<FieldValueAttribute> LinkFieldList
        {
            get
            {
                List<FieldValueAttribute> rv = new List<FieldValueAttribute>();
                foreach (string fieldName in LinkFields.Split(','))
                {
                    rv.Add(GetValueType(DeclaringType, fieldName));
                }
                return rv;
            }
        }

        public string Groups
        {
            get { return groupList.Groups; }
            set { groupList.Groups = value; }
        }

        public bool BelongToGroup(string groupName)
        {
            return groupList.HasGroup(groupName);
        }

        /// <summary>
        /// The link reports void as its persisted type; the stored data is in the fields named by
        /// LinkFields.
        /// </summary>
        public override Type GetPersistType()
        {
            return typeof(void);
        }

        protected override void WriteExtraAttributes(XmlElement classElement, XmlElement propertyElement, Type boundToClass, FieldValueAttribute boundToProperty, bool fHistory)
        {
            WriteLinkFields(classElement, boundToClass, boundToProperty);
        }

        /// <summary>
        /// The index name defaults to "li_" plus the bound property's field name, so a field named
        /// "Owner" gets the index "li_Owner" unless IndexName is set.
        /// </summary>
        protected void WriteLinkFields(XmlElement classElement, Type boundToClass, FieldValueAttribute boundToProperty)
        {
            List<FieldValueAttribute> linkFieldList = new List<FieldValueAttribute>();
            foreach (string fieldName in LinkFields.Split(','))
            {
                linkFieldList.Add(GetValueType(boundToClass, fieldName));
            }
            IndexAttribute.WriteIndex(classElement, IndexName != null ? IndexName : "li_" + boundToProperty.EffectiveFieldName, false, linkFieldList.ToArray());
        }

        /// <summary>
        /// False when either the loader has no group name or the link has no groups. Otherwise the
        /// group string is parsed on each call and checked for the loader's group.
        /// </summary>
        public static bool LoadedInGroup(GroupLoader loader, string groups)
        {
            if (loader.GroupName == null || groups == null)
                return false;
            GroupList gl = new GroupList();
            gl.Groups = groups;
            if (!gl.HasGroup(loader.GroupName))
                return false;
            return true;
        }

        public static void PreloadLink(IOdbView linkTo)
        {
        }

        /// <summary>
        /// Returns null when the link is not in the requested group. Otherwise it reads the link
        /// property from parent and returns a list holding that view, or an empty list when the
        /// read does not yield an IOdbView.
        /// </summary>
        IEnumerable<IOdbView> IGroup.EnumMembers(object parent, string groupName)
        {
            if (!groupList.HasGroup(groupName))
                return null;
            List<IOdbView> list = new List<IOdbView>();
            FieldPropertyDescriptor fp = new FieldPropertyDescriptor(this);
            IOdbView view = fp.GetValue(parent) as IOdbView;
            if (view != null)
                list.Add(view);
            return list;
       }
    }
}
