/*
 * Stores text content items, their metadata and named variables in a database through an
 * object-relational mapper, with every record scoped to one application name. Initialize must run
 * first: it binds the data provider from the configured connection string name, renames an older
 * metadata column on SQL Server, upgrades the schema and reads the application name that the other
 * methods use. Saving and deleting go through mapper transactions: an item that already has a
 * transaction is committed in it, and otherwise a new one creates or joins it. Every list overload
 * of GetContent ends in the full overload, which filters, counts, sorts and pages in memory.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using Telerik;
using Telerik.Cms.Engine;
using Telerik.Cms.Engine.PersistentObjects;
using Telerik.Cms.Engine.Resources;
using Norrinex.ORMapper.Base;

namespace Telerik.Cms.Engine
{
	/// <summary>
	/// Default content provider that uses ORMapper to use database for storing data
	/// </summary>
	public class DefaultContentProvider : ContentProviderBase
	{
		///<inheritdoc/>
		public override string Application
		{
			get { return app; }
		}

		///<inheritdoc/>
		public override void SetVariable(string name, string value)
		{
			// The variable's key is the application plus the name. A stored variable is joined to
			// the transaction and a missing one is created, and the value is assigned before the
			// commit.
			Transaction t = new Transaction();
			PersistentObjects.Variable v = new PersistentObjects.Variable();
			v.Application = app;
			v.Name = name;

			PersistentObjects.Variable current = (PersistentObjects.Variable)OdbClass.LoadByPrimaryKey(v, odbProvider, ObDataCache.Current);
			if (current == null)
				t.Create((current = v), OdbProvider);
			else
				t.Join(current);
			current.Value = value;
			t.Commit();
		}

		///<inheritdoc/>
		public override string GetVariable(string name)
		{
			// A missing variable yields an empty string, so callers cannot tell it apart from a
			// stored empty value.
			PersistentObjects.Variable v = (PersistentObjects.Variable)OdbClass.LoadByPrimaryKey(new PersistentObjects.Variable() { Application = app, Name = name }, odbProvider, ObDataCache.Current);
			if (v != null)
				return v.Value;
			return string.Empty;
		}

		///<inheritdoc/>
		public override IContent CreateContent(string mimeType)
		{
			return CreateContent(mimeType, Guid.Empty);
		}

		///<inheritdoc/>
		public override IContent CreateContent(string mimeType, Guid id)
		{
			// An empty string throws ArgumentNullException just as null does.
			if (string.IsNullOrEmpty(mimeType))
				throw new ArgumentNullException("mimeType");

			Transaction t = new Transaction();
			// Only MIME types beginning with "text" are accepted, and the match is case-sensitive:
			// "text/html" works, while "image/png" or "Text/html" reach the NotSupportedException.
			if (mimeType.StartsWith("text"))
			{
				TextContent tc = new TextContent();
				tc.ID = id;
				tc.MimeType = mimeType;
				tc.Application = Application;
				
				// The creation is registered in a transaction that is not committed here;
				// SaveContent is what persists the item.
				t.Create(tc, OdbProvider);
				return tc;
			}
			throw new NotSupportedException(string.Format(Messages.NotSupportedMimeType, mimeType));
		}

		///<inheritdoc/>
		public override void SaveContent(IContent content)
		{
			if (content == null)
				throw new ArgumentNullException("content");

			// An IContent that is not the mapper class is copied by SetContentBase into a loaded
			// or newly created mapper item.
			CmsContentBase odbContent = null;

			//check for custom implementation of IContent interface
			if (!(content is CmsContentBase))
				//mapping between the general IContent interface and the odb class
				odbContent = SetContentBase(content);
			else
				odbContent = (CmsContentBase)content;

			// An item loaded through a different data provider is rejected with
			// InvalidOperationException.
			IOdbClass iOdbContent = odbContent;

			//persisting
			if (iOdbContent.Provider != OdbProvider)
				throw new InvalidOperationException(Messages.ItemBelongsToOtherProvider);

			// A transaction opened earlier, for example by CreateContent or GetContent, is reused.
			// Otherwise an item in the New state is created and any other item is joined.
			Transaction t = iOdbContent.CurrentTransaction;
			if (t == null)
			{
				t = new Transaction();
				if (iOdbContent.CurrentState == OdbObjectStates.New)
					t.Create(iOdbContent, odbProvider);
				else
					t.Join(iOdbContent);
			}
			t.Commit();
		}

		///<inheritdoc/>
		public override void DeleteContent(Guid id)
		{
			// GetContent returns null for Guid.Empty or an unknown id, so that case ends in the
			// ArgumentNullException of the overload below.
			DeleteContent(this.GetContent(id));
		}

		///<inheritdoc/>
		public override void DeleteContent(IContent content)
		{
			if (content == null)
				throw new ArgumentNullException("content");
			// Unlike SaveContent, a custom IContent is not copied here; it throws
			// NotSupportedException.
			CmsContentBase odbContent = content as CmsContentBase;
			if (odbContent == null)
				throw new NotSupportedException(string.Format(Messages.NotSupportedType, content.GetType().Name));

			//check for delete
			IOdbClass iOdbContent = odbContent;
			if (iOdbContent.Provider != OdbProvider)
				throw new InvalidOperationException(Messages.ItemBelongsToOtherProvider);

			Transaction t = iOdbContent.CurrentTransaction;
			if (t == null)
			{
				t = new Transaction();
				t.Join(iOdbContent);
			}
			// The item is marked deleted only after it belongs to a transaction, which is then
			// committed.
			odbContent.Delete();
			t.Commit();
		}

		///<inheritdoc/>
		public override IContent GetContent(Guid id)
		{
			// Guid.Empty returns null without querying the database.
			if (id == Guid.Empty)
				return null;
			// A prototype holding only the key fields, ID and Application, is passed to the
			// lookup, so an item with that ID under another application is not found.
			CmsContentBase odbContent = new CmsContentBase();
			odbContent.ID = id;
			odbContent.Application = Application;
			odbContent = (CmsContentBase)OdbClass.LoadByPrimaryKey(odbContent, OdbProvider, ObDataCache.Current);
			// A loaded item that is neither Dirty nor Persistent is joined to a new transaction,
			// so a later SaveContent or DeleteContent can commit through it.
			if (odbContent != null && odbContent.CurrentState != OdbObjectStates.Dirty && odbContent.CurrentState != OdbObjectStates.Persistent)
				new Transaction().Join(odbContent);
			return odbContent;
		}

		///<inheritdoc/>
		public override IList GetContent()
		{
			int total = 0;
			// From 0 and max 0 mean no paging; the computed total is discarded.
			return GetContent(0, 0, ref total);
		}

		///<inheritdoc/>
		public override IList GetContent(string sortExp)
		{
			int total = 0;
			return GetContent(0, 0, ref total, sortExp);
		}

		///<inheritdoc/>
		public override IList GetContent(int from, int max, ref int total)
		{
			return GetContent(from, max, ref total, string.Empty);
		}

		///<inheritdoc/>
		public override IList GetContent(int from, int max, ref int total, string sortExp)
		{
			return GetContent(from, max, ref total, sortExp, null);
		}

		///<inheritdoc/>
		public override IList GetContent(params IMetaSearchInfo[] filter)
		{
			int total = 0;
			return GetContent(0, 0, ref total, string.Empty, filter);
		}

		///<inheritdoc/>
		public override IList GetContent(string sortExp, params IMetaSearchInfo[] filter)
		{
			int total = 0;
			return GetContent(0, 0, ref total, sortExp, filter);
		}
		
		///<inheritdoc/>
		public override IList GetContent(int from, int max, ref int total, params IMetaSearchInfo[] filter)
		{
			return GetContent(from, max, ref total, string.Empty, filter);			
		}

		///<inheritdoc/>
		public override IList GetContent(int from, int max, ref int total, string sortExp, params IMetaSearchInfo[] filter)
		{
			QueryBase<CmsContentBase> query; 
			
			//make an optimized query if only one filter is given
			if (filter != null && filter.Length == 1)
			{
				// With exactly one filter the search runs in the database on the metadata rows,
				// and the parent item of each matching row is collected. The filter's JoinType
				// plays no part here.
				IMetaSearchInfo info = filter[0];
				//make a general meta search
				MetaDataQuery q = new MetaDataQuery();
				q.Provider = odbProvider;
				q.AndCondition("Application", QueryCondition.EqualTo, Application);
				QueryCondition condition = (QueryCondition)info.Condition;
				q.AndCondition("Key", QueryCondition.EqualTo, info.Key);
				if (info.To == null)
				{
					switch (info.ValueType)
					{
						case MetaValueTypes.ShortText:
							{
								string val;
								// Like wraps the value in wildcards, so "news" becomes "%news%";
								// any other condition passes the value unchanged.
								if (condition == QueryCondition.Like)
									val = string.Format("%{0}%", info.From);
								else
									val = (string)info.From;
								q.AndCondition("ShortText", condition, val);
								break;
							}
						case MetaValueTypes.LongText:
							{
								{
									string val;
									if (condition == QueryCondition.Like)
										val = "%"+info.From+"%";
									else
										val = (string)info.From;
									q.AndCondition("LongText", condition, val);
									break;
								}
							}
						case MetaValueTypes.DateTime:
							{
								// Dates are compared in UTC, converted by GetUtcTime.
								DateTime val = GetUtcTime(info.From);
								q.AndCondition("DateTime", condition, val);
								break;
							}
						case MetaValueTypes.Integer:
							q.AndCondition("IntegerValue", condition, info.From);
							break;
						case MetaValueTypes.FloatingPoint:
							q.AndCondition("FloatValue", condition, info.From);
							break;
					}
				}
				else
					AndRangeConditions(q, info, condition);
				q.LoadAll();
				query = new ContentQuery();
				q.ForEach(delegate(MetaData md) { query.Add(md.Parent);	});
			}
			else
			{
				// With no filter or several filters, all items of the application are loaded and
				// then filtered in memory.
				ContentQuery q = new ContentQuery();
				q.Provider = odbProvider;
				q.Application = Application;
				q.LoadAll();
				
				if(filter != null)
					q.Filter(delegate(CmsContentBase item){
						// the filters joined by And make a group; a filter joined by Or to the next one closes its group
						bool group = true;
						JoinType join = JoinType.And;
						foreach (IMetaSearchInfo info in filter)
					{
						if (join == JoinType.Or)
						{
							if (group)
								return true;
							group = true;
						}
						bool result = false;
						System.IComparable valA = (System.IComparable)item.GetMetaData(info.Key);
						// The == operator compares references, so this branch mostly catches both
						// values being null; equal boxed values fall through to the typed
						// comparison.
						if (valA == info.From)
						{
							//do nothing - this is match
							result = true;
						}
						else if (valA == null || info.From == null)
							result = false;
						else
						{
							switch (info.ValueType)
							{
								case MetaValueTypes.ShortText:
								case MetaValueTypes.LongText:
									{
										string txtA = (string)(object)valA, txtB = (string) info.From;
										// Text matching ignores case. Like is a substring test and
										// every other condition tests equality.
										if (info.Condition == SearchCondition.Like)
											result = txtA.ToLower().Contains(txtB.ToLower());
										else
											result = txtA.ToLower().Equals(txtB.ToLower());
										break;
									}
								case MetaValueTypes.DateTime:
								case MetaValueTypes.Integer:
								case MetaValueTypes.FloatingPoint:
									// From is converted to the stored value's type before
									// comparing; a stored int 5 against From "3" converts "3" to
									// 3, and valR is positive. A condition not listed below leaves
									// result false.
									int valR = valA.CompareTo(Convert.ChangeType(info.From, valA.GetType()));
									switch(info.Condition)
									{
										case SearchCondition.Equal:
											result = valR == 0;
											break;
										case SearchCondition.GreaterOrEqual:
											result = valR >= 0;
											break;
										case SearchCondition.GreaterThen:
											result = valR > 0;
											break;
										case SearchCondition.LessOrEqual:
											result = valR <= 0;
											break;
										case SearchCondition.LessThen:
											result = valR < 0;
											break;
									}
									break;
							}
							// When To is set, the second bound of the range must also hold.
							if (result && info.To != null)
								result = MatchesTo(valA, info);
						}
						//set the result AND/OR
						group = group && result;
						// Filters A joined by And, B joined by Or, and C evaluate as (A and B) or
						// C: at C the previous join is Or, so a true group returns early and a new
						// group starts.
						join = info.JoinType;
					}
					return group;
				});
				query = q;
			}
			// The total counts the filtered items before paging.
			total = query.Count;
			//do sort of the items
			Sort(ref query, sortExp);

			// From 10 and max 5 take indexes 10 through 14; max 0 with from above 0 takes
			// everything from that index on; a from past the end yields an empty list.
			if (max > 0 || from > 0)
			{
				ContentQuery filtered = new ContentQuery();
				filtered.Provider = odbProvider;
				if (max == 0)
					max = query.Count;
				for (int index = from; index < from + max && index < query.Count; ++index)
					filtered.Add(query[index]);
				query = filtered;
			}
			return query;
		}

		///<inheritdoc/>
		public override IList GetMetaData(params IMetaSearchInfo[] filter)
		{
			MetaDataQuery query = new MetaDataQuery();
			query.Provider = odbProvider;
			//all the meta data if no filter is given; a filter joined by Or to the next one starts a new group of conditions
			if (filter == null || filter.Length == 0)
				query.AndCondition("Application", QueryCondition.EqualTo, Application);
			// Starting with Or makes the first filter, and each filter after an Or-joined one,
			// begin its conditions with an OrCondition on Application before its And conditions.
			JoinType join = JoinType.Or;
			foreach (IMetaSearchInfo info in filter ?? new IMetaSearchInfo[0])
			{
				if (join == JoinType.Or)
					query.OrCondition("Application", QueryCondition.EqualTo, Application);
				join = info.JoinType;
				QueryCondition condition = (QueryCondition)info.Condition;
				query.AndCondition("Key", QueryCondition.EqualTo, info.Key);
				if (info.To == null)
				{
					switch (info.ValueType)
					{
						case MetaValueTypes.ShortText:
							{
								string val;
								if (condition == QueryCondition.Like)
									val = string.Format("%{0}%", info.From);
								else
									val = (string)info.From;
								query.AndCondition("ShortText", condition, val);
								break;
							}
						case MetaValueTypes.LongText:
							{
								{
									string val;
									if (condition == QueryCondition.Like)
										val = "%" + info.From + "%";
									else
										val = (string)info.From;
									query.AndCondition("LongText", condition, val);
									break;
								}
							}
						case MetaValueTypes.DateTime:
							{
								DateTime val = GetUtcTime(info.From);
								query.AndCondition("DateTime", condition, val);
								break;
							}
						case MetaValueTypes.Integer:
							query.AndCondition("IntegerValue", condition, info.From);
							break;
						case MetaValueTypes.FloatingPoint:
							query.AndCondition("FloatValue", condition, info.From);
							break;
					}
				}
				else
					AndRangeConditions(query, info, condition);
			}
			query.LoadAll();
			return query;
		}

		/// <summary>
		/// Null becomes DateTime.MinValue, a long is read with FromBinary, a double as an OLE
		/// Automation date, and a string is parsed with the current culture. Any other type throws
		/// InvalidCastException.
		/// </summary>
		private DateTime GetUtcTime(object data)
		{
			if (data == null)
				return DateTime.MinValue;
			if (data is DateTime)
				return ((DateTime)data).ToUniversalTime();
			if (data is long)
				return DateTime.FromBinary((long)data).ToUniversalTime();
			if (data is double)
				return DateTime.FromOADate((double)data).ToUniversalTime();
			if (data is string)
				return DateTime.Parse((string)data).ToUniversalTime();
			throw new InvalidCastException(string.Format(Messages.CannotConvertToDateTime, data.GetType().FullName));
		}

		/// <summary>
		/// The conditions of a range (info.To set) on the meta data's value field.
		/// </summary>
		private void AndRangeConditions(MetaDataQuery q, IMetaSearchInfo info, QueryCondition condition)
		{
			// Both bounds of a date range are converted to UTC before being applied.
			object fromValue = info.From, toValue = info.To;
			if (info.ValueType == MetaValueTypes.DateTime)
			{
				fromValue = GetUtcTime(info.From);
				toValue = GetUtcTime(info.To);
			}
			// The value type chooses the column, and ShortText is the fallback.
			string field = info.ValueType == MetaValueTypes.Integer ? "IntegerValue" :
				info.ValueType == MetaValueTypes.FloatingPoint ? "FloatValue" :
				info.ValueType == MetaValueTypes.DateTime ? "DateTime" :
				info.ValueType == MetaValueTypes.LongText ? "LongText" : "ShortText";
			// A null From leaves only the upper bound. Integer From 1 with GreaterOrEqual and To
			// 10 with LessOrEqual give IntegerValue >= 1 and IntegerValue <= 10.
			if (info.From != null)
				q.AndCondition(field, condition, fromValue);
			q.AndCondition(field, (QueryCondition)info.ToCondition, toValue);
		}

		/// <summary>
		/// To is converted to the stored value's type and tested with ToCondition; a condition not
		/// listed returns false.
		/// </summary>
		private bool MatchesTo(IComparable val, IMetaSearchInfo info)
		{
			int valR = val.CompareTo(Convert.ChangeType(info.To, val.GetType()));
			switch ((SearchCondition)info.ToCondition)
			{
				case SearchCondition.Equal: return valR == 0;
				case SearchCondition.GreaterOrEqual: return valR >= 0;
				case SearchCondition.GreaterThen: return valR > 0;
				case SearchCondition.LessOrEqual: return valR <= 0;
				case SearchCondition.LessThen: return valR < 0;
			}
			return false;
		}

		///<inheritdoc/>
		/// <param name="sortExp">Тhe expression should be in the following format: [field] [ASC|DESC]</param>
		public void Sort(ref QueryBase<CmsContentBase> query, string sortExp)
		{
			// Only the first comma-separated part is used, so "Title DESC, Date" sorts by Title
			// descending. The direction must be exactly "DESC"; any other text sorts ascending.
			if (!string.IsNullOrEmpty(sortExp))
			{
				string direction = null;
				string[] expr = sortExp.Split(',');
				string[] parts = expr[0].Split(' ');
				string field = parts[0].Trim();
				if (parts.Length > 1)
					direction = parts[1].Trim();

				System.ComponentModel.ListSortDirection sortOrder = direction == "DESC" ? System.ComponentModel.ListSortDirection.Descending : System.ComponentModel.ListSortDirection.Ascending;
				query.Sort(delegate(CmsContentBase itm1, CmsContentBase itm2)
					{
						IComparable valA = (IComparable)itm1.GetMetaData(field);
						object valB = itm2.GetMetaData(field);
						// A null first value counts as smaller than any value, and two nulls count
						// as equal.
						if (valA == null)
						{
							if (valB == null)
								return 0;
							return -1;}
						return valA.CompareTo(valB);
					}, sortOrder);
			}
		}

		/// <summary>
		/// If no item has the source's ID, CreateContent makes a new one with Guid.Empty as its ID
		/// rather than the source's ID. Then the content and the value of each key in MetaKeys.Keys
		/// are copied.
		/// </summary>
		private CmsContentBase SetContentBase(IContent content)
		{
			IContent c = this.GetContent(content.ID);
			if (c == null)
				c = this.CreateContent(content.MimeType);
			c.Content = content.Content;

			foreach (string k in MetaKeys.Keys)
				//copy the metadata
				c.SetMetaData(k, content.GetMetaData(k));
			return (CmsContentBase)c;
		}

		#region internal
		/// <summary>
		/// Both fields are set by Initialize and read by every data method.
		/// </summary>
		private Norrinex.ORMapper.Base.OdbDataProvider odbProvider;
		private string app;

		private Norrinex.ORMapper.Base.OdbDataProvider OdbProvider
		{
			get { return odbProvider; }
		}

		///<inheritdoc/>
		public override void Initialize(string name, NameValueCollection config)
		{
			if (string.IsNullOrEmpty(name))
				name = "DefaultContentProvider";
			// A missing or empty description is replaced by the default message.
			if(string.IsNullOrEmpty(config["description"]))
			{
				config.Remove("description");
				config.Add("description", Messages.DefaultContentProviderDescription);
			}
			
			System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();

			// The mapper is initialized with this assembly before the connection is made.
			Norrinex.ORMapper.Base.DataConnection.Initialize(false, assembly);
			odbProvider = DataAccess.NorrinexHelper.SetConnection(config["connectionStringName"], name);

			//fix rename of key to keyvalue
			if (odbProvider is Norrinex.ORMapper.DataProviders.SqlServer2000Provider ||
				odbProvider is Norrinex.ORMapper.DataProviders.SqlServer2005Provider)
			{
				// On SQL Server 2000 or 2005, the catalog is checked for a column named Key in
				// sf_CmsContentMetaData. It is renamed to KeyValue only while it exists, so the
				// rename happens once.
				Norrinex.ORMapper.DataProviders.SQLDataProvider sql = odbProvider as Norrinex.ORMapper.DataProviders.SQLDataProvider;
				Norrinex.ORMapper.DataProviders.Connection conn = sql.GetConnection();
				System.Data.IDbCommand cmd = conn.CreateCommand();
				cmd.CommandText = "SELECT count(*) FROM INFORMATION_SCHEMA.Columns WHERE table_name='sf_CmsContentMetaData' AND column_name='Key'";
				int count = (int)cmd.ExecuteScalar();
				if (count > 0)
				{
					conn.BeginTransaction();
					try
					{
						cmd = conn.CreateCommand();
						cmd.CommandText = "sp_rename 'sf_CmsContentMetaData.[Key]', 'KeyValue'";
						cmd.ExecuteNonQuery();
						conn.Commit();
					}
					finally
					{
						// The transaction is ended in every case but committed only when the
						// rename succeeds.
						conn.EndTransaction();
					}
				}
			}
			// The schema upgrade runs after the rename.
			odbProvider.Upgrade();
			app = ApplicationHelper.GetApplication(config);
			// The base class is initialized before name and connectionStringName are removed from
			// the configuration.
			base.Initialize(name, config);
			config.Remove("name");
			config.Remove("connectionStringName");
		}
		#endregion
	}
}
