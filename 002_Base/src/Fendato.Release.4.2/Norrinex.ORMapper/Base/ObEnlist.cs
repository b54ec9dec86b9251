using System;
using Norrinex.ORMapper.Base;
using System.Collections.ObjectModel;

namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// Used to keep track of what objects are created during loading
	/// </summary>
	public class ObEnlist: Collection<IOdbView>
	{
		[ThreadStatic]
		static ObEnlist currentEnlist;
		private ObEnlist()
		{

		}
		/// <summary>
		/// Called from OdbClass during initialization.
		/// </summary>
		/// <param name="cl"></param>
		public static void Enlist(IOdbView cl)
		{
			if (currentEnlist != null)
				currentEnlist.Add(cl);
		}
		public static ObEnlist BeginEnlist()
		{
			ObEnlist oldEnlist = currentEnlist;
			currentEnlist = new ObEnlist();
			return oldEnlist;
		}
		public static ObEnlist EndEnlist(ObEnlist oldEnlist)
		{
			ObEnlist cur = currentEnlist;
			currentEnlist = oldEnlist;
			return cur;
		}
	}
}
