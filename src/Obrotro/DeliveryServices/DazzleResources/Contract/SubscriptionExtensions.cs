/*
 * Stores subscription values on resource objects under string keys and reads them back with casts.
 * SubscriptionAttributeExtensions works on ResourcesDto.Attributes, while SubscriptionExtensions
 * works through ResourceDto's own indexer. Each key constant also names the XML element or
 * attribute in BaseSubscriptionXmlComponent, so the parser and these accessors meet on the same
 * key. Getters cast whatever is stored, so a value of another type under a key throws
 * InvalidCastException. HasSubscriptionDetails combines four of the getters into one test.
 */
using System;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    public static class SubscriptionAttributeExtensions
    {
        public static readonly string StatusAttribute = "subscriptionsstatus";

        public static SubscriptionsStatusDto? GetSubscriptionsStatus(this ResourcesDto resourcesDto)
        {
            // Casting a stored null to the nullable enum yields null, and a boxed
            // SubscriptionsStatusDto unboxes to it directly.
            return (SubscriptionsStatusDto?)resourcesDto.Attributes.GetOrDefault(StatusAttribute);
        }

        public static void SetSubscriptionsStatus(this ResourcesDto resourcesDto, SubscriptionsStatusDto? value)
        {
            resourcesDto.Attributes[StatusAttribute] = value;
        }
    }

    public static class SubscriptionExtensions
    {
        #region Public Members

        public static readonly string SubscriptionActionsElement = "subscriptionactions";
        public static SubscriptionActionsDto GetSubscriptionActions(this ResourceDto resourceDto)
        {
            return (SubscriptionActionsDto)resourceDto.GetOrDefault(SubscriptionActionsElement);
        }

        public static void SetSubscriptionActions(this ResourceDto resourceDto, SubscriptionActionsDto value)
        {
            resourceDto[SubscriptionActionsElement] = value;
        }

        public static readonly string SubscriptionStatusElement = "subscriptionstatus";
        /// <summary>
        /// The nullable return lets HasSubscriptionDetails test HasValue. SetSubscriptionStatus
        /// takes a non-nullable value, so it always stores an actual boxed enum that this cast
        /// unboxes.
        /// </summary>
        public static SubscriptionStatusDto? GetSubscriptionStatus(this ResourceDto resourceDto)
        {
            return (SubscriptionStatusDto?)resourceDto.GetOrDefault(SubscriptionStatusElement);
        }

        public static void SetSubscriptionStatus(this ResourceDto resourceDto, SubscriptionStatusDto value)
        {
            resourceDto[SubscriptionStatusElement] = value;
        }

        public static readonly string SubscriptionIdElement = "subscriptionid";
        public static string GetSubscriptionId(this ResourceDto resourceDto)
        {
            return (string)resourceDto.GetOrDefault(SubscriptionIdElement);
        }

        public static void SetSubscriptionId(this ResourceDto resourceDto, string value)
        {
            resourceDto[SubscriptionIdElement] = value;
        }

        public static readonly string SubscriptionDataElement = "subscriptiondata";
        public static SubscriptionPropertiesDto GetSubscriptionData(this ResourceDto resourceDto)
        {
            return (SubscriptionPropertiesDto)resourceDto.GetOrDefault(SubscriptionDataElement);
        }

        public static void SetSubscriptionData(this ResourceDto resourceDto, SubscriptionPropertiesDto value)
        {
            resourceDto[SubscriptionDataElement] = value;
        }

        /// <summary>
        /// True only when data, id, actions and status are all present; the question URL, reason
        /// text and response reason are not checked. Example: a resource with id, actions and
        /// status set but no subscription data returns false, because the &amp;&amp; chain stops at
        /// that first null.
        /// </summary>
        public static Boolean HasSubscriptionDetails(this ResourceDto resourceDto)
        {
            return (resourceDto.GetSubscriptionData() != null && resourceDto.GetSubscriptionId() != null && resourceDto.GetSubscriptionActions() != null && resourceDto.GetSubscriptionStatus().HasValue);
        }

        public static readonly string SubscriptionQuestionUrlElement = "subscriptionquestionurl";
        public static String GetSubscriptionQuestionUrl(this ResourceDto resourceDto)
        {
            return (String)resourceDto.GetOrDefault(SubscriptionQuestionUrlElement);
        }

        public static void SetSubscriptionQuestionUrl(this ResourceDto resourceDto, String value)
        {
            resourceDto[SubscriptionQuestionUrlElement] = value;
        }

        public static readonly string SubscriptionReasonTextElement = "subscriptionreasontext";
        public static String GetSubscriptionReasonText(this ResourceDto resourceDto)
        {
            return (String)resourceDto.GetOrDefault(SubscriptionReasonTextElement);
        }

        public static void SetSubscriptionReasonText(this ResourceDto resourceDto, String value)
        {
            resourceDto[SubscriptionReasonTextElement] = value;
        }

        public static readonly string SubscriptionResponseReasonElement = "subscriptionresponsereason";
        public static String GetSubscriptionResponseReason(this ResourceDto resourceDto)
        {
            return (String)resourceDto.GetOrDefault(SubscriptionResponseReasonElement);
        }

        public static void SetSubscriptionResponseReason(this ResourceDto resourceDto, String value)
        {
            resourceDto[SubscriptionResponseReasonElement] = value;
        }

        #endregion
    }
}
