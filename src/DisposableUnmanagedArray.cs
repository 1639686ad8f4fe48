/*
 * Copies a managed array into a zeroed block of unmanaged memory and copies it back out when
 * converted to an array. Object elements pass through the translator as pointer-sized slots, and
 * other types are written byte for byte at their unmanaged size. Conversion to IntPtr hands the
 * block to native code. Dispose or the finalizer frees it and zeroes the pointer, after which
 * conversion to an array gives null.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DraveVia {
	/// <summary>
	/// An unmanaged copy of an array for the solver to read or fill. Node objects are held as the
	/// pointers the translator gives them, enums as their values and structs by their layout.
	/// The memory is freed on Dispose.
	/// </summary>
	internal sealed unsafe class DisposableUnmanagedArray<T> : IDisposable {
		private IntPtr pointer;
		private readonly int length;
		private readonly ITranslator translator;

		/// <summary>
		/// An object slot takes a pointer's size. An int takes 4 bytes, so a length of 3 needs 12.
		/// </summary>
		private static int ElementSize => typeof(T) == typeof(object) ? IntPtr.Size : Unsafe.SizeOf<T>();

		internal DisposableUnmanagedArray() {
		}

		internal DisposableUnmanagedArray(int length) : this(length, null) {
		}

		internal DisposableUnmanagedArray(int length, ITranslator translator) {
			this.length = length;
			this.translator = translator;
			// A zero length still allocates one byte, so the pointer is non-zero and converts back
			// to an empty array rather than null.
			pointer = Marshal.AllocHGlobal(Math.Max(1, length * ElementSize));
			new Span<byte>((void*) pointer, length * ElementSize).Clear();
		}

		internal DisposableUnmanagedArray(T[] array) : this(array, null) {
		}

		internal DisposableUnmanagedArray(T[] array, ITranslator translator)
			: this(array == null ? 0 : array.Length, translator) {
			// A null array frees the block at once, so converting back yields null.
			if (array == null) {
				Dispose();
				return;
			}
			for (int i = 0; i < length; i++) {
				if (typeof(T) == typeof(object))
					Marshal.WriteIntPtr(pointer, i * IntPtr.Size, translator.PointerOf(array[i]));
				else
					Unsafe.WriteUnaligned((byte*) pointer + i * ElementSize, array[i]);
			}
		}

		public static implicit operator IntPtr(DisposableUnmanagedArray<T> array) => array.pointer;

		public static implicit operator T[](DisposableUnmanagedArray<T> array) {
			if (array.pointer == IntPtr.Zero)
				return null;
			T[] result = new T[array.length];
			for (int i = 0; i < array.length; i++) {
				if (typeof(T) == typeof(object))
					result[i] = (T) array.translator.ObjectOf(Marshal.ReadIntPtr(array.pointer, i * IntPtr.Size));
				else
					result[i] = Unsafe.ReadUnaligned<T>((byte*) array.pointer + i * ElementSize);
			}
			return result;
		}

		public void Dispose() {
			if (pointer != IntPtr.Zero) {
				Marshal.FreeHGlobal(pointer);
				pointer = IntPtr.Zero;
			}
			GC.SuppressFinalize(this);
		}

		~DisposableUnmanagedArray() {
			Dispose();
		}
	}
}
