/*
 * Serializes a subscription result under a subscriptionResult root, with the same members and
 * element order as SubscriptionDto: subscriptionid, resourceid, status, then a data wrapper of
 * property elements. Clone copies the strings and Status directly and passes Properties through
 * CloneList.
 */
using Obrotro.DeliveryServices.CoreUtilities;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    [XmlRoot(ElementName = RootElement, Namespace = Constants.DazzleSubscriptionsNamespace)]
    [Serializable]
    public class SubscriptionResultDto : ICloneable
    {
        #region Public Members
        internal const String RootElement = "subscriptionResult";
        const string SubscriptionIdElement = "subscriptionid";
        const string ResourceIdElement = "resourceid";
        const string StatusElement = "status";

        [XmlElement(SubscriptionIdElement, Order = 1)]
        public string SubscriptionId { get; set; }

        [XmlElement(ResourceIdElement, Order = 2)]
        public string ResourceId { get; set; }

        /// <summary>
        /// With no status assigned, the value is 0, Unsubscribed, which is written as
        /// notSubscribed.
        /// </summary>
        [XmlElement(StatusElement, Order = 3)]
        public SubscriptionStatusDto Status { get; set; }

        [XmlArray("data", Order = 4)]
        [XmlArrayItem("property")]
        public List<SubscriptionPropertyDto> Properties { get; set; }

        [XmlIgnore]
        public Boolean ShouldSerializeProperties
        {
            get { return Properties != null; }
        }

        public Object Clone()
        {
            return new SubscriptionResultDto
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
