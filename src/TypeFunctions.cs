using System;

namespace DraveVia {
	internal delegate void EraseDelegate(Container ds, IntPtr node);

	internal delegate void SetLabelDelegate(Container ds, IntPtr node, string label);

	/// <summary>
	/// The solver calls that every kind of node has, each bound to the import of its kind.
	/// </summary>
	internal class TypeFunctions {
		public EraseDelegate Erase { get; }

		public SetLabelDelegate SetLabel { get; }

		internal TypeFunctions(EraseDelegate eraseDelegate, SetLabelDelegate setLabelDelegate) {
			Erase = eraseDelegate;
			SetLabel = setLabelDelegate;
		}
	}
}
