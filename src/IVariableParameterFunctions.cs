using System;

namespace DraveVia {
	internal delegate int EnquireBiasesDelegate(Container ds, IntPtr node, int size, IntPtr biases, IntPtr values);

	internal delegate DCM3.Outcome AddBiasDelegate(Container ds, IntPtr node, DCM3.Bias b, double d);

	/// <summary>
	/// The bias calls shared by variable and parameter nodes.
	/// </summary>
	internal interface IVariableParameterFunctions {
		EnquireBiasesDelegate EnquireBiases { get; }

		AddBiasDelegate AddBias { get; }
	}
}
