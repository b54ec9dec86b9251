using System;

namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// An ad hoc query over T: conditions are added at run time with AndCondition / OrCondition
	/// and sent as the columns $cond_type{i}, $cond_or{i}, $cond_property{i} and p{i}.
	/// </summary>
	public class Query<T> : QueryBase<T>
	{
		private System.Collections.Generic.List<object[]> conditions = new System.Collections.Generic.List<object[]>();

		public Query()
		{
		}

		/// <summary>
		/// Adds a condition ANDed to the previous ones. fieldPath names a field of T or a path
		/// through its links ("User_lnk.UserName").
		/// </summary>
		public void AndCondition(string fieldPath, QueryCondition condition, object value)
		{
			conditions.Add(new object[] { fieldPath, condition, value, false });
		}

		/// <summary>
		/// Adds a condition that starts a new group ORed to the previous ones.
		/// </summary>
		public void OrCondition(string fieldPath, QueryCondition condition, object value)
		{
			conditions.Add(new object[] { fieldPath, condition, value, true });
		}

		protected override void nn_SaveQueryData(OdbQuerySerialization serInfo)
		{
			base.nn_SaveQueryData(serInfo);
			for (int i = 1; i <= conditions.Count; i++)
			{
				object[] cond = conditions[i - 1];
				object value = cond[2];
				serInfo.SetValue(String.Format(OdbDataProvider.ConditionPrefix, i), this, cond[1].ToString(), typeof(string));
				serInfo.SetValue(String.Format(OdbDataProvider.AndOrPrefix, i), this, cond[3], typeof(bool));
				serInfo.SetValue(String.Format(OdbDataProvider.FieldNamePrefix, i), this, cond[0], typeof(string));
				serInfo.SetValue(String.Format(OdbDataProvider.ValuePrefix, i), this, value, value != null ? value.GetType() : typeof(object));
			}
		}
	}
}
