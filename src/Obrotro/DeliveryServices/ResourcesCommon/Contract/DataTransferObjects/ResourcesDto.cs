/*
 * Reads and writes the resources root element by hand, so that its attributes can come from
 * whatever handlers ResourcesSerialization has registered. Reading maps each recognized root
 * attribute through its handler into Attributes, keyed by property name, then reads consecutive
 * resource children into Resources. Writing reverses this: namespace declarations from the shared
 * prefix map, then registered attributes present in Attributes, then one element per resource.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    [XmlRoot(ElementName = "resources", Namespace = "http://obrotro.com/delivery-services/2-0/resources")]
    public class ResourcesDto : IXmlSerializable
    {
        private const string ResourcesElement = "resources";
        private const string ResourceElement = "resource";
        private const string ResourcesNamespace = "http://obrotro.com/delivery-services/2-0/resources";

        public ResourcesDto()
        {
            Attributes = new Dictionary<string, object>();
            Resources = new List<ResourceDto>();
        }

        public ResourcesDto(IEnumerable<ResourceDto> originalResources) :
            this()
        {
            Resources.AddRange(originalResources);
        }

        public Dictionary<string, object> Attributes { get; private set; }

        public List<ResourceDto> Resources { get; set; }

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // On an unexpected start node it only traces and returns, leaving the reader where it
            // was and Resources as constructed.
            if (reader.NodeType != XmlNodeType.Element ||
                reader.NamespaceURI != ResourcesNamespace ||
                reader.LocalName != ResourcesElement)
            {
                Trace.TraceError("Unexpected initial node type:{0}, name:'{1}' ns:'{2}'", reader.NodeType, reader.LocalName, reader.NamespaceURI);
                return;
            }
            
            while (reader.MoveToNextAttribute())
            {
                // An unprefixed attribute has an empty namespace, so it is looked up under the
                // element's in-scope default namespace instead; handlers registered for that
                // namespace therefore match plain attribute names.
                var ns = reader.NamespaceURI.Length > 0 ? reader.NamespaceURI : reader.LookupNamespace("");
                var dataHandler = ResourcesSerialization.GetAttributeHandler(ns, reader.LocalName);

                if (dataHandler != null)
                {
                    Attributes[dataHandler.PropertyName] = dataHandler.ValueHandler.FromString(reader.Value);
                }
                else
                {
                    Trace.TraceInformation(
                        "Skipping unrecognised attribute: '{0}' in namespace: '{1}'",
                        reader.LocalName,
                        reader.NamespaceURI);
                }

                reader.ReadAttributeValue();
            }

            reader.MoveToElement();
            // An empty element (<resources/>) is read whole by ReadStartElement and has no end tag.
            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement(ResourcesElement, ResourcesNamespace);

            // Replaces any resources passed to the constructor, so the result holds only what was
            // read.
            Resources = new List<ResourceDto>();

            // ResourceDto.ReadXml must leave the reader past its element, or this loop sees the
            // same node again. Any other node ends the loop, after which ReadEndElement throws
            // XmlException unless the next content node is the closing tag.
            while (reader.NodeType == XmlNodeType.Element &&
                   reader.NamespaceURI == ResourcesNamespace &&
                   reader.LocalName == ResourceElement)
            {
                ResourceDto resource = new ResourceDto();
                Resources.Add(resource);
                resource.ReadXml(reader);
            }

            // Skipped for an empty element, and once the reader has reached the end of input.
            if (!isEmpty && reader.NodeType != XmlNodeType.None)
            {
                reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            WriteNamespaces(writer);

            foreach (AttributeHandlerInfo handlerInfo in ResourcesSerialization.GetAttributeHandlers())
            {
                object val;
                // Only registered attributes are written, in registration order; entries in
                // Attributes without a handler are dropped on output.
                if (Attributes.TryGetValue(handlerInfo.PropertyName, out val))
                {
                    string textVal = handlerInfo.ValueHandler.ToString(val);
                    string prefix = writer.LookupPrefix(handlerInfo.NameSpace);
                    writer.WriteAttributeString(prefix, handlerInfo.AttributeName, null, textVal);
                }
            }

            foreach (ResourceDto resource in Resources)
            {
                writer.WriteStartElement(ResourceElement, ResourcesNamespace);
                resource.WriteXmlWithoutNamespaces(writer);
                writer.WriteEndElement();
            }
        }

        #endregion

        /// <summary>
        /// Emits one xmlns declaration per entry in ResourcesSerialization.Namespaces; it runs
        /// before any attribute or child is written, so LookupPrefix can resolve the prefixes it
        /// declares.
        /// </summary>
        internal static void WriteNamespaces(XmlWriter writer)
        {
            foreach (var element in ResourcesSerialization.Namespaces.ToArray())
            {
                writer.WriteAttributeString("xmlns", element.Name, null, element.Namespace);
            }
        }

        public override string ToString()
        {
            // With no resources the result is just the header text followed by a line break.
            return
                "Resources:\r\n" +
                    string.Join("\r\n",
                        Resources.Select(o => o.ToString()).ToArray());
        }
    }
}
