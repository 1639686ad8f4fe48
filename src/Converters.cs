using System;
using System.Runtime.InteropServices;

namespace DraveVia {
	internal static class Converters {
		/// <summary>
		/// The solver's pointers for the objects in array; a null array gives null.
		/// </summary>
		internal static IntPtr[] IntPtrArrayFromObjects(ref object[] array, ITranslator translator) {
			if (array == null)
				return null;
			return Array.ConvertAll(array, translator.PointerOf);
		}

		/// <summary>
		/// Copies values into the unmanaged buffer the solver handed over.
		/// </summary>
		internal static void SetIntPtrArrayFromDoubleArray(IntPtr unmanaged, double[] values) {
			if (unmanaged != IntPtr.Zero && values != null)
				Marshal.Copy(values, 0, unmanaged, values.Length);
		}
	}
}
