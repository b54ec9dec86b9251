using System;
using System.Collections.Generic;

namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// A condition of a declared query, placed on a query parameter. ConditionField names the field
	/// of the queried class, or a path through its links ("User_lnk.ApplicationId"). Conditions of the
	/// same ConditionSet are ANDed, the sets are ORed. An Optional condition also holds when the
	/// parameter is NULL.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
	public class QueryConditionAttribute : Attribute
	{
		private QueryCondition condition = QueryCondition.EQ;
		private string conditionField;
		private bool optional;
		private int conditionSet;

		public QueryConditionAttribute()
		{
		}

		public QueryConditionAttribute(QueryCondition condition)
		{
			this.condition = condition;
		}

		public QueryCondition Condition
		{
			get { return condition; }
			set { condition = value; }
		}

		public QueryCondition QueryCondition
		{
			get { return condition; }
			set { condition = value; }
		}

		public string ConditionField
		{
			get { return conditionField; }
			set { conditionField = value; }
		}

		public bool Optional
		{
			get { return optional; }
			set { optional = value; }
		}

		public int ConditionSet
		{
			get { return conditionSet; }
			set { conditionSet = value; }
		}

		/// <summary>
		/// The links walked from the queried class to the class holding the condition field
		/// </summary>
		public List<LinkToAttribute> ConditionFieldLinks(OdbClassManager.OdbClassInfo queryClass)
		{
			List<LinkToAttribute> links = new List<LinkToAttribute>();
			string[] path = conditionField.Split('.');
			OdbClassManager.OdbClassInfo current = queryClass;
			for (int i = 0; i < path.Length - 1; i++)
			{
				LinkToAttribute lta = FindField(current, path[i]) as LinkToAttribute;
				if (lta == null)
					throw new Norrinex.ORMapper.Exceptions.MetadataException(NNError2.errLinkName, path[i], current.ActualClass.Name);
				links.Add(lta);
				current = OdbClassManager.GetClassInfo(lta.PropertyType, true);
			}
			return links;
		}

		/// <summary>
		/// The class holding the condition field
		/// </summary>
		public OdbClassManager.OdbClassInfo TargetClass(OdbClassManager.OdbClassInfo queryClass)
		{
			List<LinkToAttribute> links = ConditionFieldLinks(queryClass);
			if (links.Count == 0)
				return queryClass;
			return OdbClassManager.GetClassInfo(links[links.Count - 1].PropertyType, true);
		}

		/// <summary>
		/// The field the condition compares
		/// </summary>
		public FieldValueAttribute ConditionFieldInfo(OdbClassManager.OdbClassInfo queryClass)
		{
			string[] path = conditionField.Split('.');
			OdbClassManager.OdbClassInfo target = TargetClass(queryClass);
			FieldValueAttribute fva = FindField(target, path[path.Length - 1]);
			if (fva == null)
				target.Find(path[path.Length - 1], true);
			return fva;
		}

		private static FieldValueAttribute FindField(OdbClassManager.OdbClassInfo info, string name)
		{
			FieldValueAttribute fva = info.FindByPropertyName(name, false);
			if (fva == null)
				fva = info.Find(name, false);
			return fva;
		}
	}
}
