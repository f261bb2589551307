/*
 * Serializes a subscription conflict as a subscriptionConflict root with an optional reason
 * attribute and a data list of property elements. Clone copies Reason by reference, since strings
 * are immutable, and passes Properties through CloneList.
 */
using Obrotro.DeliveryServices.CoreUtilities;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    [XmlRoot(ElementName = RootElement, Namespace = Constants.DazzleSubscriptionsNamespace)]
    [Serializable]
    public class SubscriptionConflictDto : ICloneable
    {
        internal const String RootElement = "subscriptionConflict";
        internal const String ReasonAttribute = "reason";

        /// <summary>
        /// reason is written as an unqualified attribute on the root, and ShouldSerializeReason is
        /// true only when Reason is non-null.
        /// </summary>
        [XmlAttribute(ReasonAttribute)]
        public String Reason { get; set; }

        [XmlIgnore]
        public Boolean ShouldSerializeReason
        {
            get { return Reason != null; }
        }

        [XmlArray("data", Order = 1)]
        [XmlArrayItem("property")]
        public List<SubscriptionPropertyDto> Properties { get; set; }

        [XmlIgnore]
        public Boolean ShouldSerializeProperties
        {
            get { return Properties != null; }
        }

        public Object Clone()
        {
            return new SubscriptionConflictDto
                       {
                           Reason = Reason,
                           Properties = Properties.CloneList()
                       };
        }
    }
}
