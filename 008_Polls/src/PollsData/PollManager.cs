using System;
using System.Collections.Generic;
using Norrinex.ORMapper.Base;

namespace Telerik.Polls
{
	/// <summary>
	/// The polls' data: polls, questions and answers, the addresses that have voted and the counters, on a
	/// mapper provider ("" is the default one). Changes are made in the manager's transaction; the caller
	/// commits it.
	/// </summary>
	public class PollManager
	{
		private OdbDataProvider provider;
		private Transaction transaction;

		public PollManager() : this(String.Empty)
		{
		}

		public PollManager(string providerName) : this(providerName, new Transaction())
		{
		}

		public PollManager(string providerName, Transaction transaction)
		{
			this.provider = OdbDataProvider.GetProvider(providerName == null ? String.Empty : providerName);
			this.transaction = transaction;
		}

		public Transaction Transaction
		{
			get { return transaction; }
		}

		/// <summary>
		/// The polls of the filter's owner that were created on one of its days (any owner, any day where
		/// the filter leaves them empty; every poll for no filter).
		/// </summary>
		public IList<Poll> GetPolls(PollsQueryFilter filter)
		{
			Polls polls = new Polls();
			polls.Provider = provider;
			polls.LoadAll();
			List<Poll> found = new List<Poll>();
			foreach (Poll poll in polls)
			{
				if (filter != null && !String.IsNullOrEmpty(filter.Owner) && poll.Owner != filter.Owner)
					continue;
				if (filter != null && filter.Dates.Count > 0 && !filter.Dates.Contains(poll.CreationDate.Date))
					continue;
				found.Add(poll);
			}
			return found;
		}

		public Poll GetPollById(Guid id)
		{
			Poll poll = new Poll();
			poll.ID = id;
			return (Poll)OdbClass.LoadByPrimaryKey(poll, provider, ObDataCache.Current);
		}

		public Answer GetAnswerById(Guid id)
		{
			Answer answer = new Answer();
			answer.ID = id;
			return (Answer)OdbClass.LoadByPrimaryKey(answer, provider, ObDataCache.Current);
		}

		public Poll CreatePoll()
		{
			Poll poll = new Poll();
			transaction.Create(poll, provider);
			return poll;
		}

		public Question CreateQuestion()
		{
			Question question = new Question();
			transaction.Create(question, provider);
			return question;
		}

		/// <summary>
		/// The vote of an address on a poll; throws when the address has not voted on it.
		/// </summary>
		public IpAddress GetIPAddress(Guid pollId, string ip)
		{
			GetIpAddress addresses = LoadIPAddresses(pollId, ip);
			if (addresses.Count == 0)
				throw new ArgumentException(ip + " has not voted", "ip");
			return addresses[0];
		}

		public void DeleteIPAddress(Guid pollId, string ip)
		{
			foreach (IpAddress address in LoadIPAddresses(pollId, ip))
			{
				transaction.Join(address);
				address.Delete();
			}
		}

		public void CreateIpAddress(IpAddress address)
		{
			transaction.Create(address, provider);
		}

		public void IncrementVoterCount(Guid pollId, int count)
		{
			Poll poll = GetPollById(pollId);
			transaction.Join(poll);
			poll.VoterNumber += count;
		}

		public void IncrementAnswerCount(Guid answerId, int count)
		{
			Answer answer = GetAnswerById(answerId);
			transaction.Join(answer);
			answer.VoteCount += count;
		}

		public void IncrementResultsViews(Guid pollId, int count)
		{
			Poll poll = GetPollById(pollId);
			transaction.Join(poll);
			poll.ResultsBoxDisplayCounter += count;
		}

		private GetIpAddress LoadIPAddresses(Guid pollId, string ip)
		{
			GetIpAddress addresses = new GetIpAddress();
			addresses.Provider = provider;
			addresses.IpAddress = ip;
			addresses.PollID = pollId;
			addresses.LoadAll();
			return addresses;
		}
	}
}
