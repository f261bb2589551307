using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionParameters
{
    /// <summary>
    /// Request for session state: the calling client plus the logon tickets whose sessions are
    /// wanted.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "sessionParams", Namespace = SessionParametersDto.Namespace)]
    public class SessionParametersDto : ICloneable
    {
        protected internal const string Namespace = "http://obrotro.com/delivery-services/1-0/sessionparams";

        /// <summary>
        /// IsNullable = false means a null value writes no element, rather than an element marked
        /// xsi:nil.
        /// </summary>
        [XmlElement(ElementName = "clientName", IsNullable = false, Order = 1)]
        public string ClientName { get; set; }

        /// <summary>
        /// Gets or sets the DeviceId.
        /// </summary>
        /// <value>The Device Id for the client.</value>
        [XmlElement(ElementName = "deviceId", IsNullable = false, Order = 2)]
        public string DeviceId { get; set; }

        /// <summary>
        /// Gets or sets whether to include active sessions.
        /// </summary>
        /// <value>
        /// If true, the response will include all sessions from the supplied tickets.  
        /// If false, the response will exclude any sessions which are in an Active state.
        /// </value>
        [XmlElement(ElementName = "includeActiveSessions", IsNullable = false, Order = 3)]
        public bool IncludeActiveSessions { get; set; }

        /// <summary>
        /// Gets or sets the logon ticket values.
        /// </summary>
        /// <value>The logon ticket list.</value>
        [XmlArray(ElementName = "tickets", IsNullable = false, Order = 4)]
        [XmlArrayItem(ElementName = "ticket")]
        public List<string> Tickets { get; set; }

        #region ICloneable Members

        /// <summary>
        /// The tickets list is copied through CopyUtilities.CloneList; all other members are values
        /// or strings.
        /// </summary>
        public object Clone()
        {
            return new SessionParametersDto
                       {
                           ClientName = ClientName,
                           DeviceId = DeviceId,
                           IncludeActiveSessions = IncludeActiveSessions,
                           Tickets = CopyUtilities.CloneList(Tickets)
                       };
        }

        #endregion
    }
}
