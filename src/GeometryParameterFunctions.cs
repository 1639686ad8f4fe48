using System;

namespace DraveVia {
	internal delegate IntPtr AddDDelegate(Container ds, IntPtr uid, IntPtr gn1, IntPtr gn2);

	internal delegate void FixDelegate(Container ds, IntPtr node);

	/// <summary>
	/// The calls shared by geometry and parameter nodes: a dimension between two of them, and
	/// fixing one.
	/// </summary>
	internal class GeometryParameterFunctions : TypeFunctions {
		public AddDDelegate AddD { get; }

		public FixDelegate Fix { get; }

		internal GeometryParameterFunctions(EraseDelegate eraseDelegate, SetLabelDelegate setLabelDelegate,
											AddDDelegate addDDelegate, FixDelegate fixDelegate)
			: base(eraseDelegate, setLabelDelegate) {
			AddD = addDDelegate;
			Fix = fixDelegate;
		}
	}
}
