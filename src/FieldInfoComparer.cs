using System.Collections.Generic;
using System.Reflection;

namespace DraveVia {
	/// <summary>
	/// Orders fields by name, so that a journal writes them in the same order every run.
	/// </summary>
	internal class FieldInfoComparer : IComparer<FieldInfo> {
		public int Compare(FieldInfo x, FieldInfo y) => string.CompareOrdinal(x.Name, y.Name);
	}
}
