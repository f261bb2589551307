/*
 * Carries two optional settings, a license type and an offline mode. Each XxxSpecified property
 * follows the XmlSerializer convention, so a null value leaves its element out of the output
 * entirely.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    [Serializable]
    public class RadeDto : ICloneable
    {
        #region ICloneable Members

        /// <summary>
        /// Both properties are nullable value types, so copying them is enough for an independent
        /// clone.
        /// </summary>
        public object Clone()
        {
            return new RadeDto
                       {
                           LicenseType = LicenseType,
                           OfflineMode = OfflineMode
                       };
        }

        #endregion

        [XmlElement("licenseType", Order = 1)]
        public RadeLicenseTypeDto? LicenseType { get; set; }

        [XmlIgnore]
        public bool LicenseTypeSpecified
        {
            get { return LicenseType.HasValue; }
        }

        [XmlElement("offlineMode", Order = 2)]
        public RadeOfflineModeDto? OfflineMode { get; set; }

        [XmlIgnore]
        public bool OfflineModeSpecified
        {
            get { return OfflineMode.HasValue; }
        }
    }
}
