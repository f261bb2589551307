/*
 * Describes a pending subscription change: updateType and updateDataMode attributes plus a data
 * list of properties, which IsValid checks. Properties must have non-empty keys, and no two keys
 * may match after ToUpperInvariant. This is stricter than SubscriptionPropertiesDto.IsValid, which
 * allows an empty key and compares keys case-sensitively.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    [XmlRoot(RootElement, Namespace = Constants.DazzleSubscriptionsNamespace)]
    public class SubscriptionUpdateDto
    {
        private const string RootElement = "subscriptionupdate";
        /// <summary>
        /// Enum attributes are 0 when absent: Subscribe for UpdateType and Merge for
        /// UpdateDataMode.
        /// </summary>
        [XmlAttribute("updateType")]
        public SubscriptionUpdateTypeDto UpdateType { get; set; }

        [XmlAttribute("updateDataMode")]
        public DataUpdateModeDto UpdateDataMode { get; set; }

        [XmlArray("data", Order = 2)]
        [XmlArrayItem("property")]
        public List<SubscriptionPropertyDto> Properties { get; set; }
    
        [XmlIgnore]
        public Boolean ShouldSerializeProperties
        {
            get
            {
                return Properties != null;
            }
        }

        #region Public Members

        public bool IsValid()
        {
            return HasValidProperties();
        }

        #endregion Public Members

        #region Private Members

        private static bool HasDuplicates<T>(IEnumerable<T> values)
        {
            return values
                .GroupBy(entry=>entry)
                .Any(group => group.Count() > 1);
        }

        /// <summary>
        /// A null list counts as valid. Example: keys Email and EMAIL both become EMAIL,
        /// HasDuplicates finds a group of two, and the method returns false.
        /// </summary>
        private bool HasValidProperties()
        {
            if (Properties == null)
            {
                return true;
            }
            // property name is null or empty
            if (Properties.Any(prop => string.IsNullOrEmpty(prop.PropertyKey)))
            {
                return false;
            }
            
            // same property name is sent more than once 
            return !HasDuplicates(Properties.Select(property=>property.PropertyKey.ToUpperInvariant()));
        }
        #endregion Private Members
    }
}
