using System;

namespace DraveVia {
	internal delegate IntPtr AddVDelegate(Container ds, IntPtr av, IntPtr node);

	/// <summary>
	/// The calls of dimension and radius nodes: a variable bound to one, and its satisfied
	/// enquiry.
	/// </summary>
	internal class DimensionRadiusFunctions : TypeFunctions, IDimensionRadiusEquationFunctions {
		public AddVDelegate AddV { get; }

		public SatisfiedDelegate Satisfied { get; }

		internal DimensionRadiusFunctions(EraseDelegate eraseDelegate, SetLabelDelegate setLabelDelegate,
										AddVDelegate addVDelegate, SatisfiedDelegate satisfiedDelegate)
			: base(eraseDelegate, setLabelDelegate) {
			AddV = addVDelegate;
			Satisfied = satisfiedDelegate;
		}
	}
}
