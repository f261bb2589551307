/*
 * Decides whether a resource should show the online-product prompt: for receiver and PNA
 * resources, the client types converted with the resource's offline-use setting must count as a
 * GoToMeeting, GoToWebinar or GoToTraining type, and the prompt mode must not be Block.
 */
namespace Dazzle.AppMonitor
{
    using Dazzle.Model;

    public static class ObrotroOnlineResourceHelper
    {
        public static bool IsRequireObrotroOnlinePrompt(this IResource resource)
        {
            var showPrompt = false;
            var receiverResource = resource as DeliveryServicesClient.Resource;
            if (receiverResource != null)
            {
                showPrompt = GoToMeetingInstaller.IsObrotroOnlineClientType(
                    receiverResource.ClientTypes.ToExtensionClientTypes(receiverResource.SupportsOfflineUse));
            }
            var pnaResource = resource as PNAgent.PNAResource;
            if (pnaResource != null)
            {
                showPrompt = GoToMeetingInstaller.IsObrotroOnlineClientType(
                    pnaResource.clientTypes.ToExtensionClientTypes(pnaResource.SupportsOfflineUse));
            }
            if (showPrompt)
            {
                var mode = resource.ObrotroOnlinePromptMode;
                if (mode != ObrotroOnlinePromptMode.Block)
                {
                    return true;
                }
                // Reached only when mode equals Block, so this returns false; a null mode already
                // returned true above.
                return (mode == null);
            }
            return false;
        }
    }
}
