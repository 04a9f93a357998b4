using System.Runtime.InteropServices;

namespace BelneLia.Components.Utilities
{
    /// <summary>
    /// The message log handed to the native engine as a COM interface pointer.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("6C1F3A52-8E0B-4D7A-9B61-2F4E8C0D5A17")]
    public interface IMessageLog
    {
        /// <summary>Removes every message.</summary>
        void Clear();
    }
}
