/*
 * Keeps everything in memory: Open and Close do nothing, Update accepts changes and returns the
 * same DataSet, and the queries return empty DataSets. The only state is the "ID" counter, which
 * starts at 1.
 */
using System.Data;
using NNLib=Norrinex.ORMapper.Base;

namespace Norrinex.ORMapper.DataProviders
{
	public class TransientDataProvider : NNLib.OdbDataProvider
	{
		long idCounter;

		public TransientDataProvider(string name): base(name)
		{
			IDCounter = 1;
		}

		public override DataSet Update(DataSet updateData)
		{
			// AcceptChanges marks every row unchanged, so the caller gets back the set as if it
			// had been saved.
			updateData.AcceptChanges();
			return updateData;
		}

		public override void Close()
		{
		}

		public override void Open()
		{
		}

		public override DataSet ExecQuery( DataSet queries)
		{
			DataSet rslt = new DataSet();
			return rslt;
		}

		public override DataSet QueryByPrimaryKey( DataSet keys)
		{
			DataSet rslt = new DataSet();
			return rslt;
		}

		public override DataSet QueryByForeignKey( DataSet keys)
		{
			DataSet rslt = new DataSet();
			return rslt;
		}

		public long IDCounter
		{
			get { return idCounter;}
			set { idCounter = value;}
		}

		/// <summary>
		/// Reserves a block of cacheSize IDs. With idCounter 1 and cacheSize 10, currentValue is 1,
		/// maxValue is 10, and the next call starts at 11. Other counter names go to the base
		/// class.
		/// </summary>
		public override void GetCounterValues(string counter, int cacheSize, out long currentValue, out long maxValue)
		{
			if (counter == "ID")
			{
				currentValue = idCounter;
				idCounter += cacheSize;
				maxValue = idCounter - 1;
			}
			else
				base.GetCounterValues (counter, cacheSize, out currentValue, out maxValue);
		}
	}


}
