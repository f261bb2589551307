/*
 * Gathers connection-lease state for the current provider so the UI can show it, and returns the
 * text of a single lease file on request. GetShieldStateInformation collects the last successful
 * sync time and status, full paths of files in the provider's store/user "leases" folder, lease
 * properties decoded from the provider's cache (or defaults), and the device id from the lease
 * task context, then serializes them as one JSON object. GetRequestedLeaseFile reads one file from
 * that same leases folder through the storage shim. Both look up the provider through
 * Controller.getCurrentProvider on each call, keep no state between calls, and return an empty
 * string when there is no provider.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using Utility;

using Dazzle.AppMonitor.CLSync;
using Dazzle.BaseClassLibrary.Shims;
using Dazzle.Logger;
using Dazzle.Model;
using Dazzle.Utility;

namespace Dazzle.AppMonitor.Control
{
    public static class ShieldStateHelper
    {
        /// <summary>
        /// Gets the shield state for the logged-in user (last sync time and status, lease files,
        /// lease properties and device id) to send to the UI
        /// </summary>
        /// <returns>Shield state in JSON format</returns>
        public static string GetShieldStateInformation()
        {
            // Stays empty when there is no current provider, so the caller then gets "" rather
            // than a JSON object.
            string response = string.Empty;
            // Left empty when no task context exists, so the JSON still carries a deviceId key
            // with an empty value.
            string deviceId = string.Empty;
            Tracer.Controller.Trace("GetShieldStateInformation: Entry");
            var currentProvider = Controller.getCurrentProvider();
            if (currentProvider != null)
            {
                var lastSyncTime = currentProvider.GetClSyncLastSuccessTime();
                var lastSyncTimeStatus = currentProvider.LastClSyncCycleCompletedStatus;
                var fileList = GetLeaseFilesList(currentProvider);

                var leaseProperties = FetchLeaseProperties(currentProvider);
                CLSyncTaskContext taskContext = LeaseWorkflowHelper.GetTaskContext();
                if (taskContext != null)
                {
                    Tracer.Controller.Trace("GetShieldStateInformation: Shield Context found");
                    deviceId = taskContext.deviceId;
                }
                // The anonymous type's property names become the JSON keys as written, e.g.
                // {"lastSyncTime":...,"fileList":[...],"deviceId":""}.
                response = JsonSerializer.Serialize(new { lastSyncTime, lastSyncTimeStatus, fileList, leaseProperties, deviceId });
            }
            return response;


        }
        /// <summary>
        /// Reads the cached Lease Properties, falling back to default values when none are cached
        /// </summary>
        /// <returns>Lease Properties in LeasePropertiesResponseModel format</returns>

        private static LeasePropertiesResponseModel FetchLeaseProperties(IProvider currentProvider)
        {
            // Defaults returned when nothing is cached: every flag off except
            // deleteResourceLeasesOnLogOff, and every period or interval zero.
            LeasePropertiesResponseModel leasePropertiesResponseModel= new LeasePropertiesResponseModel
            {
                properties = new LeasePropertiesModel
                {
                    alwaysBypassAuthForCachedResources = false,
                    bypassAuthForCachedResources = false,
                    resourceLeasingEnabled = false,
                    deleteResourceLeasesOnLogOff = true,
                    resourceLeaseValidityPeriodInDays = 0,
                    telemetryHeadlessLaunchEnabled = false,
                    telemetryLaunchShadowDelayMins = 0,
                    telemetryLaunchMinTimeIntervalMins = 0
                }
            };
            // The trace logs the raw cached value, which is still base64 at this point.
            Tracer.Controller.Trace($"FetchLeaseProperties - Checking Cache {currentProvider.GetCachedLeaseProperties()}");
            if (!string.IsNullOrEmpty(currentProvider.GetCachedLeaseProperties()))
            {
                // The cache holds base64 of UTF-8 JSON, e.g. "e30=" decodes to "{}"; a malformed
                // base64 string throws FormatException and malformed JSON throws JsonException,
                // neither caught here, so they reach the caller of GetShieldStateInformation.
                var leasePropertiesString = Encoding.UTF8.GetString(Convert.FromBase64String(currentProvider.GetCachedLeaseProperties()));
                LeasePropertiesResponseModel leaseCachedProperties = JsonSerializer.Deserialize<LeasePropertiesResponseModel>(leasePropertiesString);
                Tracer.Controller.Trace($"FetchLeaseProperties - Lease Properties from cache {leasePropertiesString}");
                if (!string.IsNullOrEmpty(leasePropertiesString))
                {
                    // The cached model replaces the defaults whole; fields absent from the cached
                    // JSON are not filled in from the defaults above.
                    leasePropertiesResponseModel = leaseCachedProperties;
                }
            }
            else
            {
                Tracer.Controller.Trace("FetchLeaseProperties - CachedProperties missing hence returning default values");
            }
            
            return leasePropertiesResponseModel;
        }
        private static List<string> GetLeaseFilesList(IProvider currentProvider)
        {
            List<string> leaseFilesList = new List<string>();
            // Without a lease folder for this store and user, the UI gets an empty list rather
            // than an error.
            if (!ConfigUtils.IsConnectionLeaseFolderForStoreAndUserPresent(currentProvider.StoreGuid, currentProvider.UserGuid))
            {
                Tracer.Controller.Trace("GetLeaseFilesList: Connection Lease folder not present for Store {0} and User {1}", currentProvider.StoreGuid, currentProvider.UserGuid);
                return leaseFilesList;
            }

            // The folder layout is root, then store guid, then user guid.
            string leaseFolderPath = Path.Combine(ConfigUtils.GetConnectionLeaseRootFolder(), currentProvider.StoreGuid, currentProvider.UserGuid);
            string FullLeaseFolderPath = string.Empty;
            Tracer.Controller.Trace("Connection Lease Folder Path to send to WSUI " + leaseFolderPath);

            //Get the lease file paths in UserGUID folders
            if (Directory.Exists(leaseFolderPath) && Directory.Exists(Path.Combine(leaseFolderPath, "leases")))
            {
                Tracer.Controller.Trace("Valid Connection Leases folder Path and leases folder exists");
                // GetAllFiles takes the user guid before the store guid, the reverse of the
                // Path.Combine order used for the folder path.
                IFileStorage fileStorage = new CLStorageHelperShim(ConfigUtils.GetConnectionLeaseRootFolder(), new CLStorageNativeHelper());
                FullLeaseFolderPath = Path.Combine(leaseFolderPath, "leases");
                string[] leaseFilesPath = fileStorage.GetAllFiles(currentProvider.UserGuid, currentProvider.StoreGuid, "leases");
                //check if the lease file count is greater than 0
                Tracer.Controller.Trace($"Lease files count {leaseFilesPath.Count()}");
                if (leaseFilesPath.Count() > 0)
                {
                    foreach (var filename in leaseFilesPath)
                    {
                        var fullPathToFile = Path.Combine(FullLeaseFolderPath, filename);
                        leaseFilesList.Add(fullPathToFile);
                    }
                }
            }
            return leaseFilesList;
        }
        /// <summary>
        /// Returns the text of one lease file, or an empty string when there is no provider, no
        /// lease folder, or no content; the path is typically one taken from fileList.
        /// </summary>
        public static string GetRequestedLeaseFile(string filePath)
        {
            string fileContent = string.Empty;            
            // With no current provider the UI gets an empty string, as from
            // GetShieldStateInformation.
            var currentProvider = Controller.getCurrentProvider();
            if (currentProvider == null)
                return fileContent;
            // The shim is rooted at the lease root folder and is built before the folder checks,
            // so it is created even when the method returns early.
            IFileStorage fileStorage = new CLStorageHelperShim(ConfigUtils.GetConnectionLeaseRootFolder(), new CLStorageNativeHelper());
            if (!ConfigUtils.IsConnectionLeaseFolderForStoreAndUserPresent(currentProvider.StoreGuid, currentProvider.UserGuid))
            {
                Tracer.Controller.Trace("GetRequestedLeaseFile: Connection Lease folder not present for Store {0} and User {1}", currentProvider.StoreGuid, currentProvider.UserGuid);
                return fileContent;
            }

            string leaseFolderPath = Path.Combine(ConfigUtils.GetConnectionLeaseRootFolder(), currentProvider.StoreGuid, currentProvider.UserGuid);
            Tracer.Controller.Trace("GetRequestedLeaseFile: Connection Lease Folder Path " + leaseFolderPath);
            //Get the lease file paths in UserGUID folders
            if (Directory.Exists(leaseFolderPath) && Directory.Exists(Path.Combine(leaseFolderPath, "leases")))
            {
                // Only the file name of the requested path is kept, so "C:\x\y\a.lease" is read as
                // leases\a.lease under the current store and user; directory parts from the caller
                // are ignored.
                fileContent = fileStorage.GetFile(currentProvider.UserGuid, currentProvider.StoreGuid, Path.Combine("leases", Path.GetFileName(filePath)));
                if (string.IsNullOrEmpty(fileContent))
                {
                    Tracer.Controller.Trace("GetRequestedLeaseFile: File content is empty for file path {0} or failed to get the content", filePath);
                    // Normalizes a null result to an empty string, so callers never receive null.
                    fileContent = string.Empty;
                }
            }
            return fileContent;
        }

    }
}
