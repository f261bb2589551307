/*
 * Wraps one launch url, serialized as a url element. The setter rejects null with
 * ArgumentNullException, while Clone copies the backing field directly and so never throws.
 */
using System;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionState
{
    [Serializable]
    public class LaunchIcaDto : ICloneable
    {
        /// <summary>
        /// Serialization goes through the public Url property, so reading a url element runs the
        /// null check in its setter.
        /// </summary>
        [XmlIgnore]
        private string url;

        [XmlElement(ElementName = "url", IsNullable = false)]
        public string Url
        {
            get { return url; }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                url = value;
            }
        }

        #region ICloneable Members

        public object Clone()
        {
            // The field is copied, so a url that was never set stays unset in the clone.
            return new LaunchIcaDto
                       {
                           url = url
                       };
        }

        #endregion
    }
}
