/*
 * Runs the object mapper against PostgreSQL and checks schema creation, saving in transactions,
 * dates, stale updates, queries, relations and unique indexes. PostgreSqlDatabase is shared by the
 * classes in the PostgreSQL xUnit collection: built once, it opens the configured connection,
 * drops the test tables, opens its own provider, makes it the default under the empty name and
 * builds the schema. Each test first deletes the rows, so tests share one schema but start from
 * empty tables; Scalar and Execute open their own short-lived Npgsql connections, apart from the
 * mapper.
 */
using System;
using System.Data;
using System.Data.Common;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.DataProviders;
using Npgsql;
using Tests.Model;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The mapper on the PostgreSQL database that test.sh prepares: one provider, its schema made by Upgrade().
	/// It is the fixture of the tests that read the configuration or use System.Web: under Mono, the first
	/// use of System.Web's hosting classes (HostingEnvironment, HttpRuntime) replaces the configuration
	/// system with the web one, which outside a web application no longer reads the tests' App.config.
	/// The connection the code caches from the configuration is opened here, before that happens.
	/// </summary>
	public class PostgreSqlDatabase
	{
		public const string ConnectionString =
			"Host=127.0.0.1;Port=5432;Database=sitefinity_test;Username=sitefinity;Password=sitefinity";

		public readonly SQLCommonProvider Provider;
		public readonly OdbDataProvider Site, SiteDefault;

		public PostgreSqlDatabase()
		{
			// Must come before anything touches the web hosting classes, as the summary says; kept
			// so a test can check that later calls reuse this provider.
			Site = Telerik.DataAccess.NorrinexHelper.SetConnection("Sitefinity", "TestProvider");
			// The default provider at this point, which the NorrinexHelper test expects to be the
			// configured one, read before the test provider takes over the empty name.
			SiteDefault = OdbDataProvider.GetProvider("");
			// The model is registered before Upgrade, which builds its tables.
			TestModel.Register();
			// CASCADE removes tables left by an earlier run along with what depends on them, so
			// Upgrade starts from nothing.
			Execute("DROP TABLE IF EXISTS test_line, test_order, nn_counters CASCADE");
			Provider = new SQLCommonProvider("pgtest");
			// Identifiers are quoted with double quotes, as PostgreSQL expects.
			Provider.QuoteFormat = "\"{0}\"";
			Provider.Open(NpgsqlFactory.Instance, ConnectionString);
			// From here the test provider is the default under the empty name; the queries, which
			// are given no provider, read through it.
			OdbDataProvider.SetProvider("", Provider);
			Provider.Upgrade();
		}

		public static object Scalar(string sql)
		{
			using (NpgsqlConnection con = new NpgsqlConnection(ConnectionString))
			{
				con.Open();
				// The first column of the first row; count(*) comes back as a long, which is why
				// the tests compare with 1L.
				return new NpgsqlCommand(sql, con).ExecuteScalar();
			}
		}

		public static void Execute(string sql)
		{
			using (NpgsqlConnection con = new NpgsqlConnection(ConnectionString))
			{
				con.Open();
				new NpgsqlCommand(sql, con).ExecuteNonQuery();
			}
		}
	}

	/// <summary>
	/// Puts the classes with this collection name under one PostgreSqlDatabase instance and runs
	/// them one after another.
	/// </summary>
	[CollectionDefinition("PostgreSQL")]
	public class PostgreSqlCollection : ICollectionFixture<PostgreSqlDatabase> { }

	[Collection("PostgreSQL")]
	public class PostgreSqlMapperTests
	{
		private readonly OdbDataProvider provider;
		private readonly PostgreSqlDatabase fixture;

		public PostgreSqlMapperTests(PostgreSqlDatabase db)
		{
			fixture = db;
			provider = db.Provider;
			// xUnit creates a new instance for each test, so each test starts with both tables
			// empty.
			PostgreSqlDatabase.Execute("DELETE FROM test_line; DELETE FROM test_order");
		}

		private TestOrder NewOrder(Transaction tran, string name, int amount, bool active)
		{
			TestOrder order = new TestOrder();
			// The object is attached with the provider before its fields are set, and is written
			// on Commit.
			tran.Create(order, provider);
			order.Name = name;
			order.Amount = amount;
			order.Active = active;
			return order;
		}

		private TestOrder Load(Guid id, ObDataCache cache)
		{
			TestOrder key = new TestOrder();
			key.ID = id;
			// Loads through a key object carrying only the ID; tests pass a new cache to read from
			// the database, and the result is null when no row has the ID.
			return (TestOrder)OdbClass.LoadByPrimaryKey(key, provider, cache);
		}

		[Fact]
		public void UpgradeCreatesTheSchemaAndASecondUpgradeChangesNothing()
		{
			Assert.Equal(1L, PostgreSqlDatabase.Scalar(
				"SELECT count(*) FROM information_schema.columns WHERE table_name = 'test_order' AND column_name = 'name' AND udt_name = 'varchar'"));
			Assert.Equal(1L, PostgreSqlDatabase.Scalar(
				"SELECT count(*) FROM pg_indexes WHERE indexname = 'test_order_name' AND indexdef LIKE 'CREATE UNIQUE INDEX%'"));
			// Upgrade left nothing to change, whichever argument is passed.
			Assert.Empty(provider.GetSchemaChanges(true));
			Assert.Empty(provider.GetSchemaChanges(false));
		}

		[Fact]
		public void ObjectsAreCreatedLoadedModifiedAndDeletedInTransactions()
		{
			Transaction tran = new Transaction();
			TestOrder order = NewOrder(tran, "first", 10, true);
			tran.Commit();
			Guid id = order.ID;

			TestOrder loaded = Load(id, new ObDataCache());
			Assert.Equal("first", loaded.Name);
			Assert.Equal(10, loaded.Amount);
			Assert.True(loaded.Active);

			tran = new Transaction();
			// Join attaches a loaded object so its changes are saved on Commit.
			tran.Join(loaded);
			loaded.Amount = 20;
			tran.Commit();
			Assert.Equal(20, Load(id, new ObDataCache()).Amount);

			// A rollback leaves the database as it was
			tran = new Transaction();
			tran.Join(loaded);
			loaded.Amount = 30;
			tran.Rollback();
			Assert.Equal(20, Load(id, new ObDataCache()).Amount);

			tran = new Transaction();
			tran.Delete(loaded);
			tran.Commit();
			Assert.Null(Load(id, new ObDataCache()));
		}

		[Fact]
		public void AUtcDateIsStoredInUniversalTimeAndReadBackAsLocalTime()
		{
			DateTime local = new DateTime(2026, 7, 1, 12, 30, 15, DateTimeKind.Local);
			Transaction tran = new Transaction();
			TestOrder order = NewOrder(tran, "dated", 1, true);
			order.Created = local;
			tran.Commit();

			// The column holds the universal time of the local value, so the stored value depends
			// on the machine's time zone; loading converts it back to the same local value.
			Assert.Equal(local.ToUniversalTime(), (DateTime)PostgreSqlDatabase.Scalar("SELECT created FROM test_order"));
			Assert.Equal(local, Load(order.ID, new ObDataCache()).Created);
		}

		[Fact]
		public void AStaleUpdateRaisesUpdateConflictException()
		{
			Transaction tran = new Transaction();
			Guid id = NewOrder(tran, "shared", 1, true).ID;
			tran.Commit();

			TestOrder mine = Load(id, new ObDataCache());
			// Two caches give two objects for one row; after the first commit the second finds the
			// row changed and throws, leaving amount 2.
			TestOrder theirs = Load(id, new ObDataCache());
			tran = new Transaction();
			tran.Join(theirs);
			theirs.Amount = 2;
			tran.Commit();

			tran = new Transaction();
			tran.Join(mine);
			mine.Amount = 3;
			Assert.Throws<UpdateConflictException>(() => tran.Commit());
			Assert.Equal(2L, Convert.ToInt64(PostgreSqlDatabase.Scalar("SELECT amount FROM test_order")));
		}

		[Fact]
		public void DeclaredAndAdHocQueriesApplyTheirConditionsAndOrder()
		{
			Transaction tran = new Transaction();
			NewOrder(tran, "alpha", 3, true);
			NewOrder(tran, "beta", 1, false);
			NewOrder(tran, "alps", 2, false);
			tran.Commit();

			// LIKE, the optional condition left out, ORDER BY Amount
			GetTestOrders all = new GetTestOrders();
			// al% matches alpha and alps, ordered by Amount: alps (2) before alpha (3).
			all.Name = "al%";
			all.LoadAll();
			Assert.Equal(new[] { "alps", "alpha" }, Names(all));

			// The optional condition given: a bool column
			GetTestOrders active = new GetTestOrders();
			active.Name = "%";
			active.Active = true;
			active.LoadAll();
			Assert.Equal(new[] { "alpha" }, Names(active));

			// MaxRows through Load(max, from)
			all = new GetTestOrders();
			all.Name = "%";
			// Load(1, 1) takes one row from the second on: in Amount order beta 1, alps 2, alpha
			// 3, that is alps.
			all.Load(1, 1);
			Assert.Equal(new[] { "alps" }, Names(all));

			// An int parameter against the bool column; the query's MaxRows
			GetOrdersByFlag flagged = new GetOrdersByFlag();
			// 0 is passed for false against the bool column; of the two inactive orders, beta and
			// alps, the query returns only alps.
			flagged.Active = 0;
			flagged.LoadAll();
			Assert.Equal(new[] { "alps" }, Names(flagged));

			TestOrders adHoc = new TestOrders();
			// Amount at least 2 keeps alpha and alps; Name DESC puts alps first.
			adHoc.AndCondition("Amount", QueryCondition.GE, 2);
			adHoc.OrderBy = "Name DESC";
			adHoc.LoadAll();
			Assert.Equal(new[] { "alps", "alpha" }, Names(adHoc));
		}

		[Fact]
		public void RelationsAndLinksLoadOnDemandAndConditionsFollowLinks()
		{
			Transaction tran = new Transaction();
			TestOrder order = NewOrder(tran, "with lines", 5, true);
			foreach (string text in new[] { "one", "two" })
			{
				TestLine line = new TestLine();
				tran.Create(line, provider);
				line.Text = text;
				line.Order_lnk = order;
			}
			tran.Commit();

			ObDataCache fresh = new ObDataCache();
			TestOrder loaded = Load(order.ID, fresh);
			// The lines load on first access, and each line's link resolves to the same cached
			// order object.
			Assert.Equal(2, loaded.Lines.Count);
			Assert.Same(loaded, loaded.Lines[0].Order_lnk);

			GetLinesByOrderName byOrder = new GetLinesByOrderName();
			// The condition follows the line's link to the order's name.
			byOrder.OrderName = "with lines";
			byOrder.LoadAll();
			Assert.Equal(2, byOrder.Count);

			// an empty link is stored as NULL and found by the empty key
			tran = new Transaction();
			TestLine loose = new TestLine();
			tran.Create(loose, provider);
			loose.Text = "loose";
			tran.Commit();
			// With OrderID set the two linked lines are found; left unset, the empty key matches
			// only the loose line's NULL link.
			GetLinesByOrder lines = new GetLinesByOrder();
			lines.OrderID = order.ID;
			lines.LoadAll();
			Assert.Equal(2, lines.Count);
			lines = new GetLinesByOrder();
			lines.LoadAll();
			Assert.Equal("loose", Assert.Single(lines).Text);
		}

		[Fact]
		public void AUniqueIndexViolationSurfacesAsAnError()
		{
			Transaction tran = new Transaction();
			NewOrder(tran, "unique", 1, true);
			tran.Commit();

			tran = new Transaction();
			NewOrder(tran, "unique", 2, true);
			Exception error = Record.Exception(() => tran.Commit());
			// The error may arrive as a DbException or wrapped in another exception; the inner one
			// is checked when the outer is not a DbException.
			Assert.IsAssignableFrom<DbException>(error is DbException ? error : error.InnerException ?? error);
			// The failed commit left only the first row.
			Assert.Equal(1L, PostgreSqlDatabase.Scalar("SELECT count(*) FROM test_order"));
		}

		[Fact]
		public void NorrinexHelperOpensTheConnectionStringOnceAsTheDefaultProvider()
		{
			// The fixture opened it from the "Sitefinity" connection string of App.config
			OdbDataProvider site = fixture.Site;
			Assert.IsType<SQLCommonProvider>(site);
			// Asking again with the same name returns the provider opened in the fixture, not a
			// new one.
			Assert.Same(site, Telerik.DataAccess.NorrinexHelper.SetConnection("Sitefinity"));
			Assert.Same(site, fixture.SiteDefault);
			Assert.Same(site, OdbDataProvider.GetProvider("Sitefinity"));
			// Its schema shows no pending changes after the fixture's Upgrade.
			Assert.Empty(site.GetSchemaChanges(false));
		}

		/// <summary>
		/// Names in the order the query returned the orders, for comparing with expected arrays.
		/// </summary>
		private static string[] Names(System.Collections.Generic.IList<TestOrder> orders)
		{
			string[] names = new string[orders.Count];
			for (int i = 0; i < orders.Count; i++)
				names[i] = orders[i].Name;
			return names;
		}
	}
}
