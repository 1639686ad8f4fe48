using System;
using System.Runtime.InteropServices;

namespace DraveVia {
	/// <summary>
	/// An unmanaged copy of one struct, for a struct that points to another; freed on Dispose.
	/// </summary>
	internal sealed class DisposableUnmanagedStruct<T> : IDisposable where T : struct {
		private IntPtr pointer;

		internal DisposableUnmanagedStruct() {
		}

		internal DisposableUnmanagedStruct(T value) {
			pointer = Marshal.AllocHGlobal(Marshal.SizeOf<T>());
			Marshal.StructureToPtr(value, pointer, false);
		}

		public static implicit operator IntPtr(DisposableUnmanagedStruct<T> value) => value.pointer;

		public static implicit operator T(DisposableUnmanagedStruct<T> value)
			=> value.pointer == IntPtr.Zero ? default(T) : Marshal.PtrToStructure<T>(value.pointer);

		public void Dispose() {
			if (pointer != IntPtr.Zero) {
				Marshal.FreeHGlobal(pointer);
				pointer = IntPtr.Zero;
			}
			GC.SuppressFinalize(this);
		}

		~DisposableUnmanagedStruct() {
			Dispose();
		}
	}
}
