namespace DraveVia.Exceptions {
	/// <summary>
	/// An argument is not the kind of node, or value, that the call takes.
	/// </summary>
	public class InvalidArgumentRALTARIOException : RALTARIOException {
		public object Argument { get; }

		public InvalidArgumentRALTARIOException() : base("Invalid argument") {
		}

		public InvalidArgumentRALTARIOException(object argument)
			: base("Invalid argument: " + (argument ?? "null")) {
			Argument = argument;
		}
	}
}
