/*
 * Tests the jobs sample's persistent classes and its GetJobs and GetJobCategories queries against
 * the site provider of the PostgreSqlDatabase fixture. Before each test, the constructor registers
 * the sample assembly, upgrades the provider and empties both job tables, so the job count in the
 * query test is exact.
 */
using System;
using Norrinex.ORMapper.Base;
using Telerik.Samples.Jobs.Data;
using Telerik.Samples.Jobs.Data.Queries;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The jobs sample (009): its persistent classes and queries on the CMS's PostgreSQL connection.
	/// </summary>
	[Collection("PostgreSQL")]
	public class JobsSampleTests
	{
		private readonly OdbDataProvider provider;

		public JobsSampleTests(PostgreSqlDatabase db)
		{
			provider = db.Site;
			OdbClassManager.RegisterAssembly(typeof(Job).Assembly);
			provider.Upgrade();
			// the fixture starts the counters again
			PostgreSqlDatabase.Execute("DELETE FROM sf_jobs_job; DELETE FROM sf_jobs_jobcategory");
		}

		/// <summary>
		/// Creates the job in the transaction first and then sets its category, its active flag and
		/// a posting date daysAgo days before today.
		/// </summary>
		private Job NewJob(Transaction tran, JobCategory category, bool active, int daysAgo)
		{
			Job job = new Job();
			tran.Create(job, provider);
			job.JobCategory = category;
			job.Active = active;
			job.DatePosted = DateTime.Today.AddDays(-daysAgo);
			return job;
		}

		[Fact]
		public void ActiveJobsOfACategoryAreListedNewestFirst()
		{
			Transaction tran = new Transaction();
			JobCategory category = new JobCategory();
			tran.Create(category, provider);
			category.Category = "Developers " + Guid.NewGuid();
			Job older = NewJob(tran, category, true, 3);
			Job newer = NewJob(tran, category, true, 1);
			// The newest job of all, but inactive, so the Active filter has to leave it out.
			NewJob(tran, category, false, 0);
			tran.Commit();

			GetJobs jobs = new GetJobs();
			jobs.Provider = provider;
			jobs.Active = true;
			jobs.JobCategoryID = category.ID;
			jobs.LoadAll();
			// Newest first: the job posted 1 day ago comes before the one posted 3 days ago.
			Assert.Equal(new long[] { newer.ID, older.ID }, new long[] { jobs[0].ID, jobs[1].ID });
			Assert.Equal(2, jobs.Count);
			Assert.Contains(GetJobCategories.GetResults(), c => c.Category == category.Category);
		}
	}
}
