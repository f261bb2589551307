/*
 * Carries an update addressed by subscription id. The subscriptionupdatebyid root holds
 * subscriptionid, a securitydata list, status and a data list, in that order, and both lists use
 * property items. Unlike the other subscription DTOs here, it has neither a Serializable attribute
 * nor a Clone method.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    [XmlRoot(RootElement, Namespace = Constants.DazzleSubscriptionsNamespace)]
    public class SubscriptionUpdateByIdDto
    {
        #region Private Constants

        const String RootElement = "subscriptionupdatebyid";
        const String SubscriptionIdElement = "subscriptionid";
        const String SecurityDataElement = "securitydata";
        const String StatusElement = "status";

        #endregion Private Constants

        [XmlElement(SubscriptionIdElement, Order = 1)]
        public string SubscriptionId { get; set; }

        [XmlArray(SecurityDataElement, Order = 2)]
        [XmlArrayItem("property")]
        public List<SubscriptionPropertyDto> SecurityData { get; set; }

        [XmlIgnore]
        public Boolean ShouldSerializeSecurityData
        {
            get { return SecurityData != null; }
        }
        
        /// <summary>
        /// Status is non-nullable, so a request that omits it is read with the default Unsubscribed
        /// value.
        /// </summary>
        [XmlElement(StatusElement, Order = 3)]
        public SubscriptionStatusDto Status { get; set; }

        [XmlArray("data", Order = 4)]
        [XmlArrayItem("property")]
        public List<SubscriptionPropertyDto> Data { get; set; }

        [XmlIgnore]
        public Boolean ShouldSerializeData
        {
            get { return  Data != null; }
        }
    }
}
