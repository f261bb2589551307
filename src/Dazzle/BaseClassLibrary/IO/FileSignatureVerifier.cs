/*
 * Checks a signed file on disk in two ways: whether Windows' WinVerifyTrust accepts its
 * Authenticode signature, and whether the signing certificate's simple name begins with
 * ObrotroOnlineSigner. Instances are created only through GetFileSignatureVerifier and hold
 * nothing but the path. The two checks are independent of each other, so a caller that needs both
 * must call both.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace Dazzle.BaseClassLibrary.IO
{
    /// <summary>
    /// Checks the signature of a signed (Authenticode) file: that it is valid, through the Windows
    /// trust provider, and who signed it.
    /// </summary>
    public class FileSignatureVerifier
    {
        /// <summary>
        /// The signer of the online-meeting products' installers.
        /// </summary>
        private const string ObrotroOnlineSigner = "Obrotro Online";

        private static readonly Guid WINTRUST_ACTION_GENERIC_VERIFY_V2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");
        /// <summary>
        /// Tells WinVerifyTrust to show no user interface, so verification never waits on a dialog.
        /// </summary>
        private const uint WTD_UI_NONE = 2;
        /// <summary>
        /// Selects the file member of the WinTrustData union, so pFile must point to a marshaled
        /// WinTrustFileInfo.
        /// </summary>
        private const uint WTD_CHOICE_FILE = 1;

        private readonly string filename;

        private FileSignatureVerifier(string filename)
        {
            this.filename = filename;
        }

        public static FileSignatureVerifier GetFileSignatureVerifier(string filename)
        {
            return new FileSignatureVerifier(filename);
        }

        public bool IsValidSignature()
        {
            var fileInfo = new WinTrustFileInfo { cbStruct = (uint)Marshal.SizeOf(typeof(WinTrustFileInfo)), pcwszFilePath = filename };
            // WinTrustData carries the file info by pointer, so it needs an unmanaged copy; the
            // finally block releases that copy on every path, including when WinVerifyTrust
            // throws.
            IntPtr fileInfoPointer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WinTrustFileInfo)));
            try
            {
                Marshal.StructureToPtr(fileInfo, fileInfoPointer, false);
                var data = new WinTrustData
                {
                    cbStruct = (uint)Marshal.SizeOf(typeof(WinTrustData)),
                    dwUIChoice = WTD_UI_NONE,
                    dwUnionChoice = WTD_CHOICE_FILE,
                    pFile = fileInfoPointer,
                };
                Guid action = WINTRUST_ACTION_GENERIC_VERIFY_V2;
                // Only a zero status counts as valid; any nonzero status, such as an unsigned or
                // untrusted file, yields false.
                return WinVerifyTrust(IntPtr.Zero, ref action, ref data) == 0;
            }
            finally
            {
                // DestroyStructure has to run before FreeHGlobal to release the unmanaged path
                // string that StructureToPtr allocated for pcwszFilePath.
                Marshal.DestroyStructure(fileInfoPointer, typeof(WinTrustFileInfo));
                Marshal.FreeHGlobal(fileInfoPointer);
            }
        }

        /// <summary>
        /// Whether the signer's certificate names the online-meeting products' maker.
        /// </summary>
        public bool IsObrotroOnline()
        {
            // Reads the signer certificate embedded in the file without checking that the
            // signature is valid. An unsigned file makes CreateFromSignedFile throw, and nothing
            // here catches that.
            var signer = new X509Certificate2(X509Certificate.CreateFromSignedFile(filename));
            // The match is an ordinal, case-insensitive prefix test, so any simple name that
            // starts with the constant's text passes, whatever follows it.
            return signer.GetNameInfo(X509NameType.SimpleName, false).StartsWith(ObrotroOnlineSigner, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// LayoutKind.Sequential marshals the fields in declaration order, so order and types must
        /// match the Win32 structure exactly; cbStruct tells the API which size it received.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WinTrustFileInfo
        {
            public uint cbStruct;
            public string pcwszFilePath;
            public IntPtr hFile;
            public IntPtr pgKnownSubject;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WinTrustData
        {
            public uint cbStruct;
            public IntPtr pPolicyCallbackData;
            public IntPtr pSIPClientData;
            public uint dwUIChoice;
            public uint fdwRevocationChecks;
            public uint dwUnionChoice;
            public IntPtr pFile;
            public uint dwStateAction;
            public IntPtr hWVTStateData;
            public IntPtr pwszURLReference;
            public uint dwProvFlags;
            public uint dwUIContext;
        }

        [DllImport("wintrust.dll", CharSet = CharSet.Unicode)]
        private static extern int WinVerifyTrust(IntPtr hwnd, ref Guid pgActionID, ref WinTrustData pWVTData);
    }
}
