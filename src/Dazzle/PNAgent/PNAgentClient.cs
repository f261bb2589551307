using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Dazzle.AppMonitor.WpfUi.Web;
using Dazzle.DB;
using Dazzle.DeliveryServicesClient.DeliveryServices;
using Dazzle.DeliveryServicesClient.DeliveryServices.Requests;
using Dazzle.DeliveryServicesClient.DeliveryServices.Responses;
using Dazzle.Model;
using Dazzle.PNAgent.Parsing;
using Dazzle.ResourceProvider;
using Microsoft.Win32;
using Obrotro.DeliveryServices.Clients.AuthManager;

namespace Dazzle.PNAgent
{
    /// <summary>
    /// A PNAgent store. Its settings live in its own registry key (type "PNA"), its addresses in the
    /// config document at ConfigURL. The documents it reads:
    /// - config: PNAgentConfiguration/Request/{Enumeration, Details, Launch}/Location;
    /// - app list (Enumeration): Apps/App[@id] with Name, Description, Folder*, ClientType*,
    ///   Content, Rade[@license, @mode], Icon (the base64 of an image file) and PowerOff (the
    ///   address that a POST asks to power off the app's machine, answered with a status text);
    /// - details (Details?id=): App with Icon[@size, @bpp, @format]* (raw icons) and
    ///   FileType[@name, @description, @parameters] with Ext*;
    /// - launch (Launch?id=[&amp;type=rad][&amp;retryKey=]): Launch with File (the launch file),
    ///   Retry[@seconds, @key] or Error[@id].
    /// Every request goes through the sign-in connection, which decides whether to ask the user for
    /// credentials, so allowCredUi is not looked at here.
    /// </summary>
    public class PNAgentClient : ProviderBase, IICAProvider, IRADProvider
    {
        const string CacheVersion = "1";

        readonly string id;
        readonly IDescriptionParser descriptionParser = new DescriptionParser();
        string friendlyName;
        string description;
        string serviceRecordId;
        string configURL;
        bool enabledByAdmin = true;
        bool? enabledUserOverride;
        string configuredByAdministrator;
        string enumerationURL;
        string detailsURL;
        string launchURL;

        /// <summary>
        /// Reads the store's settings from its key; with no key, the store is only used to check a
        /// config document.
        /// </summary>
        public PNAgentClient(IGlobalState mstate, RegistryKey key)
            : base(mstate, key, Tracer.PNA)
        {
            if (key == null)
                return;
            id = key.Name.Substring(key.Name.LastIndexOf('\\') + 1);
            friendlyName = key.GetValue("FriendlyName") as string;
            description = key.GetValue("Description") as string;
            serviceRecordId = key.GetValue("ServiceRecordId") as string;
            configURL = key.GetValue("ConfigURL") as string;
            enabledByAdmin = (int)key.GetValue("EnabledByAdmin", 1) != 0;
            var userOverride = key.GetValue("EnabledUserOverride");
            enabledUserOverride = userOverride is int ? (int)userOverride != 0 : (bool?)null;
            configuredByAdministrator = key.GetValue("ConfiguredByAdministrator", "False").ToString();
        }

        internal static IProvider LoadPNAgentClient(IGlobalState mstate, RegistryKey key)
        {
            return new PNAgentClient(mstate, key);
        }

        internal static IProvider CreatePNAgentClient(IGlobalState mstate, RegistryKey key, string name, Uri config, bool fromMerchandisingServer)
        {
            key.SetValue("type", PNAProviderFactory.PROVIDER_TYPE);
            key.SetValue("FriendlyName", name);
            key.SetValue("ConfigURL", config.ToString());
            key.SetValue("ConfiguredByAdministrator", fromMerchandisingServer.ToString());
            return new PNAgentClient(mstate, key);
        }

        public override string ID => id;

        public override IProviderFactory Factory => PNAProviderFactory.Static;

        public override string FriendlyName
        {
            get { return friendlyName; }
            set { Set(ref friendlyName, value, "FriendlyName", pIProvider.FriendlyName); }
        }

        public override string Description
        {
            get { return description; }
            set { Set(ref description, value, "Description", pIProvider.Description); }
        }

        public override string ServiceRecordId
        {
            get { return serviceRecordId; }
            set { Set(ref serviceRecordId, value, "ServiceRecordId", pIProvider.ServiceRecordID); }
        }

        /// <summary>
        /// A new address is read again before the next request.
        /// </summary>
        public override string ConfigURL
        {
            get { return configURL; }
            set
            {
                enumerationURL = null;
                Set(ref configURL, value, "ConfigURL", pIProvider.ConfigURL);
            }
        }

        public override bool EnabledByAdmin
        {
            get { return enabledByAdmin; }
            set
            {
                Save("EnabledByAdmin", value ? 1 : 0);
                enabledByAdmin = value;
                NotifyPropertyChanged(pIProvider.Enabled);
            }
        }

