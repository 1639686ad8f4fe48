using System;

namespace DraveVia {
	internal delegate DCM3.SatisfiedStatus SatisfiedDelegate(Container ds, IntPtr node, double res_linear, double size);

	/// <summary>
	/// The satisfied enquiry shared by dimension, radius and equation nodes.
	/// </summary>
	internal interface IDimensionRadiusEquationFunctions {
		SatisfiedDelegate Satisfied { get; }
	}
}
