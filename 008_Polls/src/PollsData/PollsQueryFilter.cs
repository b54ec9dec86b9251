using System;
using System.Collections.Generic;

namespace Telerik.Polls
{
	/// <summary>
	/// Which polls PollManager.GetPolls lists (kept in the view state of the admin's controls): the polls of
	/// an owner, and the polls created on one of the given days. An empty filter lists every poll.
	/// </summary>
	[Serializable]
	public class PollsQueryFilter
	{
		private string owner;
		private List<DateTime> dates = new List<DateTime>();

		public string Owner
		{
			get { return owner; }
			set { owner = value; }
		}

		public List<DateTime> Dates
		{
			get { return dates; }
		}
	}
}
