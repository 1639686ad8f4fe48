/*
 * Bundles the geometry-parameter delegates with two more, EnquireBiases and AddBias, so the object
 * serves the variable/parameter interface; the four-delegate constructor leaves both of these
 * null.
 */
namespace DraveVia {
	internal class ParameterFunctions : GeometryParameterFunctions, IVariableParameterFunctions {
		public EnquireBiasesDelegate EnquireBiases { get; }

		public AddBiasDelegate AddBias { get; }

		internal ParameterFunctions(EraseDelegate eraseDelegate, SetLabelDelegate setLabelDelegate,
									AddDDelegate addDDelegate, FixDelegate fixDelegate,
									EnquireBiasesDelegate enquireBiasesDelegate,
									AddBiasDelegate addBiasDelegate)
			: this(eraseDelegate, setLabelDelegate, addDDelegate, fixDelegate) {
			// The chained constructor stores the four shared delegates first, then these two are
			// set.
			EnquireBiases = enquireBiasesDelegate;
			AddBias = addBiasDelegate;
		}

		internal ParameterFunctions(EraseDelegate eraseDelegate, SetLabelDelegate setLabelDelegate,
									AddDDelegate addDDelegate, FixDelegate fixDelegate)
			: base(eraseDelegate, setLabelDelegate, addDDelegate, fixDelegate) {
		}
	}
}
