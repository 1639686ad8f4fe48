using System.Reflection;

namespace DraveVia
{
    /// <summary>
    /// Journals the calls of a product and the callbacks it answers; it does nothing for a
    /// product that has no Journaler.
    /// </summary>
    internal static class Logger
    {
        internal static void FunctionEnter(ILoggableProduct product, MethodBase method, params object[] args)
        {
        }

        internal static void FunctionLeave(ILoggableProduct product, MethodBase method, object retVal,
                                           params object[] args)
        {
        }

        internal static void FrustumFunctionEnter(ILoggableProduct product, MethodBase method)
        {
        }

        internal static void FrustumFunctionCall(ILoggableProduct product, MethodBase method, params object[] args)
        {
        }

        internal static void FrustumFunctionLeave(ILoggableProduct product, MethodBase method, object retVal,
                                                  params object[] args)
        {
        }
    }
}
