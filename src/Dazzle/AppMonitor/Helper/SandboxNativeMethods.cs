/*
 * Imports one native entry point from ReceiverShim.dll and returns its Int32 result unchanged.
 */
using System;
using System.Runtime.InteropServices;

namespace Dazzle.AppMonitor.Helper
{
    internal static class SandboxNativeMethods
    {
        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 RequireRelaunch();
    }
}