        public override bool? EnabledUserOverride
        {
            get { return enabledUserOverride; }
            set
            {
                Save("EnabledUserOverride", value.HasValue ? (object)(value.Value ? 1 : 0) : null);
                enabledUserOverride = value;
                NotifyPropertyChanged(pIProvider.Enabled);
            }
        }

        public override string ConfiguredByAdministator
        {
            get { return configuredByAdministrator; }
            set
            {
                Save("ConfiguredByAdministrator", value);
                configuredByAdministrator = value;
            }
        }

        public override StoreType StoreType => StoreType.PNAgent;

        public override void FlushCredentials(bool keepUsername)
        {
            if (PNAProviderFactory.AuthConnection != null)
                PNAProviderFactory.AuthConnection.ClearAllCredentials();
        }

        /// <summary>
        /// The sessions are the ICA client's own; a PNAgent store has none to reconnect.
        /// </summary>
        public override ReconnectStatus ReconnectUserSessions(bool allowCredUi)
        {
            return ReconnectStatus.Success;
        }

        /// <summary>
        /// Takes the store's addresses from its config document; false when it has not all of them.
        /// </summary>
        internal bool InitFromConfigXML(string configXML)
        {
            try
            {
                var doc = new XmlDocument { XmlResolver = null };
                doc.LoadXml(configXML);
                enumerationURL = Location(doc, "Enumeration");
                detailsURL = Location(doc, "Details");
                launchURL = Location(doc, "Launch");
                return enumerationURL != null && detailsURL != null && launchURL != null;
            }
            catch (XmlException ex)
            {
                Tracer.PNA.Error(ex, "Bad config document from {0}", configURL);
                return false;
            }
        }

        /// <summary>
        /// The app list, which is also kept in the store's cache file for a start without network.
        /// </summary>
        protected override IList<IResource> GetResources(bool allowCredUi)
        {
            var resources = new List<IResource>();
            foreach (XmlElement app in Request(Address("Enumeration")).SelectNodes("/Apps/App"))
            {
                var r = new PNAResource(this);
                r.IdWithinFarm = app.GetAttribute("id");
                r.SetFriendlyName(Text(app, "Name"));
                var parsed = descriptionParser.ParseDescription(Text(app, "Description"));
                r.SetDescription(parsed.Description);
                r.Keywords = parsed.Keywords;
                List<string> promptMode;
                parsed.Properties.TryGetValue(ObrotroOnlinePromptModeParser.OBROTRO_ONLINE_PROMPT_MODE_PROPERTY_KEY, out promptMode);
                r.ObrotroOnlinePromptMode = ObrotroOnlinePromptModeParser.ParseFromDescriptionFieldProperty(promptMode, Tracer.PNA);
                foreach (var folder in Utils.GetChildListByTagName(app, "Folder"))
                    r.PublishedCategories.Add(folder);
                foreach (var clientType in Utils.GetChildListByTagName(app, "ClientType"))
                    r.AddClientType(clientType);
                r.contentAddress = Text(app, "Content");
                r.poweroffAddress = Text(app, "PowerOff");
                var rade = Utils.GetChildByTagName(app, "Rade");
                if (rade != null)
                {
                    r.RadeLicenseType = rade.GetAttribute("license");
                    r.RadeOfflineMode = rade.GetAttribute("mode");
                }
                r.SetIcon(Text(app, "Icon"));
                resources.Add(r);
            }
            CacheResourceList(true, resources);
            return resources;
        }

        protected override string CachingFileVersion()
        {
            return CacheVersion;
        }

        protected override void CacheResourceToXml(XmlElement parent, IResource r)
        {
            var resource = r as PNAResource;
            if (resource != null)
                resource.SaveServerStateToXml(parent.AppendChild("PNAResource"));
        }

        protected override IResource RestoreResourceFromXml(XmlElement el)
        {
            return new PNAResource(this, el);
        }

        /// <summary>
        /// Gets an app's icons and file types; the store gives them all in one answer.
        /// </summary>
        internal void GetResourceDetails(PNAResource r, PNADetails details, bool allowCredUI)
        {
            var app = Request(Address("Details") + "?id=" + Uri.EscapeDataString(r.IdWithinFarm)).DocumentElement;
            foreach (XmlElement icon in app.SelectNodes("Icon"))
                r.SetIcon(icon.InnerText, int.Parse(icon.GetAttribute("size")), int.Parse(icon.GetAttribute("bpp")), icon.GetAttribute("format"));
            foreach (XmlElement type in app.SelectNodes("FileType"))
            {
                var fileType = new FileType(type.GetAttribute("name"), type.GetAttribute("description"), type.GetAttribute("parameters"));
                foreach (var extension in Utils.GetChildListByTagName(type, "Ext"))
                    fileType.Extensions.Add(new FileExtension(extension));
                r.AddFileType(fileType);
            }
            r.NoteCheckedOnNetwork(details);
        }

