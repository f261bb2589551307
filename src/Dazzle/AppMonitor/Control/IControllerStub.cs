/*
 * Contract for adding a provider and getting it back as an IProvider.
 */
using Dazzle.Model;

namespace Dazzle.AppMonitor.Control
{
    public interface IControllerStub
    {
        /// <summary>
        /// Trailing arguments that are left out default to empty strings and false.
        /// </summary>
        IProvider AddNewProvider(string friendlyName, string configURL, bool? enabledUserOverride, bool enabledByAdmin, string fromAdmin, string description, string serviceRecordId, string gacsStoreAllowedType = "", string publicGACSEndpoint = "", string privateGACSEndpoint = "", bool isCloudAccount = false, bool isCustomPortal = false);
    }
}
