using System;
using Dazzle.Logger;
using Microsoft.Win32;

namespace Dazzle.AppMonitor.Control
{
    /// <summary>
    /// Reads a store's first-use address and logon point from its service record under
    /// HKCU\Software\Obrotro\Dazzle\ServiceRecords, and removes a store from the administrators'
    /// store registry.
    /// </summary>
    public class ConfigUtilsStub : IConfigUtilsStub
    {
        public string GetFtuUrlBySrIdFromRegistry(string serviceRecordId)
        {
            return ServiceRecordValue(serviceRecordId, "FtuUrl");
        }

        public string GetDefaultLogonPointBySrIdFromRegistry(string serviceRecordId)
        {
            return ServiceRecordValue(serviceRecordId, "DefaultLogonPoint");
        }

        /// <summary>
        /// Without a handle of the administrators' store registry there is nothing to clean.
        /// </summary>
        public void DeleteStoreFromStorage(string url, IntPtr gacsHandle)
        {
            if (gacsHandle == IntPtr.Zero)
            {
                Tracer.Misc.Trace("No shared configuration to clean for {0}", url);
                return;
            }
            AccountConfig.GACS.GacsHandleRegistry.DeleteStore(gacsHandle, url);
        }

        private static string ServiceRecordValue(string serviceRecordId, string name)
        {
            if (string.IsNullOrEmpty(serviceRecordId))
                return null;
            using (var key = Registry.CurrentUser.OpenSubKey(Config.RegistryKeyPath + @"\ServiceRecords\" + serviceRecordId))
                return key?.GetValue(name) as string;
        }
    }
}
