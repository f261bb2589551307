/*
 * Carries one error identifier, serialized as an id element; XmlSerializer needs the empty
 * constructor to create instances while reading.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.LaunchResultDetails
{
    [Serializable]
    public class ErrorDetail
    {
        public ErrorDetail()
        {
        }

        public ErrorDetail(string id)
        {
            Id = id;
        }
        [XmlElement(ElementName = "id")]
        public string Id { get; set; }
    }
}
