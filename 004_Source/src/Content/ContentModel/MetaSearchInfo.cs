using System;

namespace Telerik.Cms.Engine
{
	/// <summary>
	/// MetaInfo, extended with search details.
	/// </summary>
	public struct MetaSearchInfo : IMetaSearchInfo
	{
		private MetaValueTypes type;
		private string key;
		private object from;
		private object to;
		private SearchCondition condition;
		private SearchCondition toCondition;
		JoinType joinType;

		/// <summary>
		/// Constructs a simple MetaSearchInfo
		/// </summary>
		/// <param name="type">Value type.</param>
		/// <param name="key">Field name.</param>
		/// <param name="value">Value to look for.</param>
		public MetaSearchInfo(MetaValueTypes type, string key, object value)
		{
			this.type = type;
			this.key = key;
			this.from = value;
			this.to = null;
			this.condition = SearchCondition.Equal;
			this.toCondition = SearchCondition.Equal;
			this.joinType = JoinType.And;
		}

		/// <summary>
		/// Constructs a simple MetaSearchInfo
		/// </summary>
		/// <param name="type">Value type.</param>
		/// <param name="key">Field name.</param>
		/// <param name="value">Value to look for.</param>
		/// <param name="joinType">How this condition relates to the following.</param>
		public MetaSearchInfo(MetaValueTypes type, string key, object value, JoinType joinType)
			: this(type, key, value)
		{
			this.joinType = joinType;
		}

		/// <summary>
		/// Constructs a simple MetaSearchInfo
		/// </summary>
		/// <param name="type">Value type.</param>
		/// <param name="key">Field name.</param>
		/// <param name="value">Value to look for.</param>
		/// <param name="condition">Condition comparing the target value to the value being looked for.</param>
		public MetaSearchInfo(MetaValueTypes type, string key, object value, SearchCondition condition)
			: this(type, key, value)
		{
			this.condition = condition;
		}

		/// <summary>
		/// Constructs a simple MetaSearchInfo
		/// </summary>
		/// <param name="type">Value type.</param>
		/// <param name="key">Field name.</param>
		/// <param name="value">Value to look for.</param>
		/// <param name="condition">Condition comparing the target value to the value being looked for.</param>
		/// <param name="joinType">How this condition relates to the following.</param>
		public MetaSearchInfo(MetaValueTypes type, string key, object value, SearchCondition condition, JoinType joinType)
			: this(type, key, value, condition)
		{
			this.joinType = joinType;
		}

		/// <summary>
		/// Constructs a more complex MetaSearchInfo
		/// </summary>
		/// <param name="type">Value type.</param>
		/// <param name="key">Field name.</param>
		/// <param name="from">Lower bound of the condition, when using range conditions.</param>
		/// <param name="to">Upper bound of the condition, when using range conditions.</param>
		public MetaSearchInfo(MetaValueTypes type, string key, object from, object to)
			: this(type, key, from)
		{
			this.to = to;
		}

		/// <summary>
		/// Constructs a more complex MetaSearchInfo, with a filied that uses conditions up to two.
		/// </summary>
		/// <param name="type">Value type.</param>
		/// <param name="key">Field name.</param>
		/// <param name="from">Lower bound of the condition, when using range conditions.</param>
		/// <param name="fromCondition">For range conditions - see Condition.</param>
		/// <param name="to">Upper bound of the condition.</param>
		/// <param name="toCondition">Condition comparing the upper bound to the target value.</param>
		public MetaSearchInfo(MetaValueTypes type, string key, object from, SearchCondition fromCondition, object to, SearchCondition toCondition)
			: this(type, key, from, to)
		{
			this.condition = fromCondition;
			this.toCondition = toCondition;
		}

		/// <summary>
		/// Constructs a more complex MetaSearchInfo, with a filied that uses conditions up to two.
		/// </summary>
		/// <param name="type">Value type.</param>
		/// <param name="key">Field name.</param>
		/// <param name="from">Lower bound of the condition, when using range conditions.</param>
		/// <param name="fromCondition">For range conditions - see Condition.</param>
		/// <param name="to">Upper bound of the condition.</param>
		/// <param name="toCondition">Condition comparing the upper bound to the target value.</param>
		/// <param name="joinType">How this condition relates to the following.</param>
		public MetaSearchInfo(MetaValueTypes type, string key, object from, SearchCondition fromCondition, object to, SearchCondition toCondition, JoinType joinType)
			: this(type, key, from, fromCondition, to, toCondition)
		{
			this.joinType = joinType;
		}


		/// <summary>
		/// Value type.
		/// </summary>
		public MetaValueTypes ValueType
		{
			get { return type; }
		}

		/// <summary>
		/// Field name.
		/// </summary>
		public string Key
		{
			get { return key; }
		}

		/// <summary>
		/// Value to look for.
		/// </summary>
		public object From
		{
			get { return this.from; }
		}

		/// <summary>
		/// Range - upper bound.
		/// </summary>
		public object To
		{
			get { return this.to; }
		}

		/// <summary>
		/// Condition comparing the target value to the value being looked for.
		/// </summary>
		public SearchCondition Condition
		{
			get { return this.condition; }
		}

		
		/// <summary>
		/// Condition comparing the target value to the upper bound of the interval, if interval search.
		/// </summary>
		public SearchCondition ToCondition
		{
			get { return this.toCondition; }
		}

		/// <summary>
		/// How this condition relates to the following.
		/// </summary>
		public JoinType JoinType
		{
			get { return this.joinType; }
		}
	}
}
