/*
 * Describes an other-kind launch detail as a nested XML shape: an addresses list of name/value
 * address entries, then a ticket holding credential fragments (username, password, domain) and a
 * value. The parameterful constructors build the common case of one address and one ticket in a
 * single call, passing the credential arguments down through OtherDetailTicket into
 * OtherDetailTicketFragments. Each class keeps a public parameterless constructor so XmlSerializer
 * can create it when reading.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.LaunchResultDetails
{
    [Serializable]
    public class OtherDetail
    {
        public OtherDetail()
        {
            
        }

        /// <summary>
        /// Example: arguments ("n", "v", "t", "u", "p", "d") yield one address with name n and
        /// value v, and a ticket with value t and fragments u, p and d.
        /// </summary>
        public OtherDetail(string addressName, string addressValue, string ticketValue, string username, string password, string domain)
        {
            Ticket = new OtherDetailTicket(ticketValue, username, password, domain);
            Addresses = new List<OtherDetailAddress>()
                            {
                                new OtherDetailAddress(addressName, addressValue)
                            };
        }

        /// <summary>
        /// Order is set on every serialized member of these classes, as XmlSerializer requires once
        /// any member uses it. It fixes addresses before ticket, name before value, fragments
        /// before value, and username, password, domain in that sequence.
        /// </summary>
        [XmlArray(ElementName = "addresses", Order = 1)]
        [XmlArrayItem(ElementName = "address")]
        public List<OtherDetailAddress> Addresses { get; set; }

        [XmlElement(ElementName = "ticket", Order = 2)]
        public OtherDetailTicket Ticket { get; set; }
    }

    [Serializable]
    public class OtherDetailAddress
    {
        public OtherDetailAddress()
        {

        }

        public OtherDetailAddress(string name, string value)
        {
            Name = name;
            Value = value;
        }

        [XmlElement(ElementName = "name", Order = 1)]
        public string Name { get; set; }

        [XmlElement(ElementName = "value", Order = 2)]
        public string Value { get; set; }
    }

    [Serializable]
    public class OtherDetailTicket
    {
        public OtherDetailTicket()
        {

        }

        public OtherDetailTicket(string value, string username, string password, string domain)
        {
            Fragments = new OtherDetailTicketFragments(username, password, domain);
            Value = value;
        }

        [XmlElement(ElementName = "fragments", Order = 1)]
        public OtherDetailTicketFragments Fragments { get; set; }

        [XmlElement(ElementName = "value", Order = 2)]
        public string Value { get; set; }
    }

    [Serializable]
    public class OtherDetailTicketFragments
    {
        public OtherDetailTicketFragments()
        {
            
        }

        public OtherDetailTicketFragments(string username, string password, string domain)
        {
            Username = username;
            Password = password;
            Domain = domain;
        }

        [XmlElement(ElementName = "username", Order = 1)]
        public string Username { get; set; }

        [XmlElement(ElementName = "password", Order = 2)]
        public string Password { get; set; }

        [XmlElement(ElementName = "domain", Order = 3)]
        public string Domain { get; set; }
    }
}
