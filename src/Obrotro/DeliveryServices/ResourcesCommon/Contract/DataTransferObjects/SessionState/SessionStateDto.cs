/*
 * Holds a session state response: a sessionState root element carrying an enumeration attribute
 * and a sessions wrapper with one session element per SessionDto. Clone copies Enumeration and
 * passes the list through CopyUtilities.CloneList.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionState
{
    [Serializable]
    [XmlRoot(ElementName = "sessionState", Namespace = SessionStateDto.Namespace)]
    public class SessionStateDto : ICloneable
    {
        protected internal const string Namespace = "http://obrotro.com/delivery-services/1-0/sessionstate";

        /// <summary>
        /// Because IsNullable is false, a null list leaves out the sessions wrapper altogether,
        /// whereas an empty list writes an empty one.
        /// </summary>
        [XmlArray(ElementName = "sessions", IsNullable = false, Order = 1)]
        [XmlArrayItem(ElementName = "session")]
        public List<SessionDto> Sessions { get; set; }

        [XmlAttribute(AttributeName = "enumeration")]
        public EnumerationResultTypeDto Enumeration { get; set; }

        #region ICloneable Members

        public object Clone()
        {
            return new SessionStateDto
                       {
                           Enumeration = Enumeration,
                           Sessions = CopyUtilities.CloneList(Sessions)
                       };
        }

        #endregion
    }
}
