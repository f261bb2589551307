/*
 * Keeps a process-wide registry of XML components, each contributing handlers that map an element
 * or attribute, identified by namespace and local name, to a property name and a value handler.
 * AddComponent fills the handler lists and lookups and rejects duplicates, and the Get methods
 * serve those lookups to ResourcesDto while it reads and writes. After every registration change
 * the namespace prefix map is rebuilt, so Namespaces reflects the registered handlers plus the
 * default namespace. All state is static and shared by every caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization
{
    public class AttributeHandlerInfo
    {
        public string NameSpace { get; set; }
        public string AttributeName { get; set; }
        public string PropertyName { get; set; }
        public IAttributeValueHandler ValueHandler { get; set; }
    }

    public class ElementHandlerInfo
    {
        public string NameSpace { get; set; }
        public string ElementName { get; set; }
        public string PropertyName { get; set; }
        public IXmlValueHandler ValueHandler { get; set; }
    }


    public static class ResourcesSerialization
    {
        /// <summary>
        /// Until ClearComponents or AddComponent runs, Namespaces stays empty and does not yet map
        /// the default namespace.
        /// </summary>
        static ResourcesSerialization()
        {
            Namespaces = new XmlSerializerNamespaces();
            DefaultNamespace = "http://obrotro.com/delivery-services/2-0/resources";
        }

        private static readonly HashSet<IXmlComponent> components = new HashSet<IXmlComponent>();
        
        /// <summary>
        /// The lists keep registration order, which fixes the order in which ResourcesDto.WriteXml
        /// writes attributes.
        /// </summary>
        private static readonly List<ElementHandlerInfo> elementHandlers = new List<ElementHandlerInfo>();

        private static readonly List<AttributeHandlerInfo> attributeHandlers = new List<AttributeHandlerInfo>();

        /// <summary>
        /// Compound-key lookups, outer key namespace and inner key local name, answer the reader;
        /// the property-name lookups serve only to reject a second handler for the same property.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, ElementHandlerInfo>> elementToHandlerLookup = new Dictionary<string, Dictionary<string, ElementHandlerInfo>>();
        
        private static readonly Dictionary<string, ElementHandlerInfo> propertyToElementHandlerLookup = new Dictionary<string, ElementHandlerInfo>();

        private static readonly Dictionary<string, Dictionary<string, AttributeHandlerInfo>> attributeToHandlerLookup = new Dictionary<string, Dictionary<string, AttributeHandlerInfo>>();
        
        private static readonly Dictionary<string, AttributeHandlerInfo> propertyToAttributeHandlerLookup = new Dictionary<string, AttributeHandlerInfo>();

        public static XmlSerializerNamespaces Namespaces { get; private set; }

        private static string DefaultNamespace { get; set; }

        /// <summary>
        /// Resets every collection and rebuilds Namespaces, leaving just the default namespace
        /// mapping.
        /// </summary>
        public static void ClearComponents()
        {
            elementHandlers.Clear();
            attributeHandlers.Clear();
            components.Clear();

            elementToHandlerLookup.Clear();
            propertyToElementHandlerLookup.Clear();
            attributeToHandlerLookup.Clear();
            propertyToAttributeHandlerLookup.Clear();

            UpdateNamespaces();
        }

        public static void AddComponent(IXmlComponent component)
        {
            components.Add(component);

            foreach (ElementHandlerInfo h in component.GetElementHandlers())
            {
                // Element names must be unique per namespace, and property names across all
                // element handlers; the handler is listed only once both checks pass.
                if (!elementToHandlerLookup.AddValueForCompoundKey(h.NameSpace, h.ElementName, h))
                {
                    throw new Exception(string.Format("Duplicate handler for element '{0}' in namespace '{1}'", h.ElementName, h.NameSpace));
                }

                if (propertyToElementHandlerLookup.ContainsKey(h.PropertyName))
                {
                    throw new Exception(string.Format("Duplicate handler for property name '{0}'", h.PropertyName));
                }

                elementHandlers.Add(h);
                propertyToElementHandlerLookup.Add(h.PropertyName, h);
            }

            // Attribute handlers pass the same two checks against their own lookups, so an element
            // and an attribute may share a name or a property name.
            foreach (AttributeHandlerInfo h in component.GetAttributeHandlers())
            {
                if (!attributeToHandlerLookup.AddValueForCompoundKey(h.NameSpace, h.AttributeName, h))
                {
                    throw new Exception(string.Format("Duplicate handler for attribute '{0}' in namespace '{1}'", h.AttributeName, h.NameSpace));
                }

                if (propertyToAttributeHandlerLookup.ContainsKey(h.PropertyName))
                {
                    throw new Exception(string.Format("Duplicate handler for property name '{0}'", h.PropertyName));
                }

                attributeHandlers.Add(h);
                propertyToAttributeHandlerLookup.Add(h.PropertyName, h);
            }

            UpdateNamespaces();
        }

        private static void UpdateNamespaces()
        {
            // Namespaces used by any handler, elements first then attributes, are taken once each
            // in order of first appearance. The default namespace is dropped before numbering, so
            // prefixes run a, b, c with no gap. Example: element namespaces X and the default,
            // then attribute namespaces Y and X, give X the prefix a and Y the prefix b.
            var namespaces = 
                elementHandlers.Select(h => h.NameSpace)
                    .Concat(attributeHandlers.Select(h => h.NameSpace))
                    .Distinct()
                    .Where(ns => ns != DefaultNamespace)
                    .Select((ns, i) => new
                           {
                               NameSpace = ns,
                               Prefix = new string((char) ('a' + i), 1)
                           });

            // A new instance replaces the old one, so code still holding the previous Namespaces
            // object keeps the earlier mappings.
            Namespaces = new XmlSerializerNamespaces();
            
            foreach (var ns in namespaces)
            {
                Namespaces.Add(ns.Prefix, ns.NameSpace);
            }

            // The default namespace is mapped to the empty prefix, so names in it are written
            // without a prefix.
            if (!string.IsNullOrEmpty(DefaultNamespace))
            {
                Namespaces.Add("", DefaultNamespace);
            }
        }

        /// <summary>
        /// Returns null when no handler matches; ResourcesDto.ReadXml then traces the attribute and
        /// skips it.
        /// </summary>
        internal static AttributeHandlerInfo GetAttributeHandler(string namespaceUri, string localName)
        {
            AttributeHandlerInfo propertyDataHandler;
            if (!attributeToHandlerLookup.TryGetValueForCompoundKey(namespaceUri, localName, out propertyDataHandler))
            {
                return null;
            }

            return propertyDataHandler;
        }

        internal static IEnumerable<AttributeHandlerInfo> GetAttributeHandlers()
        {
            return attributeHandlers;
        }

        internal static ElementHandlerInfo GetElementHandler(string namespaceUri, string localName)
        {
            ElementHandlerInfo propertyDataHandler;
            if (!elementToHandlerLookup.TryGetValueForCompoundKey(namespaceUri, localName, out propertyDataHandler))
            {
                return null;
            }

            return propertyDataHandler;
        }

        internal static IEnumerable<ElementHandlerInfo> GetElementHandlers()
        {
            return elementHandlers;
        }
    }
}
