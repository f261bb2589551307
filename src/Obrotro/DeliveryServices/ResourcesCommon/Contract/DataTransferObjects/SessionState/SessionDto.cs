/*
 * Describes one session: an id attribute followed by servertype and launchica elements in that
 * order. Clone copies Id and ServerType and passes LaunchIca through CopyUtilities.Clone.
 */
using System;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionState
{
    [Serializable]
    public class SessionDto : ICloneable
    {
        [XmlAttribute(AttributeName = "id")]
        public string Id { get; set; }

        [XmlElement(ElementName = "servertype", IsNullable = false, Order = 1)]
        public string ServerType { get; set; }

        /// <summary>
        /// With IsNullable false, a null LaunchIca is omitted rather than written as an xsi:nil
        /// element.
        /// </summary>
        [XmlElement(ElementName = "launchica", IsNullable = false, Order = 2)]
        public LaunchIcaDto LaunchIca { get; set; }

        #region ICloneable Members

        public object Clone()
        {
            return new SessionDto
                       {
                           Id = Id,
                           ServerType = ServerType,
                           LaunchIca = CopyUtilities.Clone(LaunchIca)
                       };
        }

        #endregion
    }
}
