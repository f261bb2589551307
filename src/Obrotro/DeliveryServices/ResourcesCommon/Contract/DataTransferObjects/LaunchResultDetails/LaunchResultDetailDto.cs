/*
 * Models a launch result detail whose body is exactly one of five element kinds, held untyped in
 * Item and tagged by DetailType. XmlSerializer uses the choice identifier to pick the element name
 * when writing and to set DetailType when reading. That tag is the only thing telling ica from
 * rade, since both carry a plain string. The typed properties are the intended way in: each setter
 * sets tag and value together, and each getter yields null unless the tag matches.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.LaunchResultDetails
{
    [Serializable]
    public class LaunchResultDetailDto
    {
        /// <summary>
        /// These names serve both the XmlElement choices and the XmlEnum values; the serializer
        /// pairs an enum value with the element of the same name, so renaming one use alone breaks
        /// reading and writing.
        /// </summary>
        private const string ICA_ELEMENT = "ica";
        private const string RADE_ELEMENT = "rade";
        private const string OTHER_ELEMENT = "other";
        private const string RETRY_ELEMENT = "retry";
        private const string ERROR_ELEMENT = "error";
        private const string TYPE_ATTRIBUTE = "type";

        [XmlChoiceIdentifier("DetailType")]
        [XmlElement(ERROR_ELEMENT, typeof (ErrorDetail))]
        [XmlElement(ICA_ELEMENT, typeof (string))]
        [XmlElement(RADE_ELEMENT, typeof (string))]
        [XmlElement(OTHER_ELEMENT, typeof (OtherDetail))]
        [XmlElement(RETRY_ELEMENT, typeof (RetryDetail))]
        public object Item { get; set; }

        /// <summary>
        /// Written as repeated logonTicket elements beside the detail element, with no wrapping
        /// element.
        /// </summary>
        [XmlElement("logonTicket", IsNullable = false)]
        public List<string> LogonTickets { get; set; }

        [XmlAttribute(AttributeName = TYPE_ATTRIBUTE)]
        public DetailTypeEnum DetailType { get; set; }

        [XmlIgnore]
        public ErrorDetail Error
        {
            get
            {
                // A fresh instance has DetailType Ica, the enum's first value, so every other
                // typed getter returns null until a setter runs. If Item was assigned directly
                // with a type that disagrees with DetailType, the cast below throws
                // InvalidCastException.
                if (!DetailTypeEnum.Error.Equals(DetailType))
                {
                    return null;
                }
                return (ErrorDetail) Item;
            }
            set
            {
                DetailType = DetailTypeEnum.Error;
                Item = value;
            }
        }

        [XmlIgnore]
        public RetryDetail Retry
        {
            get
            {
                if (!DetailTypeEnum.Retry.Equals(DetailType))
                {
                    return null;
                }
                return (RetryDetail) Item;
            }
            set
            {
                DetailType = DetailTypeEnum.Retry;
                Item = value;
            }
        }

        [XmlIgnore]
        public string Ica
        {
            get
            {
                if (!DetailTypeEnum.Ica.Equals(DetailType))
                {
                    return null;
                }
                return (string) Item;
            }
            set
            {
                DetailType = DetailTypeEnum.Ica;
                Item = value;
            }
        }

        [XmlIgnore]
        public string Rade
        {
            get
            {
                if (!DetailTypeEnum.Rade.Equals(DetailType))
                {
                    return null;
                }
                return (string) Item;
            }
            set
            {
                DetailType = DetailTypeEnum.Rade;
                Item = value;
            }
        }

        [XmlIgnore]
        public OtherDetail Other
        {
            get
            {
                if (!DetailTypeEnum.Other.Equals(DetailType))
                {
                    return null;
                }
                return (OtherDetail) Item;
            }
            set
            {
                DetailType = DetailTypeEnum.Other;
                Item = value;
            }
        }

        public enum DetailTypeEnum
        {
            [XmlEnum(ICA_ELEMENT)] Ica,

            [XmlEnum(RADE_ELEMENT)] Rade,

            [XmlEnum(OTHER_ELEMENT)] Other,

            [XmlEnum(RETRY_ELEMENT)] Retry,

            [XmlEnum(ERROR_ELEMENT)] Error
        }
    }
}
