namespace Dazzle.AppMonitor
{
    using Dazzle.Model;

    public static class ObrotroOnlineResourceHelper
    {
        /// <summary>
        /// True only for meeting-type resources whose prompt mode is not Block. A null mode counts
        /// as not Block, so it prompts.
        /// </summary>
        public static bool IsRequireObrotroOnlinePrompt(this IResource resource)
        {
            var showPrompt = false;
            var r1 = resource as DeliveryServicesClient.Resource;
            if (r1 != null)
            {
                showPrompt = GoToMeetingInstaller.IsObrotroOnlineClientType(
                    r1.ClientTypes.ToExtensionClientTypes(r1.SupportsOfflineUse));
            }
            // If a resource matched both types, this later check would replace the result of the
            // earlier one.
            var r2 = resource as PNAgent.PNAResource;
            if (r2 != null)
            {
                showPrompt = GoToMeetingInstaller.IsObrotroOnlineClientType(
                    r2.clientTypes.ToExtensionClientTypes(r2.SupportsOfflineUse));
            }
            if (showPrompt)
            {
                var mode = resource.ObrotroOnlinePromptMode;
                if (mode != ObrotroOnlinePromptMode.Block)
                {
                    return true;
                }
                return (mode == null);
            }
            return false;
        }
    }
}
