using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionResult
{
    /// <summary>
    /// Outcome of a session request, written as the status attribute.
    /// </summary>
    [Serializable]
    public enum SessionResultStatusDto
    {
        [XmlEnum("success")] Success,

        [XmlEnum("failure")] Failure
    }
}
