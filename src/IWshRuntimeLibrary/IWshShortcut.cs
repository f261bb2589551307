/*
 * Declares a subset of the Windows Script Host shortcut COM interface: full name, arguments, icon
 * location, target path and Save. Placeholder methods hold the skipped members' vtable slots so
 * that each declared member sits at its native slot. TypeIdentifier lets the runtime treat this
 * interface as the same type as the matching interop interface.
 */
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

#pragma warning disable 1591

namespace IWshRuntimeLibrary
{
    /// <summary>
    /// ComImport with the interface GUID routes calls through COM. DefaultMember marks FullName, at
    /// dispatch id 0, as the default property.
    /// </summary>
    [ComImport, System.Runtime.InteropServices.Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B")]
[TypeIdentifier]
[DefaultMember("FullName")]
    public interface IWshShortcut
    {

        [DispId(0)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string FullName { [MethodImpl(MethodImplOptions.InternalCall), DispId(0)][return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(0x3e8)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string Arguments { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3e8)][return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3e8)][param: In, MarshalAs(UnmanagedType.BStr)] set; }

        /// <summary>
        /// Following the _VtblGap{index}_{count} naming, this reserves four vtable slots between
        /// Arguments and IconLocation. Removing or resizing it would shift every later member onto
        /// the wrong COM slot.
        /// </summary>
        [SpecialName]
        void _VtblGap1_4();

        [DispId(0x3eb)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string IconLocation { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3eb)][return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3eb)][param: In, MarshalAs(UnmanagedType.BStr)] set; }

        /// <summary>
        /// Reserves one vtable slot between IconLocation and TargetPath.
        /// </summary>
        [SpecialName]
        void _VtblGap2_1();

        [DispId(0x3ed)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string TargetPath { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3ed)][return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3ed)][param: In, MarshalAs(UnmanagedType.BStr)] set; }

        /// <summary>
        /// Reserves five vtable slots ahead of Save.
        /// </summary>
        [SpecialName]
        void _VtblGap3_5();

        /// <summary>
        /// Writes the shortcut with its current property values. Changes made through the setters
        /// persist only after this call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7d1)]
        void Save();
    }
}
