/*
 * Lists subscriptions under a subscriptions root. Each item is a subscription element directly
 * under the root, because XmlElement on a list writes no wrapper element. Clone passes the list
 * through CloneList.
 */
using Obrotro.DeliveryServices.CoreUtilities;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    [XmlRoot(ElementName = RootElement, Namespace = Constants.DazzleSubscriptionsNamespace)]
    [Serializable]
    public class SubscriptionsDto : ICloneable
    {
        private const String RootElement = "subscriptions";

        [XmlElement("subscription")]
        public List<SubscriptionDto> Subscriptions { get; set; }

        public Object Clone()
        {
            return new SubscriptionsDto
                       {
                           Subscriptions = Subscriptions.CloneList()
                       };
        }
    }
}
