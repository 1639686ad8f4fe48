using System;
using System.Reflection;
using System.Xml;

namespace DraveVia
{
    /// <summary>
    /// What a product that the Logger journals gives the Journaler: its native pointers, version
    /// and debug transmit, and the labels of the objects its special calls create or identify.
    /// </summary>
    public interface ILoggableProduct
    {
        IntPtr GetUnmanagedPointerForProduct { get; }

        IntPtr GetUnmanagedPointer(object app_obj);

        bool DebugXmitOpts(string f_name);

        string GetVersion { get; }

        void LogSpecialTypes(Journaler journaler, XmlWriter writer, MethodBase method, bool entering,
                             object retVal, params object[] args);
    }
}
