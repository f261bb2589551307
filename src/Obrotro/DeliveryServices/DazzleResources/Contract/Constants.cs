/*
 * Holds shared string constants: media types for single subscription, update, result, conflict and
 * list payloads, and two XML namespace names. DazzleSubscriptionsNamespace is the namespace most
 * subscription DTOs name in their XmlRoot attributes.
 */
namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    public static class Constants
    {
        public const string SubscriptionMimetype = "application/vnd.obrotro.subscription+xml";
        public const string SubscriptionUpdateMimetype = "application/vnd.obrotro.subscriptionupdate+xml";
        public const string SubscriptionResultMimetype = "application/vnd.obrotro.subscriptionresult+xml";
        public const string SubscriptionConflictMimetype = "application/vnd.obrotro.subscriptionconflict+xml";
        public const string SubscriptionsMimetype = "application/vnd.obrotro.subscriptions+xml";
        public const string DazzleSubscriptionsNamespace = "http://obrotro.com/delivery-services/2-0/subscriptions";
        public const string DazzleEndpointsNamespace = "http://obrotro.com/dazzleservices/1-0/endpoints";
    }
}
