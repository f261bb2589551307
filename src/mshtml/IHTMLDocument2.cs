/*
 * Declares the MSHTML IHTMLDocument2 COM interface with only its title and url properties
 * declared, both marshalled as BSTR strings. Gap placeholders hold the vtable slots of the
 * undeclared members so that these two properties line up with the native layout. TypeIdentifier
 * enables type equivalence with the matching interop type.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mshtml
{
    /////////////////////////////////////////////////////////////////////////////////////////////////////////////////
    // Interface: IHTMLDocument2
    /////////////////////////////////////////////////////////////////////////////////////////////////////////////////

    [TypeIdentifier]
    [Guid("332c4425-26cb-11d0-b483-00c04fd90119")]
    [ComImport]
    public interface IHTMLDocument2 : IHTMLDocument
    {
        /// <summary>
        /// Skips nine vtable slots ahead of title. The count must match the native interface, or
        /// calls to title would reach a different method.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void _VtblGap1_9();

        /// <summary>
        /// Uses dispatch id 1012. The getter and setter are supplied by the runtime, which converts
        /// between a .NET string and a BSTR.
        /// </summary>
        [DispId(1012)]
        string title { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1012)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1012)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set; }

        /// <summary>
        /// Skips 21 vtable slots between title and url, under the same layout rule.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void _VtblGap2_21();

        [DispId(1025)]
        string url { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1025)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1025)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set; }
    }
}
