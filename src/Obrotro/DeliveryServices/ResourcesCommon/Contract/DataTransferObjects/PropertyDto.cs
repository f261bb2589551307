/*
 * Represents a named property with an ordered list of string values, serialized as a propertyId
 * attribute and repeated value elements. Clone builds a new instance, passing Values through
 * CopyUtilities.CloneList. Equality compares the name and then the values position by position,
 * with nulls handled at both levels by the two private helpers.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    [Serializable]
    public class PropertyDto : ICloneable
    {
        private const string NameAttribute = "propertyId";
        private const string ValueElement = "value";

        [XmlAttribute(NameAttribute)]
        public string Name { get; set; }

        [XmlElement(ElementName = ValueElement)]
        public List<string> Values { get; set; }

        #region ICloneable Members

        public object Clone()
        {
            return new PropertyDto
                       {
                           Name = Name,
                           Values = CopyUtilities.CloneList(Values)
                       };
        }

        #endregion

        /// <summary>
        /// Order matters: values ["a","b"] and ["b","a"] are unequal, and a null list equals only a
        /// null list, never an empty one.
        /// </summary>
        public bool Equals(PropertyDto other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return EqualsOrBothNull(other.Name, Name) && CollectionEquals(other.Values, Values);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // An exact type test, so an instance of a derived type is never equal to a plain
            // PropertyDto through this overload.
            if (obj.GetType() != typeof (PropertyDto))
            {
                return false;
            }

            return Equals((PropertyDto) obj);
        }

        /// <summary>
        /// Null-safe equality used for the name and for each list element; with one side null and
        /// the other not, it returns false without calling Equals.
        /// </summary>
        private static bool EqualsOrBothNull(object obj1, object obj2)
        {
            if (obj1 == null && obj2 == null)
            {
                return true;
            }

            if (obj1 == null || obj2 == null)
            {
                return false;
            }

            return obj1.Equals(obj2);
        }

        private static bool CollectionEquals<T>(IList<T> collection1, IList<T> collection2)
        {
            if (collection1 == null && collection2 == null)
            {
                return true;
            }

            if (collection1 == null || collection2 == null)
            {
                return false;
            }

            int collection1Count = collection1.Count;
            int collection2Count = collection2.Count;

            if (collection1Count != collection2Count)
            {
                return false;
            }

            for (int i = 0; i < collection1Count; i++)
            {
                // Null entries are equal only to null entries.
                if (!EqualsOrBothNull(collection1[i], collection2[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Hashes the name and the number of values, which instances that Equals reports as equal
        /// share.
        /// </summary>
        public override int GetHashCode()
        {
            // unchecked lets the multiplication wrap on overflow instead of throwing; for example
            // a null Name with two values hashes to 0*397 ^ 2 = 2.
            unchecked
            {
                return ((Name != null ? Name.GetHashCode() : 0)*397) ^ (Values != null ? Values.Count : 0);
            }
        }
    }
}
