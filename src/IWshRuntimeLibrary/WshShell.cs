using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#pragma warning disable 1591

namespace IWshRuntimeLibrary
{
    /// <summary>
    /// COM view of the Windows Script Host shell (its IWshShell3 interface), made through the
    /// class id 72C24DD5-D70A-438B-8A42-98424B88AFB8; member order must match the native vtable.
    /// </summary>
    [ComImport, System.Runtime.InteropServices.Guid("41904400-BE18-11D3-A28B-00104BD35090")]
    [TypeIdentifier]
    public interface WshShell
    {
        /// <summary>
        /// SpecialFolders, Environment, Run and Popup come first.
        /// </summary>
        [SpecialName]
        void _VtblGap1_4();

        /// <summary>
        /// Returns the shortcut at the path (an IWshShortcut), which Save writes.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3ea)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object CreateShortcut([In, MarshalAs(UnmanagedType.BStr)] string PathLink);
    }
}
