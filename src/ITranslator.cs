using System;

namespace DraveVia
{
    /// <summary>
    /// Turns application objects into the pointers the solver knows them by, and back.
    /// </summary>
    internal interface ITranslator
    {
        IntPtr PointerOf(object obj);
        object ObjectOf(IntPtr ptr);
    }
}
