/*
 * Declares P/Invoke entry points in shell32 and user32 for pulling icon handles out of an
 * executable or icon file and releasing those handles afterwards.
 */
namespace Dazzle.FMD
{
    using System;
    using System.Runtime.InteropServices;

    internal static class NativeMethods
    {
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern Int32 ExtractIconEx(
              string stExeFileName
            , int nIconIndex
            , ref IntPtr phiconLarge
            , ref IntPtr phiconSmall
            , int nIcons);

        [DllImport("user32.dll")]
        public static extern bool DestroyIcon(IntPtr hIcon);
    }
}
