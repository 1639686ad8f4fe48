namespace DraveVia {
	internal class ThrowIf {
		/// <summary>
		/// Throws when the object is already a node.
		/// </summary>
		internal static void ANode(object obj, ITypeEnquiry typeEnquiry) {
			if (obj != null && typeEnquiry.IsNodeOrNull(obj))
				throw new InvalidArgumentRALTARIOException(obj);
		}

		internal static void Null(object obj) {
			if (obj == null)
				throw new InvalidArgumentRALTARIOException(obj);
		}
	}
}
