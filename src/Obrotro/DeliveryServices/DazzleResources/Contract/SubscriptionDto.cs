/*
 * Describes one subscription for XML: the subscription root holds subscriptionid, resourceid,
 * status and a data wrapper of property elements, in that order through the Order values.
 * SubscriptionsDto holds a list of these. Clone copies the strings and the status directly, while
 * Properties goes through CloneList.
 */
using Obrotro.DeliveryServices.CoreUtilities;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
	[XmlRoot(ElementName = "subscription", Namespace = "http://obrotro.com/delivery-services/2-0/subscriptions")]
	[Serializable]
    public class SubscriptionDto : ICloneable
    {
        #region Public Members

        internal const String RootElement = "subscription";
        const string SubscriptionIdElement = "subscriptionid";
        const string ResourceIdElement = "resourceid";
        const string StatusElement = "status";

        [XmlElement(SubscriptionIdElement, Order = 1)]
        public  string SubscriptionId { get; set; }

        [XmlElement(ResourceIdElement, Order = 2)]
        public  string ResourceId { get; set; }

        /// <summary>
        /// Status is a non-nullable enum, so it is always written. An instance never given a status
        /// holds value 0, Unsubscribed, and serializes as notSubscribed.
        /// </summary>
        [XmlElement(StatusElement, Order = 3)]
        public SubscriptionStatusDto Status { get; set; }

        [XmlArray("data", Order = 4)]
        [XmlArrayItem("property")]
        public  List<SubscriptionPropertyDto> Properties { get; set; }

        [XmlIgnore]
        public Boolean ShouldSerializeProperties
        {
            get { return Properties != null; }
        }

        public Object Clone()
        {
            return new SubscriptionDto
                       {
                           SubscriptionId = SubscriptionId,
                           ResourceId = ResourceId,
                           Status = Status,
                           Properties = Properties.CloneList()
                       };
        }

        #endregion
    }
}
