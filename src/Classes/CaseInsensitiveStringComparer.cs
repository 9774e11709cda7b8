using System;
using System.Collections.Generic;

namespace Vss2Svn.Classes {
    /// <summary>
    /// Orders and matches strings ignoring case, for paths and commit comments.
    /// </summary>
    public class CaseInsensitiveStringComparer : IComparer<string>, IEqualityComparer<string> {
        public int Compare(string x, string y) {
            return StringComparer.CurrentCultureIgnoreCase.Compare(x, y);
        }

        public bool Equals(string x, string y) {
            return StringComparer.CurrentCultureIgnoreCase.Equals(x, y);
        }

        public int GetHashCode(string obj) {
            return StringComparer.CurrentCultureIgnoreCase.GetHashCode(obj);
        }
    }
}
