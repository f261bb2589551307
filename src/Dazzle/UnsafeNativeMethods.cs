using System.Runtime.InteropServices;

namespace Dazzle
{
    /// <summary>
    /// COM declarations of the IE engine's document.
    /// </summary>
    public static class UnsafeNativeMethods
    {
        /// <summary>
        /// The document's hook for the host's UI handler; the IE control's document is cast to it.
        /// </summary>
        [ComImport]
        [Guid("3050F3F0-98B5-11CF-BB82-00AA00BDCE0B")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface ICustomDoc
        {
        }
    }
}
