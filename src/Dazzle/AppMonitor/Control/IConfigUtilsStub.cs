using System;

namespace Dazzle.AppMonitor.Control
{
    /// <summary>
    /// The stores' entries in the shared configuration that the receiver and the administrators'
    /// tools keep.
    /// </summary>
    public interface IConfigUtilsStub
    {
        string GetFtuUrlBySrIdFromRegistry(string serviceRecordId);

        string GetDefaultLogonPointBySrIdFromRegistry(string serviceRecordId);

        void DeleteStoreFromStorage(string url, IntPtr gacsHandle);
    }
}
