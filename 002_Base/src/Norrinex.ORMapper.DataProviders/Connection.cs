using System.Data;
using System.Data.Common;

namespace Norrinex.ORMapper.DataProviders
{
	/// <summary>Describes a database connection, possibly with an active transaction</summary><remarks>If there is an active transaction, any commands created will execute within the transaction.</remarks>
	public class Connection
	{
		#region Constructors
		/// <summary>Constructor</summary>
		/// <param name="provider"></param>
		/// <param name="con"></param>
		public Connection(SQLDataProvider provider, IDbConnection con)
		{
			nn_provider=provider;
			this.con=con;
		}
		#endregion

		#region Methods
		/// <summary>Returns an IDbConnection object from a Connection object</summary><remarks>Equivalent to the .GetConnection() method of SqlCommand</remarks><returns>An SqlConnection object</returns>
		public DbConnection GetConnection()
		{
			// The cast throws InvalidCastException if the wrapped connection does not derive from
			// DbConnection.
			return((DbConnection)con);
		}

		/// <summary>Creates a command override object</summary><returns>An IDbCommand</returns>
		public IDbCommand CreateCommand()
		{
			IDbCommand command=con.CreateCommand();
			// Only commands created while a transaction is active are enlisted. Commands created
			// earlier keep running outside it.
			if(tran!=null)
			{
				command.Transaction=tran;
			}
			return(command);
		}

		/// <summary>Closes a database connection</summary>
		public void Close()
		{
			con.Close();
		}

		/// <summary>Signals that the active transaction may be committed</summary>
		public void Commit()
		{
			// This only marks the transaction. The database commit happens in EndTransaction.
			fCommit=true;
		}
		/// <summary>Begins a database transaction</summary>
		public virtual void BeginTransaction()
		{
			// The flag is reset so that a Commit from an earlier transaction cannot commit this
			// one.
			fCommit=false;
			tran=con.BeginTransaction();
		}
		/// <summary>Ends the database transaction</summary>
		/// <remarks>If commit was called in the transaction, then the transaction is committed, and otherwise
		/// all changes of the database within the transaction are rolled back.</remarks>
		public virtual void EndTransaction()
		{
			if(tran!=null)
			{
				if(fCommit)
				{
					tran.Commit();
				}
				else
				{
					// Without a Commit call since BeginTransaction, every change is rolled back.
					tran.Rollback();
				}
			}
			// Cleared even when no transaction was active, so EndTransaction may be called
			// repeatedly. Later commands are not enlisted.
			tran=null;
		}
		#endregion

		#region Properties
		/// <summary>Returns the provider of a connection for informational purposes</summary>
		/// <remarks>The provider is generally available as a reference in SQLStatement objects.</remarks>
		public SQLDataProvider Provider
		{
			get
			{
				return(nn_provider);
			}
		}
		#endregion

		#region Fields

		private IDbTransaction tran;
		
		private IDbConnection con;
		
		private bool fCommit;
		
		private SQLDataProvider nn_provider;
		#endregion
	}
}
