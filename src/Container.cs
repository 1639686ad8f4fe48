using System;
using System.Runtime.InteropServices;

namespace DraveVia
{
    /// <summary>
    /// The handle of one native dimension system. DCM3_new_dimension_system returns it, every
    /// import takes it first, and it casts to the IntPtr it wraps.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct Container
    {
        private IntPtr handle;

        public static explicit operator IntPtr(Container container)
        {
            return container.handle;
        }
    }
}
