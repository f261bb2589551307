/*
 * Supplies the handler tables that map subscription XML in the subscriptions namespace onto values
 * stored on a resource. GetElementHandlers returns seven element handlers and GetAttributeHandlers
 * returns one attribute handler. In each entry, ElementName or AttributeName and PropertyName hold
 * the same string, and that string is the key SubscriptionExtensions and
 * SubscriptionAttributeExtensions use to read and write values. The handler type in each entry
 * matches the cast in the matching getter. DTO handlers feed GetSubscriptionActions,
 * GetSubscriptionStatus and GetSubscriptionData; string handlers feed the id, question URL, reason
 * text and response reason getters; the enum handler feeds GetSubscriptionsStatus. Both methods
 * build a new list on each call and keep no state between calls.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.ResourcesCommon.Contract;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    /// <summary>
    /// Implements IXmlComponent by returning fixed handler lists. The names come from the static
    /// strings in SubscriptionExtensions, so renaming one of those changes both the XML element
    /// name and the resource key here.
    /// </summary>
    public class BaseSubscriptionXmlComponent : IXmlComponent
    {
        /// <summary>
        /// Each entry repeats the subscriptions namespace literal, which has the same value as
        /// Constants.DazzleSubscriptionsNamespace, once on the entry and once on its value handler.
        /// A namespace change must touch both places in every entry.
        /// </summary>
        public List<ElementHandlerInfo> GetElementHandlers()
        {
            // A fresh list is returned on each call, so a caller that adds or removes entries does
            // not change what later callers receive.
            return new List<ElementHandlerInfo>
                       {
                           new ElementHandlerInfo
                               {
                                   // Name and key are the same static string. DtoValueHandler
                                   // takes the namespace and element name as constructor
                                   // arguments, while StringValueHandler below gets them through
                                   // property initialisers.
                                   ElementName = SubscriptionExtensions.SubscriptionActionsElement,
                                   NameSpace = "http://obrotro.com/delivery-services/2-0/subscriptions",
                                   PropertyName = SubscriptionExtensions.SubscriptionActionsElement,
                                   ValueHandler = new DtoValueHandler<SubscriptionActionsDto>(
                                       "http://obrotro.com/delivery-services/2-0/subscriptions",
                                       SubscriptionExtensions.SubscriptionActionsElement)
                               },
                           new ElementHandlerInfo
                               {
                                   ElementName = SubscriptionExtensions.SubscriptionStatusElement,
                                   NameSpace = "http://obrotro.com/delivery-services/2-0/subscriptions",
                                   PropertyName = SubscriptionExtensions.SubscriptionStatusElement,
                                   ValueHandler = new DtoValueHandler<SubscriptionStatusDto>(
                                       "http://obrotro.com/delivery-services/2-0/subscriptions",
                                       SubscriptionExtensions.SubscriptionStatusElement)
                               },
                           new ElementHandlerInfo
                               {
                                   ElementName = SubscriptionExtensions.SubscriptionIdElement,
                                   NameSpace = "http://obrotro.com/delivery-services/2-0/subscriptions",
                                   PropertyName = SubscriptionExtensions.SubscriptionIdElement,
                                   ValueHandler = new StringValueHandler
                                                      {
                                                          Namespace = "http://obrotro.com/delivery-services/2-0/subscriptions",
                                                          ElementName = SubscriptionExtensions.SubscriptionIdElement
                                                      }
                               },
                           new ElementHandlerInfo
                               {
                                   ElementName = SubscriptionExtensions.SubscriptionDataElement,
                                   NameSpace = "http://obrotro.com/delivery-services/2-0/subscriptions",
                                   PropertyName = SubscriptionExtensions.SubscriptionDataElement,
                                   ValueHandler = new DtoValueHandler<SubscriptionPropertiesDto>(
                                       "http://obrotro.com/delivery-services/2-0/subscriptions",
                                       SubscriptionExtensions.SubscriptionDataElement)
                               },
                           new ElementHandlerInfo
                               {
                                   ElementName = SubscriptionExtensions.SubscriptionQuestionUrlElement,
                                   NameSpace = "http://obrotro.com/delivery-services/2-0/subscriptions",
                                   PropertyName = SubscriptionExtensions.SubscriptionQuestionUrlElement,
                                   ValueHandler = new StringValueHandler
                                                      {
                                                          Namespace = "http://obrotro.com/delivery-services/2-0/subscriptions",
                                                          ElementName = SubscriptionExtensions.SubscriptionQuestionUrlElement
                                                      }
                               },
                           new ElementHandlerInfo
                               {
                                   ElementName = SubscriptionExtensions.SubscriptionReasonTextElement,
                                   NameSpace = "http://obrotro.com/delivery-services/2-0/subscriptions",
                                   PropertyName = SubscriptionExtensions.SubscriptionReasonTextElement,
                                   ValueHandler = new StringValueHandler
                                                      {
                                                          Namespace = "http://obrotro.com/delivery-services/2-0/subscriptions",
                                                          ElementName = SubscriptionExtensions.SubscriptionReasonTextElement
                                                      }
                               },
                           new ElementHandlerInfo
                               {
                                   ElementName = SubscriptionExtensions.SubscriptionResponseReasonElement,
                                   NameSpace = "http://obrotro.com/delivery-services/2-0/subscriptions",
                                   PropertyName = SubscriptionExtensions.SubscriptionResponseReasonElement,
                                   ValueHandler = new StringValueHandler
                                                      {
                                                          Namespace = "http://obrotro.com/delivery-services/2-0/subscriptions",
                                                          ElementName = SubscriptionExtensions.SubscriptionResponseReasonElement
                                                      }
                               }
                       };
        }

        /// <summary>
        /// Only one attribute is handled. Its enum handler is built from the plural
        /// SubscriptionsStatusDto, not SubscriptionStatusDto, which matches the nullable cast in
        /// GetSubscriptionsStatus.
        /// </summary>
        public List<AttributeHandlerInfo> GetAttributeHandlers()
        {
            return new List<AttributeHandlerInfo>
                       {
                           new AttributeHandlerInfo
                               {
                                   // The XML attribute name and the resource Attributes key are
                                   // both StatusAttribute, the same key SetSubscriptionsStatus
                                   // writes.
                                   AttributeName = SubscriptionAttributeExtensions.StatusAttribute,
                                   NameSpace = "http://obrotro.com/delivery-services/2-0/subscriptions",
                                   PropertyName = SubscriptionAttributeExtensions.StatusAttribute,
                                   ValueHandler = new EnumValueAttributeHandler(typeof(SubscriptionsStatusDto))
                               }
                       };
        }
    }
}
