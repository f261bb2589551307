/*
 * Checks the XML data classes for subscriptions, launch results and session state. Sample
 * documents are read with XmlSerializer and written back, and the tests also check validation,
 * deep cloning and value equality. RoundTrip is the central helper: it reads, writes and compares
 * the two element trees. A field dropped, renamed or reordered in either direction makes that
 * comparison fail.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.DazzleResources.Contract;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.LaunchResultDetails;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionState;
using Xunit;

namespace Dazzle.Tests
{
  /// <summary>The data classes of 002 and 005, read and written with XmlSerializer.</summary>
  public class DataTransferTests
  {
    /// <summary>
    /// Subscription documents need this default namespace, or the serializer does not match their
    /// root element.
    /// </summary>
    const string Subs = "xmlns='http://obrotro.com/delivery-services/2-0/subscriptions'";

    static T Read<T>(string xml)
    {
      // A new XmlSerializer is built per call; each test reads only a few documents.
      return (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(xml));
    }

    static string Write<T>(T value)
    {
      var writer = new StringWriter();
      new XmlSerializer(typeof(T)).Serialize(writer, value);
      return writer.ToString();
    }

    // Reads the document, writes it back and checks that the same elements and attributes come out.
    static T RoundTrip<T>(string xml)
    {
      var value = Read<T>(xml);
      Func<string, string> elements = text =>
      {
        var root = XElement.Parse(text);
        // Only namespace declarations are removed, since the serializer adds its own xsi and xsd
        // ones; names keep their namespaces, so a wrong namespace still fails.
        root.DescendantsAndSelf().Attributes().Where(a => a.IsNamespaceDeclaration).Remove();
        return root.ToString();
      };
      // The strings are compared whole, so element and attribute order must match as well as the
      // values.
      Assert.Equal(elements(xml), elements(Write(value)));
      return value;
    }

    [Fact]
    public void SubscriptionsReadAndWriteBack()
    {
      var subscriptions = RoundTrip<SubscriptionsDto>("<subscriptions " + Subs + ">"
        + "<subscription><subscriptionid>s1</subscriptionid><resourceid>Store.Word</resourceid><status>subscribed</status>"
        + "<data><property key='folder'><value>Office</value><value>Tools</value></property></data></subscription>"
        + "<subscription><subscriptionid>s2</subscriptionid><resourceid>Store.Paint</resourceid><status>pendingUnsubscribe</status><data /></subscription>"
        + "</subscriptions>").Subscriptions;
      Assert.Equal(new[] { "Store.Word", "Store.Paint" }, subscriptions.Select(s => s.ResourceId));
      // The camel-case text pendingUnsubscribe maps to PendingUnsubscribe.
      Assert.Equal(SubscriptionStatusDto.PendingUnsubscribe, subscriptions[1].Status);
      // Repeated value elements under one property become one list in document order.
      Assert.Equal(new[] { "Office", "Tools" }, subscriptions[0].Properties.Single(p => p.PropertyKey == "folder").Values);
      // An empty data element reads as an empty list, not null.
      Assert.Empty(subscriptions[1].Properties);

      // An unknown status value makes XmlSerializer throw InvalidOperationException, with the bad
      // value named in the inner exception.
      var unknown = Assert.Throws<InvalidOperationException>(() => Read<SubscriptionsDto>("<subscriptions " + Subs
        + "><subscription><status>cancelled</status></subscription></subscriptions>"));
      Assert.Contains("cancelled", unknown.InnerException.Message);
    }

    [Fact]
    public void PropertyListsRefuseMissingAndDuplicateKeys()
    {
      Func<string[], List<SubscriptionPropertyDto>> properties = keys => keys.Select(k => new SubscriptionPropertyDto(k, "v")).ToList();
      // Update lists refuse keys that differ only in case, and empty keys.
      Assert.True(new SubscriptionUpdateDto { Properties = properties(new[] { "Region", "Folder" }) }.IsValid());
      Assert.False(new SubscriptionUpdateDto { Properties = properties(new[] { "Region", "REGION" }) }.IsValid());
      Assert.False(new SubscriptionUpdateDto { Properties = properties(new[] { "" }) }.IsValid());
      // The properties DTO is looser: it accepts empty keys and case variants and refuses only
      // exact duplicates.
      Assert.True(new SubscriptionPropertiesDto { Properties = properties(new[] { "Region", "REGION", "" }) }.IsValid());
      Assert.False(new SubscriptionPropertiesDto { Properties = properties(new[] { "Region", "Region" }) }.IsValid());
    }

    [Fact]
    public void ClonesShareNoLists()
    {
      var original = new SubscriptionsDto { Subscriptions = new List<SubscriptionDto> { new SubscriptionDto
      {
        SubscriptionId = "s1", Status = SubscriptionStatusDto.Subscribed,
        Properties = new List<SubscriptionPropertyDto> { new SubscriptionPropertyDto("folder", "Office") }
      } } };
      // The clone must be deep: the asserts below show that lists at every level, down to a
      // property's values, are copies.
      var clone = (SubscriptionsDto)original.Clone();
      clone.Subscriptions[0].Properties[0].Values.Add("Tools");
      clone.Subscriptions[0].Properties.Add(new SubscriptionPropertyDto("region", "eu"));
      clone.Subscriptions.Add(new SubscriptionDto());

      Assert.Equal("s1", clone.Subscriptions[0].SubscriptionId);
      Assert.Single(original.Subscriptions);
      Assert.Single(original.Subscriptions[0].Properties);
      Assert.Equal(new[] { "Office" }, original.Subscriptions[0].Properties[0].Values);
      // A null Properties list stays null in the clone rather than becoming empty.
      Assert.Null(((SubscriptionConflictDto)new SubscriptionConflictDto { Reason = "limit" }.Clone()).Properties);

      var property = new PropertyDto { Name = "size", Values = new List<string> { "32" } };
      var propertyClone = (PropertyDto)property.Clone();
      Assert.True(property.Equals(propertyClone));
      // Equal objects land on the same hash, so the HashSet finds the clone.
      Assert.True(new HashSet<PropertyDto> { property }.Contains(propertyClone));
      propertyClone.Values.Add("48");
      // Equality compares the contents of Values, so one added value or an empty list makes them
      // unequal.
      Assert.False(property.Equals(propertyClone));
      Assert.False(property.Equals(new PropertyDto { Name = "size", Values = new List<string>() }));
    }

    [Fact]
    public void LaunchAndSessionDataReadAndWriteBack()
    {
      // The type attribute comes back along with the retry element, and repeated logonTicket
      // elements become one list.
      var retry = RoundTrip<LaunchResultDetailDto>("<LaunchResultDetailDto type='retry'>"
        + "<retry><url>http://store/launch</url><after>5</after><reason>busy</reason></retry>"
        + "<logonTicket>t1</logonTicket><logonTicket>t2</logonTicket></LaunchResultDetailDto>");
      Assert.Equal(5, retry.Retry.After);
      // Elements for the other result kinds are absent and read as null.
      Assert.Null(retry.Error);
      Assert.Equal(new[] { "t1", "t2" }, retry.LogonTickets);
      // ica and rade carry the same kind of payload; the element tells them apart.
      var rade = RoundTrip<LaunchResultDetailDto>("<LaunchResultDetailDto type='rade'><rade>[RADE]</rade></LaunchResultDetailDto>");
      Assert.Equal("[RADE]", rade.Rade);
      Assert.Null(rade.Ica);

      // Session state uses its own namespace, separate from subscriptions.
      var state = RoundTrip<SessionStateDto>("<sessionState xmlns='http://obrotro.com/delivery-services/1-0/sessionstate' enumeration='partial'>"
        + "<sessions><session id='7'><servertype>apps</servertype><launchica><url>http://store/ica/7</url></launchica></session></sessions></sessionState>");
      Assert.Equal(EnumerationResultTypeDto.Partial, state.Enumeration);
      Assert.Equal("http://store/ica/7", state.Sessions.Single().LaunchIca.Url);
      // A session whose launch address is not known yet copies as it is.
      Assert.Null(((LaunchIcaDto)new LaunchIcaDto().Clone()).Url);

      // An unset streaming option writes no element and reads back unset.
      var offline = RoundTrip<RadeDto>("<RadeDto><licenseType>offline</licenseType><offlineMode>full</offlineMode></RadeDto>");
      Assert.Equal(RadeOfflineModeDto.Full, offline.OfflineMode);
      // With no offlineMode element the value reads as null and writes no element, so the round
      // trip still matches.
      Assert.Null(RoundTrip<RadeDto>("<RadeDto><licenseType>online</licenseType></RadeDto>").OfflineMode);
      // An unknown licenseType value throws, as with the subscription status above.
      Assert.Throws<InvalidOperationException>(() => Read<RadeDto>("<RadeDto><licenseType>trial</licenseType></RadeDto>"));
    }
  }
}
