using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    /// <summary>
    /// A link, written as a url element.
    /// </summary>
    [Serializable]
    public class UrlTypeDto
    {
        [XmlElement(ElementName = "url")]
        public string Url { get; set; }
    }
}
