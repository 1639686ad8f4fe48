using System;

namespace DraveVia.Exceptions {
	/// <summary>
	/// A spline data array's length is not the one the rest of the spline data needs.
	/// </summary>
	public class InvalidBSArraySizeRALTARIOException : RALTARIOException {
		public DCM3.BSDataMask Field { get; }

		public InvalidBSArraySizeRALTARIOException(DCM3.BSDataMask field, Array array, int expectedLength)
			: base(field + ": array of length " + array.Length + " where " + expectedLength + " is needed") {
			Field = field;
		}
	}
}
