/*
 * Holds one subscription property: a string key written as the key attribute and a list of strings
 * written as repeated value elements. The PropertyKey and Values setters enforce that neither the
 * key, the list nor any list item is null. Every constructor, and Clone, assigns through these
 * setters, so a bad argument throws ArgumentNullException.
 */
using Obrotro.DeliveryServices.CoreUtilities;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    [XmlRoot(PropertyElement, Namespace = Constants.DazzleSubscriptionsNamespace)]
    [Serializable]
    public class SubscriptionPropertyDto : ICloneable
    {
        #region Public Constants

        public const String ArrayElement = "data";
        public const string PropertyElement = "property";

        #endregion Public Constants

        #region Private Constants

        private const string PropertyAttributeName = "key";
        private const string ValueElementName = "value";

        #endregion Private Constants

        #region Private Properties

        [XmlIgnore]
        private string propertyKey;

        [XmlIgnore]
        private List<string> values;

        #endregion Private Properties

        #region Constructors

        /// <summary>
        /// Creates a Property object with the "" as the name and no values.
        /// </summary>
        public SubscriptionPropertyDto()
        {
            PropertyKey = string.Empty;
            Values = new List<string>();
        }

        /// <summary>
        /// Copy constructor used by Clone. The values pass through CloneList and then the Values
        /// setter, so the copy is checked like any new instance.
        /// </summary>
        public SubscriptionPropertyDto(SubscriptionPropertyDto toCopy)
        {
            if (toCopy == null)
            {
                throw new ArgumentNullException("toCopy");
            }
            PropertyKey = toCopy.PropertyKey;
            Values = toCopy.Values.CloneList();
        }

        public SubscriptionPropertyDto(string name, IEnumerable<string> values)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            PropertyKey = name;
            Values = values.CloneList();
        }

        /// <summary>
        /// The cast makes the call bind to the IEnumerable overload; without it, the string[]
        /// argument would pick this same constructor. For example, ("k", "a", "b") yields key k
        /// with values a and b, and ("k") passes an empty array.
        /// </summary>
        public SubscriptionPropertyDto(string name, params string[] values)
            : this(name, (IEnumerable<string>)values)
        { }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Namespace here makes key a namespace-qualified attribute, unlike the unqualified reason,
        /// updateType and updateDataMode attributes on the other subscription DTOs.
        /// </summary>
        [XmlAttribute(AttributeName = PropertyAttributeName, Namespace = Constants.DazzleSubscriptionsNamespace)]
        public string PropertyKey
        {
            get
            {
                return propertyKey;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(ValueElementName);
                }
                propertyKey = value;
            }
        }

        [XmlElement(ValueElementName)]
        public List<string> Values
        {
            get
            {
                return values;
            }
            set
            {
                // The given list is kept by reference, not copied. A list containing a null item
                // is rejected the same way as a null list.
                if (value == null || value.Contains(null))
                {
                    throw new ArgumentNullException(ValueElementName);
                }
                values = value;
            }
        }

        #endregion Public Properties

        #region ICloneable Members

        public object Clone()
        {
            return new SubscriptionPropertyDto(this);
        }

        #endregion ICloneable Members
    }
}
