using System;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Exceptions;

namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// The DBViewClassAttribute class identifies a class as being a view of a persistent class.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class DBViewClassAttribute : Attribute, IVerifyClassAttribute
	{
		/// <summary>
		/// Exactly one of databaseClass and databaseClassS is set, depending on the constructor
		/// used. Attributes built from a class name leave DatabaseClass null, so GetViewFor never
		/// matches them.
		/// </summary>
		private Type databaseClass;
		private string databaseClassS;
		/// <summary>
		/// Stays null when the one-argument constructor is used, which makes HasParent false and
		/// marks the root view.
		/// </summary>
		private string linkPath;
		/// <summary>
		/// Call this field a name, if you want to display it in generic user interfaces as a collection of names.
		/// </summary>
		public string ClassLinkName;
		private bool mandatory;
		/// <summary>
		/// The default constructor indicates for which persistent class a view class can be used
		/// </summary>
		/// <remarks>The second argument can identify which other classes are preferred if a field refers to
		/// an object of a class which doesn't have this view. If you apply more view classes on a field
		/// the one with the longest linkpath wins. For example, linkpath "abc" wins on linkpath "xyz.abc".</remarks>
		public DBViewClassAttribute(Type databaseClass, string linkPath)
		{
			this.databaseClass=databaseClass;
			this.linkPath=linkPath;
		}

		/// <summary>
		/// An overloaded constructor allowing not to specify the linkpath
		/// </summary>
		/// <param name="databaseClass"></param>
		public DBViewClassAttribute(Type databaseClass)
		{
			this.databaseClass=databaseClass;
		}
		
		/// <summary>
		/// An overloaded constructor just for script definition; otherwise same as the default constructor
		/// </summary>
		public DBViewClassAttribute(String databaseClass, string linkPath)
		{
			this.databaseClassS=databaseClass;
			this.linkPath=linkPath;
		}

		/// <summary>Returns the persistence class that can be made to fit when filling out a form</summary>
		/// <value>A class type reference.</value>
		public Type DatabaseClass
		{
			get
			{
				return(databaseClass);
			}
			
		}
		
		/// <summary>Returns the persistence class by name that can be made to fit when filling out a form</summary>
		/// <value>A full-qualified class name.</value>
		public String DatabaseClassS
		{
			get
			{
				return(databaseClassS);
			}
		}

		/// <summary>Returns an expression showing how the fields may be connected to the primary class</summary>
		/// <remarks>See usage of the default constructor. The linkpath may be used to specifiy which fields
		/// (using formula's) to display when one path refers to an object of a class of which multiple views exist.
		/// This way you may show two fields when a path refers to "data.person.worksAt(Company)" in one case and
		/// two other fields for the same path for a persistent class Person. The person is probably connected to some
		/// other Company, either directly or as a property of related objects.</remarks>
		/// <value>An expression consisting of property names separated by dots.</value>
		public String LinkPath
		{
			get
			{
				return(linkPath);
			}
		}

		/// <summary>Indicates wether this classview must always exist</summary>
		/// <remarks>If it does not exist a form would not be shown until it gets created. If this is a classview
		/// for a persistent class that is related to the primary class with a 1-* multiplicity, the form does
		/// not exist, unless this classview is mandatory.</remarks>
		/// <value>true or false</value>
		public bool Mandatory
		{
			get
			{
				return(mandatory);
			}
			set
			{
				mandatory=value;
			}
		}

		/// <summary>Property retrieving wether this classview has looking back along an object reference
		/// </summary>
		/// <value>A boolean</value>
		public bool HasParent
		{
			get
			{
				// Any linkpath counts, even a single segment. That view's parent is then the view
				// without a linkpath.
				return(LinkPath!=null);
			}
		}
		
		public static DBViewClassAttribute GetViewFor(Type boundToView, Type databaseClass)
		{
			// Only attributes declared on boundToView itself are searched, because inherit is
			// false. The first one whose DatabaseClass matches wins.
			object[] attrAL=boundToView.GetCustomAttributes(typeof(DBViewClassAttribute),false);
			foreach(DBViewClassAttribute theAttr in attrAL)
			{
				if(theAttr.DatabaseClass==databaseClass)
				{
					return(theAttr);
				}
			}
			// A missing view is an error here, never a null result.
			throw new MetadataException(NNError2.errViewClass, databaseClass.FullName, boundToView.FullName);
		}

		/// <summary>Retrieves the parent class attribute of a class view
		/// </summary>
		/// <returns>A DBViewClassAttribute</returns>
		public DBViewClassAttribute GetParent(Type boundToView)
		{
			if(!HasParent)
			{
				throw new SequenceException(NNError2.errNoViewParent, DatabaseClass.Name, boundToView.FullName);
			}
			String pLinkPath=null;
			// The parent linkpath drops the last segment: "xyz.abc" gives "xyz". "abc" (and
			// ".abc", where pos is 0) gives null, which selects the view without a linkpath.
			int pos=LinkPath.LastIndexOf('.');
			if(pos>0)
			{
				pLinkPath=LinkPath.Substring(0, pos);
			}
			object[] attrAL=boundToView.GetCustomAttributes(typeof(DBViewClassAttribute),false);
			foreach(DBViewClassAttribute theAttr in attrAL)
			{
				// String == compares values, and null == null is true, so the root view is found
				// when pLinkPath is null.
				if(theAttr.LinkPath==pLinkPath)
				{
					return(theAttr);
				}
			}
			throw new MetadataException(NNError2.errNoViewParent2, DatabaseClass.Name, boundToView.FullName);
		}
		/// <summary>Gets the LinkToAttribute through which this classview may be filled in</summary>
		/// <remarks>Parent classview contains the first part of the linkpath, and the linkpath contains the last part.</remarks>
		/// <returns></returns>
		public LinkToAttribute GetLink(Type boundToClass)
		{
			if(!HasParent)
			{
				return(null);
			}
			DBViewClassAttribute parent=GetParent(boundToClass);
			String masterProperty=LinkPath;
			// The last segment names the property on the parent's class: "xyz.abc" gives "abc". A
			// single segment is used whole.
			int pos=LinkPath.LastIndexOf('.');
			if(pos>0)
			{
				masterProperty=LinkPath.Substring(pos+1);
			}
			// The property must be a link. A non-LinkTo value type makes the cast yield null,
			// which is reported below.
			LinkToAttribute retLinkTo=FieldValueAttribute.GetValueType(parent.DatabaseClass, masterProperty) as LinkToAttribute;
			if(retLinkTo==null)
			{
				throw new MetadataException(NNError2.errViewLink, masterProperty, DatabaseClass.FullName, boundToClass.FullName);
			}
			return retLinkTo;
		}

#region IVerifyClassAttribute Members

		/// <summary>
		/// Verification function to check if the parent view exists
		/// </summary>
		/// <param name="boundToClass">Class name this attribute is bound to</param>
		/// <param name="report">Reporting object</param>
		public void VerifyAttribute(System.Type boundToClass, IVerifyReport report)
		{
			
			// The first exception ends the checking, and only its message is reported. Nothing is
			// thrown to the caller.
			try
			{
				object[] attrAL=boundToClass.GetCustomAttributes(typeof(DBViewClassAttribute),false);
				foreach(DBViewClassAttribute theAttr in attrAL)
				{
					if(theAttr.HasParent)
					{
						GetLink(boundToClass);
					}
				}
			}
			catch(Exception e)
			{
				report.ReportError(this, e.Message);
			}

		}

#endregion
	}
}
