using System;

namespace Norrinex.ORMapper.Collection {
	/// <summary>
	/// A special purpose set-type collection that does not care about case sensitivity
	/// </summary>
	public class NcStringSet : Set<String> {

		public override int GetMemberHash(string o) {
			return StringComparer.CurrentCultureIgnoreCase.GetHashCode( (string) o);
		}

		public override bool CompareMembers(string o1, string o2) {
			return StringComparer.CurrentCultureIgnoreCase.Compare((string) o1, (string) o2) == 0;
		}
	}
}
