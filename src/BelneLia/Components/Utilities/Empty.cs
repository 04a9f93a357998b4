using System;

namespace BelneLia.Components.Utilities
{
    /// <summary>
    /// Empty values handed to the native engine.
    /// </summary>
    public static class Empty
    {
        /// <summary>The null address.</summary>
        public static readonly IntPtr emptyPtr = IntPtr.Zero;
    }
}
