/*
 * Carries a single session result status, written as a status attribute on a sessionResult root
 * element in its own namespace; Clone copies that one value into a new instance.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionResult
{
    [XmlRoot(ElementName = "sessionResult", Namespace = SessionResultDto.Namespace)]
    [Serializable]
    public class SessionResultDto : ICloneable
    {
        /// <summary>
        /// Referenced by the XmlRoot attribute above, so the root namespace is defined in one
        /// place.
        /// </summary>
        protected internal const string Namespace = "http://obrotro.com/delivery-services/1-0/sessionresult";

        /// <summary>
        /// Gets or sets the Status of the session result.
        /// </summary>
        /// <value>The Status.</value>
        [XmlAttribute(AttributeName = "status")]
        public SessionResultStatusDto Status { get; set; }

        #region ICloneable Members

        public object Clone()
        {
            return new SessionResultDto
                       {
                           Status = Status
                       };
        }

        #endregion
    }
}
