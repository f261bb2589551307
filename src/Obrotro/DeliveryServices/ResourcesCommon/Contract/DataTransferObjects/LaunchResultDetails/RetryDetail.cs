/*
 * Holds a retry instruction: a reason, an integer After value and a url, each written as a child
 * element; the full constructor takes them in that order, not in declaration order.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.LaunchResultDetails
{
    [Serializable]
    public class RetryDetail
    {
        public RetryDetail()
        {
        }

        public RetryDetail(string reason, int after, string url)
        {
            Reason = reason;
            After = after;
            Url = url;
        }

        [XmlElement(ElementName = "url")]
        public string Url { get; set; }

        [XmlElement(ElementName = "after")]
        public int After { get; set; }

        [XmlElement(ElementName = "reason")]
        public string Reason { get; set; }
    }
}
