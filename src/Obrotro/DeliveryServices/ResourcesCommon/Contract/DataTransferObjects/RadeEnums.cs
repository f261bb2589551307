using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    /// <summary>
    /// Licence of a streamed app; only an offline licence lets it run with no connection.
    /// </summary>
    [Serializable]
    public enum RadeLicenseTypeDto
    {
        [XmlEnum("online")] Online,

        [XmlEnum("offline")] Offline
    }

    /// <summary>
    /// Offline mode of a streamed app; any mode but none lets an offline licence run it offline.
    /// </summary>
    [Serializable]
    public enum RadeOfflineModeDto
    {
        [XmlEnum("none")] None,

        [XmlEnum("full")] Full
    }
}
