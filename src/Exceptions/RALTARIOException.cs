using System;

namespace DraveVia.Exceptions {
	/// <summary>
	/// Raised when the solver refuses a call or is handed what it cannot take.
	/// </summary>
	public class RALTARIOException : Exception {
		public RALTARIOException() {
		}

		public RALTARIOException(string message) : base(message) {
		}
	}
}