        /// <summary>
        /// The ICA launch file of an app. The store may ask for a retry (RetryException, with the
        /// key to send next time) or refuse (CommsError with the store's ErrorId).
        /// </summary>
        public string GetICAFile(string privateid, string retryKey, bool allowCredUi, out string url)
        {
            url = Address("Launch") + "?id=" + Uri.EscapeDataString(privateid) +
                (retryKey == null ? "" : "&retryKey=" + Uri.EscapeDataString(retryKey));
            return LaunchFile(url);
        }

        public string GetRadFile(string privateid, bool allowCredUi)
        {
            return LaunchFile(Address("Launch") + "?id=" + Uri.EscapeDataString(privateid) + "&type=rad");
        }

        public string GetRadFile(IResource r, bool allowCredUi)
        {
            return GetRadFile(((PNAResource)r).IdWithinFarm, allowCredUi);
        }

        string LaunchFile(string url)
        {
            var launch = Request(url).DocumentElement;
            var retry = Utils.GetChildByTagName(launch, "Retry");
            if (retry != null)
                throw new RetryException { retrySpan = TimeSpan.FromSeconds(int.Parse(retry.GetAttribute("seconds"))), retryKey = retry.GetAttribute("key") };
            var error = Utils.GetChildByTagName(launch, "Error");
            if (error != null)
                throw new CommsError(this, error.InnerText) { ErrorId = error.GetAttribute("id") };
            return Text(launch, "File");
        }

        /// <summary>
        /// The store's answer, as text, to powering off the machine of an app.
        /// </summary>
        public override string PerformMachinePowerOff(Uri powerOffUrl)
        {
            var answer = Send(new DSWebRequest(powerOffUrl) { Method = HttpMethod.Post, Content = "" });
            return Encoding.UTF8.GetString(answer.Content).Trim();
        }

        /// <summary>
        /// The address of one of the store's requests, from its config document, which is read first
        /// when not read yet.
        /// </summary>
        string Address(string request)
        {
            if (enumerationURL == null && !InitFromConfigXML(Fetch(configURL)))
                throw new CommsError(this, "No store addresses at " + configURL) { ShowAsCouldNotContactStore = true };
            return request == "Enumeration" ? enumerationURL : request == "Details" ? detailsURL : launchURL;
        }

        XmlDocument Request(string url)
        {
            try
            {
                var doc = new XmlDocument { XmlResolver = null };
                doc.LoadXml(Fetch(url));
                return doc;
            }
            catch (XmlException ex)
            {
                throw new CommsError(this, "Bad answer from " + url, CredentialsFailure.None, ex);
            }
        }

        public override Task SendAndReceiveAsync(bool allowCredUi, Uri uri, Dictionary<string, string> headers, string body, string method, string saveAsFile)
        {
            var request = new DSWebRequest(uri)
            {
                Method = (HttpMethod)Enum.Parse(typeof(HttpMethod), method, true),
                Content = string.IsNullOrEmpty(body) ? null : body,
                Headers = headers.Select(header => header.Key + ": " + header.Value).ToArray(),
            };
            return Task.Run(() => File.WriteAllBytes(
                ScriptHostHelper.ToStashedFileName(saveAsFile, Path.GetExtension(uri.AbsolutePath)), Send(request).Content));
        }

        string Fetch(string url)
        {
            using (var reader = new StreamReader(new MemoryStream(Send(new DSWebRequest(new Uri(url))).Content)))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// Sends a request through the sign-in connection; an answer other than OK is a CommsError.
        /// </summary>
        DSWebResponse Send(DSWebRequest request)
        {
            var service = new AuthenticatingDeliveryWebService(PNAProviderFactory.AuthConnection, new BasicDeliveryWebService());
            var response = service.SendAndReceive(request, true, friendlyName, configURL);
            if (response.Status != HttpStatusCode.OK)
                throw new CommsError(this, "The store answered " + response.Status + " to " + request.Uri);
            return response;
        }

        static string Location(XmlDocument doc, string request)
        {
            var node = doc.SelectSingleNode("/PNAgentConfiguration/Request/" + request + "/Location");
            return node == null ? null : node.InnerText;
        }

        static string Text(XmlElement e, string name)
        {
            var child = Utils.GetChildByTagName(e, name);
            return child == null ? null : child.InnerText;
        }

        void Set(ref string field, string value, string valueName, string property)
        {
            if (field == value)
                return;
            Save(valueName, value);
            field = value;
            NotifyPropertyChanged(property);
        }

        /// <summary>
        /// Writes a setting to the store's key; null removes it.
        /// </summary>
        void Save(string valueName, object value)
        {
            if (RegistryKeyUnderCU == null)
                return;
            using (var key = Registry.CurrentUser.OpenSubKey(RegistryKeyUnderCU, true))
            {
                if (key == null)
                    return;
                if (value == null)
                    key.DeleteValue(valueName, false);
                else
                    key.SetValue(valueName, value);
            }
        }
    }
}
