/*
 * Compares two strings ordinally while ignoring case, with null and empty counting as equal.
 */
using System;

namespace Telerik.Security {
    internal static class StringUtil {
        internal static bool EqualsIgnoreCase(string s1, string s2) {
            if (String.IsNullOrEmpty(s1) && String.IsNullOrEmpty(s2)) {
                return true;
            }
            else if (String.IsNullOrEmpty(s1) || String.IsNullOrEmpty(s2)) {
                return false;
            }
            else if (s2.Length != s1.Length) {
                return false;
            }
            else {
                // The lengths already match, so comparing s2.Length characters covers both whole
                // strings; "Abc" against "aBC" gives 0, hence true.
                return 0 == String.Compare(s1, 0, s2, 0, s2.Length, StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
