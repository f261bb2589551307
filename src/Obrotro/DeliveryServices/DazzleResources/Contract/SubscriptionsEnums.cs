using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    /// <summary>
    /// The explicit values start at 1, so a default zero never matches a named state.
    /// </summary>
    [Serializable]
    public enum SubscriptionsStatusDto
    {
        /// <summary>
        /// Subscription status when the subscriptions feature is disabled.
        /// Corresponding sbuscriptions status api xml value is "disabled"
        /// </summary>
        [XmlEnum(Name = "disabled")]
        Disabled = 1,

        /// <summary>
        /// Subscription status when the feature is enabled and manage 
        /// subscriptions is enabled.
        /// Corresponding sbuscriptions status api xml value is "enabled"
        /// </summary>
        [XmlEnum(Name = "enabled")]
        Enabled = 2,

        /// <summary>
        /// Subscription status when the feature is enabled but cannot determine
        /// the Manage Subscriptions state.
        /// Corresponding sbuscriptions status api xml value is "unavailable"
        /// </summary>
        [XmlEnum(Name = "unavailable")]
        Unavailable = 3
    }


    /// <summary>
    /// The XmlEnum names are the wire values; renaming a member keeps the XML unchanged, but
    /// changing a Name attribute breaks existing clients.
    /// </summary>
    [Serializable]
    public enum SubscriptionUpdateTypeDto
    {
        /// <summary>
        /// The Subscription Update represents a pending resource to subscribe to
        /// Corresponding sbuscription update api xml value is "subscribe"
        /// </summary>
        [XmlEnum(Name = "subscribe")]
        Subscribe,

        /// <summary>
        /// The Subscription Update represents a pending resource to unsubscribe from
        /// Corresponding sbuscription update api xml value is "unsubscribe"
        /// </summary>
        [XmlEnum(Name = "unsubscribe")]
        Unsubscribe,

        /// <summary>
        /// The Subscription Update represents a pending resource to update the properties for
        /// Corresponding sbuscription update api xml value is "update"
        /// </summary>
        [XmlEnum(Name = "update")]
        Update
    }

    /// <summary>
    /// No explicit values are given, so Unsubscribed is 0 and is the default for any unset Status
    /// field.
    /// </summary>
    [Serializable]
    public enum SubscriptionStatusDto
    {
        /// <summary>
        /// Mapping to subscriptionstatus xml value :: notSubscribed
        /// </summary>
        [XmlEnum(Name = "notSubscribed")]
        Unsubscribed,

        /// <summary>
        /// Mapping to subscriptionstatus xml value :: subscribed
        /// </summary>
        [XmlEnum(Name = "subscribed")]
        Subscribed,

        /// <summary>
        /// Mapping to subscriptionstatus xml value :: pending
        /// </summary>
        [XmlEnum(Name = "pending")]
        Pending,

        /// <summary>
        /// Mapping to subscriptionstatus xml value :: approved
        /// </summary>
        [XmlEnum(Name = "approved")]
        Approved,

        /// <summary>
        /// Mapping to subscriptionstatus xml value :: denied
        /// </summary>
        [XmlEnum(Name = "denied")]
        Denied,

        /// <summary>
        /// Mapping to subscriptionstatus xml value :: pendingUnsubscribe
        /// </summary>
        [XmlEnum(Name = "pendingUnsubscribe")]
        PendingUnsubscribe,

        /// <summary>
        /// Mapping to subscriptionstatus xml value :: subscribedPendingUnsubscribe
        /// </summary>
        [XmlEnum(Name = "subscribedPendingUnsubscribe")]
        SubscribedPendingUnsubscribe
    }

    /// <summary>
    /// Used by SubscriptionUpdateDto; because Merge is 0, an update that leaves UpdateDataMode
    /// unset is written as merge.
    /// </summary>
    [Serializable]
    public enum DataUpdateModeDto
    {
        /// <summary>
        /// Mapping to updateDataMode xml value :: merge
        /// </summary>
        [XmlEnum(Name = "merge")]
        Merge,

        /// <summary>
        /// Mapping to updateDataMode xml value :: replace
        /// </summary>
        [XmlEnum(Name = "replace")]
        Replace
    }
}
