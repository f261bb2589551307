/*
 * Wraps a list of SubscriptionPropertyDto as a data root whose property children sit directly
 * under it, and checks that list with IsValid. The list is valid when every entry has a non-null
 * key, a non-null value list with no null items, and a key no earlier entry used.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    [Serializable]
   	[XmlRoot(SubscriptionPropertyDto.ArrayElement,Namespace = "http://obrotro.com/delivery-services/2-0/subscriptions")]
    public class SubscriptionPropertiesDto
    {
        [XmlElement("property")]
        public List<SubscriptionPropertyDto> Properties { get; set; }

        [XmlIgnore]
        public Boolean ShouldSerializeProperties
        {
            get { return Properties != null; }
        }

        public Boolean IsValid()
        {
            // there are no duplicate types (XmlElements), but there can still be 
            // duplicate keys
            if (Properties != null)
            {
                // Keys are compared ordinally, so the check is case-sensitive: Email and email
                // both pass here, although SubscriptionUpdateDto treats them as duplicates. The
                // dictionary serves only as a set of seen keys, and its bool values are never
                // read.
                Dictionary<string, Boolean> uniqueDictionary = new Dictionary<string, bool>(StringComparer.Ordinal);
                foreach(SubscriptionPropertyDto subscriptionPropertyDto in Properties)
                {
                    if (subscriptionPropertyDto.PropertyKey == null ||
                        subscriptionPropertyDto.Values == null ||
                        subscriptionPropertyDto.Values.Contains(null))
                    {
                        // all entries need keys and values
                        return false;
                    }
                    if (uniqueDictionary.ContainsKey(subscriptionPropertyDto.PropertyKey))
                    {
                        // duplicate property in the data
                        return false;
                    }
                    uniqueDictionary.Add(subscriptionPropertyDto.PropertyKey, false);
                }
            }
            return true;
        }
    }
}
