/*
 * A width and height pair of integers, serialized as width then height elements.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    [Serializable]
    public class Size2DDto
    {
        [XmlElement("width", Order = 1)]
        public int Width { get; set; }
        [XmlElement("height", Order = 2)]
        public int Height { get; set; }
    }
}
