namespace DraveVia.Exceptions {
	/// <summary>
	/// Two nodes that a call pairs are not of the same kind.
	/// </summary>
	public class InvalidNodeCombinationRALTARIOException : RALTARIOException {
		public InvalidNodeCombinationRALTARIOException(object first, object second)
			: base("Invalid node combination: " + (first ?? "null") + ", " + (second ?? "null")) {
		}
	}
}
