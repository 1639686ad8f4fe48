using System;

namespace DraveVia.Exceptions {
	/// <summary>
	/// An array's length is not the one its data needs.
	/// </summary>
	public class InvalidArraySizeRALTARIOException : RALTARIOException {
		public InvalidArraySizeRALTARIOException(Array array, int expectedLength)
			: base("Array of length " + array.Length + " where " + expectedLength + " is needed") {
		}
	}
}
