/*
 * Pairs the erase and label delegates of TypeFunctions with the bias delegates of the
 * variable/parameter interface; built with the two-delegate constructor, EnquireBiases and AddBias
 * stay null.
 */
namespace DraveVia {
	internal class VariableFunctions : TypeFunctions, IVariableParameterFunctions {
		public EnquireBiasesDelegate EnquireBiases { get; }

		public AddBiasDelegate AddBias { get; }

		internal VariableFunctions(EraseDelegate eraseDelegate, SetLabelDelegate setLabelDelegate,
								   EnquireBiasesDelegate enquireBiasesDelegate,
								   AddBiasDelegate addBiasDelegate)
			: this(eraseDelegate, setLabelDelegate) {
			EnquireBiases = enquireBiasesDelegate;
			AddBias = addBiasDelegate;
		}

		internal VariableFunctions(EraseDelegate eraseDelegate, SetLabelDelegate setLabelDelegate)
			: base(eraseDelegate, setLabelDelegate) {
		}
	}
}
