using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionState
{
    /// <summary>
    /// How much of the session list was found: all of it, some of it, or none because it failed.
    /// </summary>
    [Serializable]
    public enum EnumerationResultTypeDto
    {
        [XmlEnum("full")] Full,

        [XmlEnum("partial")] Partial,

        [XmlEnum("failed")] Failed
    }
}
