/*
 * Passes the erase and set-label calls to TypeFunctions and keeps the satisfied enquiry, which
 * IDimensionRadiusEquationFunctions shares with dimension and radius nodes.
 */
namespace DraveVia {
	/// <summary>
	/// The calls of equation nodes.
	/// </summary>
	internal class EquationFunctions : TypeFunctions, IDimensionRadiusEquationFunctions {
		public SatisfiedDelegate Satisfied { get; }

		internal EquationFunctions(EraseDelegate eraseDelegate, SetLabelDelegate setLabelDelegate,
								SatisfiedDelegate satisfiedDelegate)
			: base(eraseDelegate, setLabelDelegate) {
			Satisfied = satisfiedDelegate;
		}
	}
}
