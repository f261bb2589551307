/*
 * Creates and validates PNA store providers, and models each resource that a PNAgentClient
 * publishes. InitStaticReference must be called before PNAProviderFactory.Static is used. Create
 * picks an unused registry subkey name and hands it, with the config URL, to PNAgentClient, while
 * Load rebuilds a client from a saved key. PNAResource holds a farm id, content and power-off
 * addresses, client types and offline-licensing strings. It saves these to XML and reads them back
 * in its XML constructor, fetches icons and file types lazily through its client, and turns all of
 * this into an InstallerJob when installed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using Dazzle;
using Dazzle.Model;
using Dazzle.Model.Authentication;
using Dazzle.ResourceProvider;
using Dazzle.Install;
using Microsoft.Win32;
using Dazzle.PNAgent.Icons;
using Dazzle.DB;

namespace Dazzle.PNAgent
{
    #region Nested Classes

// ----------------------------------------------------------------------------------------------------------

/// <summary>
/// Class responsible for creating PNAgent providers from
/// registry keys and URLs. This is also responsible for
/// authenticating, by invoking CredentialsDelegate callback.
/// </summary>
public class PNAProviderFactory : IProviderFactory
{
#pragma warning disable 0414
    /// <summary>
    /// This is the _type_ registry attribute value for PNA providers
    /// </summary>
    public const string PROVIDER_TYPE = "PNA";
#pragma warning restore 0414

    /// <summary>
    /// Shared by every instance; each construction overwrites it, so the value from the latest
    /// InitStaticReference call wins.
    /// </summary>
    public static IAuthManagerConnection AuthConnection;

    /// <summary>
    /// Appended to scheme and authority by ConvertToPNAUrl when the user gives only a server root.
    /// </summary>
    private const string PNAUrlSuffix = "/Obrotro/PNAgent/config.xml";

    /// <summary>
    /// Null until InitStaticReference runs; the constructor is private, so that call is the only
    /// way to obtain an instance.
    /// </summary>
    public static PNAProviderFactory Static { get; private set; }
    public static void InitStaticReference(IAuthManagerConnection authManagerConnection)
    {
        Static = new PNAProviderFactory(authManagerConnection);
    }

    private PNAProviderFactory(IAuthManagerConnection authManagerConnection)
    {
        AuthConnection = authManagerConnection;
    }

    /// <summary>
    /// Create IProvider object from the registry subkey
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public IProvider Load(IGlobalState mstate, RegistryKey key) 
    {
        // A missing value yields null and a non-string value fails the type test, so either case
        // returns null below rather than throwing.
        object providerType = key.GetValue("type", null);
        if (providerType != null && providerType is String && (String)providerType == PROVIDER_TYPE) 
        {
            return PNAgentClient.LoadPNAgentClient(mstate, key);
        }
        // Null means the key does not describe a PNA provider.
        return null;
    }



    public IProvider Create(IGlobalState state, RegistryKey parentKey, string name, string configUrl, bool fromMerchandisingServer)
    {
        using (Tracer.PNA.Block("PNAProviderFactoryCreate name={0} configURL={1} parentKey={2}", name, configUrl, parentKey))
        {
            // A null, unparseable, wrongly-schemed or non-.xml URL returns null here, so the Uri
            // constructor below does not throw.
            if (!ValidateURLFormat(configUrl)) return null;

            Uri config = new Uri(configUrl);

            // What name will we use for subkey for this provider?
            // eg "Delivery" or a name which is not subsumed by an existing key
            string newKeyname = Utils.StoreIdFromStoreName(name);
            // Keeps the base name so suffixes replace rather than accumulate: with "Delivery" and
            // "delivery1" present, the loop tries "Delivery1" and then settles on "Delivery2".
            string proposalKeyname = newKeyname;
            int i = 0;
            IList<string> existingSubKeys = parentKey.GetSubKeyNames();
            // Registry key names are case-insensitive, so the comparison is done on lowercased
            // copies.
            List<string> existingSubKeys_lowercased = new List<string>();
            foreach (string s in existingSubKeys)
            {
                existingSubKeys_lowercased.Add(s.ToLower());
            }
            while (existingSubKeys_lowercased.Contains(newKeyname.ToLower()))
            {
                i++;
                newKeyname = proposalKeyname + i;
            }

            // The key handle is disposed as soon as CreatePNAgentClient returns.
            using (RegistryKey newKey = parentKey.CreateSubKey(newKeyname))
            {
                return PNAgentClient.CreatePNAgentClient(state, newKey, name, config, fromMerchandisingServer);
            }
        }
    }

        public bool ValidateURLFormat(string configURL)
        {
            try
            {
                if (configURL == null) return false;

                Uri uri;
                try
                {
                    uri = new Uri(configURL);
                }
                catch (Exception)
                {
                    return false;
                }

                // Which schemes pass depends on Config.SupportPNAStores; see ValidScheme.
                if (!ValidScheme(uri.Scheme))
                {
                    return false;
                }

                if (uri.Segments[uri.Segments.Length - 1].EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
                {
                    return true; // https://server/Obrotro/PNAgent/config.xml is always acceptable
                }
                else
                {
                    return false; // anything else isn't in our URL format
                }
            }
            catch (Exception ) // this catches all exceptions for this routine, since to the caller, any exception is an invalid format
            {
                return false;
            }

        }

        /// <summary>
        /// Validates a URL entered by a user. We extend the validaiton beyond "correct" URLs for the initial add account,
        /// such that entering "https://server" is converted to "https://server/Obrotro/PNAgent/config.xml". This check involves
        /// an actual request to the server to validate. On output, actualUrlValidated has the actual URL to the config.xml file
        /// that was validated (if success was returned)
        /// </summary>
        /// <param name="configURL"></param>
        /// <returns></returns>
        public ValidateURLStatus ValidateURLEnteredByUser(string configURL, out string actualUrlValidated)
        {
            using (Tracer.Misc.Block("ValidateURLEnteredByUser {0}", configURL))
            {
            // Assigned first so the out value is set on every return path; early failures report
            // the raw input and later ones the converted URL.
            actualUrlValidated = configURL;

            try
            {
                if (!Config.SupportPNAStores) // if PNA isn't enabled, config URL must be a PNAgent URL, which is an error
                {
                    return ValidateURLStatus.FormatError;
                }

                // Accepts a bare server root as well as a direct .xml URL; see ConvertToPNAUrl.
                Uri config = ConvertToPNAUrl(configURL);
                if (config == null) return ValidateURLStatus.FormatError;
                actualUrlValidated = config.ToString();

                try
                {
                    // A real download with the short server timeout. Any failure here other than a
                    // WebException falls to the outer catch and is reported as FormatError.
                    string configXML = Utils.TimedWebClientDownloadString(config, Config.ServerTimeoutShort);
                    // A throwaway client with no state or key, used only to check that the
                    // downloaded XML parses as a PNA configuration.
                    PNAgentClient client = new PNAgentClient(null, null);
                    client.ConfigURL = configURL;
                    if (client.InitFromConfigXML(configXML))
                    {
                        return ValidateURLStatus.Success;
                    }
                    else
                    {
                        return ValidateURLStatus.ComunicationError;
                    }
                }
                catch (WebException e)
                {
                    // TrustFailure is the status for a failed TLS certificate check and is
                    // reported as CertificateError; every other web error becomes
                    // ComunicationError.
                    if (e.Status == WebExceptionStatus.TrustFailure)
                    {
                        return ValidateURLStatus.CertificateError;
                    }
                    return ValidateURLStatus.ComunicationError;
                }
            }
            catch (Exception ) // general error catch - treat as an invalid URL
            {
                return ValidateURLStatus.FormatError;
            }
            }
        }

        /// <summary>
        /// if the URL is of a format we expect for PNA stores, reutrns the useful PNA URL we use. Otherwise, null.
        /// For example, https://server.com, https://server.com/, and https://server.com/Obrotro/PNAgent/config.xml
        /// are all accepted.
        /// </summary>
        /// <param name="rawUrl"></param>
        /// <returns></returns>
        private static Uri ConvertToPNAUrl(string rawUrl) 
        {
            if (rawUrl == null) return null;

            Uri uri;
            try
            {
                uri = new Uri(rawUrl);
            }
            catch (Exception)
            {
                return null;
            }

            if (!ValidScheme(uri.Scheme))
            {
                return null;
            }

            // Same .xml test as ValidateURLFormat; such a URL is returned unchanged.
            if (uri.Segments[uri.Segments.Length - 1].EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
            {
                return uri; // https://server/Obrotro/PNAgent/config.xml is always acceptable
            }
            else if (!String.IsNullOrEmpty(uri.AbsolutePath) && uri.AbsolutePath.Equals("/"))
            {
                return new Uri(uri.Scheme + "://" + uri.Authority + PNAUrlSuffix);
            }
            else
            {
                return null; // anything else isn't in our URL format
            }
        }

        /// <summary>
        /// With PNA stores enabled, http, https and file are accepted; with them disabled, only
        /// file is. The comparison is case-insensitive, so "HTTPS" passes when PNA stores are
        /// enabled.
        /// </summary>
        internal static bool ValidScheme(String scheme)
        {
            scheme = scheme.ToLowerInvariant();

            if (Config.SupportPNAStores
                && scheme != "http"
                && scheme != "https"
                && scheme != "file")
            {
                return false;
            }
            else if (!Config.SupportPNAStores && scheme != "file")
            {
                return false;
            }

            return true;
        }
}

// ----------------------------------------------------------------------------------------------------------

public class PNAResource : ResourceImageCacheBase, IResource, IResourceViewModel
{

    #region Constructor
    // ------------------------------------------------------------------------------------------------------
    
    readonly public ClientTypes clientTypes = new ClientTypes();

    /// <summary>
    /// Starts with only its owning client; the remaining fields are filled in later through the
    /// internal setters.
    /// </summary>
    internal PNAResource(PNAgentClient c)
    {
        pnaclient = c;
    }

    // optimization
    string datacachekey;

    /// <summary>
    /// Image cache key per detail: a prefix derived from RID on the first call and reused
    /// afterwards, plus the detail's name, so each icon size gets its own entry.
    /// </summary>
    protected override string iconKey(Details type)
    {
        if (datacachekey == null)
        {
            datacachekey = ImageFileCache.GetKey(RID) + "-";
        }

        return datacachekey + type;
    }

    /// <summary>
    /// Get details from the network, and store as as essence etc.
    /// If we fail to get from the network, we set the flags, but we don't
    /// have any details.
    /// </summary>
    /// <param name="getFromNetwork"></param>
    /// <param name="allowCredUI"></param>
    protected override void Provider_GetDetails(Details getFromNetwork, bool allowCredUI)
    {
        // PNADetails and Details share bit values, so the cast keeps the requested set intact.
        PNADetails pnad_get_from_network = (PNADetails)getFromNetwork;

        using (Tracer.PNA.Block("GetDetails from Network for {0} {1}", RID, pnad_get_from_network))
        {
            this.pnaclient.GetResourceDetails(this, pnad_get_from_network, allowCredUI);
        }
    }

    public override void DbDumpChild(XmlElement parent, string options)
    {
        XmlElement newelement = Utils.AppendChild(parent, "PNAResource");
        DbDumpSelf(newelement, options);
    }

    public override void DbDumpSelf(XmlElement e, string options)
    {
        try
        {
            // Any exception while dumping is recorded as an Exception element holding its message
            // instead of propagating out of the dump.
            base.DbDumpSelf(e, options);
            Utils.AppendChild(e, "ClientTypes").InnerText = this.clientTypes.ToString();
        }
        catch (Exception x)
        {
            Utils.AppendChild(e, "Exception").InnerText = x.Message;
        }
    }

    #endregion Constructor

    public override string ExtensionClientTypes
    {
        get
        {
            // Depends on SupportsOfflineUse, so the reported client types change when the offline
            // conditions below change.
            return this.clientTypes.ToExtensionClientTypes(this.SupportsOfflineUse);
        }
    }

    #region IMemorable

    /// <summary>
    /// The element names written here are the ones the XML constructor reads back; change both
    /// together.
    /// </summary>
    public override void SaveServerStateToXml(XmlElement e)
    {
        base.SaveServerStateToXml(e);

        Utils.AppendChild(e, "inName").InnerText = inName;

        Utils.AppendChild(e, "ContentAddress").InnerText = contentAddress;

        Utils.AppendChild(e, "PowerOff").InnerText = poweroffAddress;

        Utils.AppendChild(e, "ClientTypes").InnerText = this.clientTypes.ToString();

        Utils.AppendChild(e, "RadeLicenseType").InnerText = RadeLicenseType;

        Utils.AppendChild(e, "RadeOfflineMode").InnerText = RadeOfflineMode;

        // The FileTypes element is written only once file types have been attempted. On load its
        // presence alone marks them as got, so an empty element round-trips as a known empty
        // result.
        if (((uint)DetailsAttempted & (uint)PNADetails.FileTypes) == (uint)PNADetails.FileTypes)
        {
            XmlElement filetypes_container = Utils.AppendChild(e, "FileTypes");

            // Even if we attempted and failed to get filetypes, we should
            // save what we have, even if it is a negative result
            if (this.FileTypes != null)
            {
                foreach (FileType filetype in this.FileTypes)
                {
                    XmlElement filetype_element = Utils.AppendChild(filetypes_container, "FTA");
                    Utils.AppendChild(filetype_element, "Name").InnerText = filetype.Name;
                    Utils.AppendChild(filetype_element, "Description").InnerText = filetype.Description;
                    Utils.AppendChild(filetype_element, "Parameters").InnerText = filetype.Parameters;
                    foreach (FileExtension ext in filetype.Extensions)
                    {
                        Utils.AppendChild(filetype_element, "Ext").InnerText = ext.Name;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Construct a resource from persistency information. BEWARE: this might get called again on the _same_ object
    /// as an older version (before _this_ version's merge()" is invoked.
    /// </summary>
    /// <param name="c"></param>
    /// <param name="e"></param>
    internal PNAResource(PNAgentClient c, XmlElement e) : base(e)
    {
        pnaclient = c;

        // Every element read here except PowerOff must be present; PowerOff alone is read with a
        // null check and leaves poweroffAddress null when absent.
        inName = Utils.GetChildByTagName(e, "inName").InnerText;
        contentAddress = Utils.GetChildByTagName(e, "ContentAddress").InnerText;
        poweroffAddress = Utils.GetChildByTagName(e, "PowerOff")?.InnerText;
        clientTypes = ClientTypes.Parse(Utils.GetChildByTagName(e, "ClientTypes").InnerText);
        RadeLicenseType = Utils.GetChildByTagName(e, "RadeLicenseType").InnerText;
        RadeOfflineMode = Utils.GetChildByTagName(e, "RadeOfflineMode").InnerText;

        //parse out file types
        XmlElement filetypes_container = Utils.GetChildByTagName(e, "FileTypes");
        if (filetypes_container != null)
        {
            NoteDetailsGot(PNADetails.FileTypes);
            // Created here so that a FileTypes element with no FTA children still leaves an empty
            // list rather than null.
            if (fileTypes == null)
            {
                fileTypes = new List<FileType>();
            }

            // GetElementsByTagName searches all descendants of e, not only the FileTypes
            // container, so every FTA element anywhere under the resource is read.
            foreach (XmlElement filetype_element in e.GetElementsByTagName("FTA"))
            {
                string filetype_name = Utils.GetChildByTagName(filetype_element, "Name").InnerText;
                string filetype_description = Utils.GetChildByTagName(filetype_element, "Description").InnerText;
                string filetype_params = Utils.GetChildByTagName(filetype_element, "Parameters").InnerText;

                FileType ft = new FileType(filetype_name, filetype_description, filetype_params);

                foreach (XmlElement ext_element in filetype_element.GetElementsByTagName("Ext"))
                {
                    string extentry = ext_element.InnerText;
                    ft.Extensions.Add(new FileExtension(extentry));
                }

                fileTypes.Add(ft);
            }
        }
    
    }

    #endregion IMemorable

    #region IResource Members


    /// <summary>
    /// The resource's id within its farm; RID is built from it together with the provider ID.
    /// </summary>
    public string IdWithinFarm
    {
        get
        {
            return inName;
        }
        internal set
        {
            if (inName != value)
            {
                inName = value;
                NotifyPropertyChanged("IdWithinFarm"); 
                // RID is derived from this value, so its change is announced as well.
                NotifyPropertyChanged_NoCheck("RID");
            }
        }
    }

    /// <summary>
    /// Write the icon to output. Throw if can't be done. May be time-consuming: sync w/ network
    /// </summary>
    /// <param name="output"></param>
    private bool WriteIconFile(Stream output, bool allowCredUi)
    {
        // Fetches the raw 16, 32 and 48 encodings first so that the second strategy below can use
        // them.
        GetDetails(PNADetails.AllRawIcons, allowCredUi);

        // 1. First, try to ge the actual .ico file

        if (_icoURL != null)
        {
            // Any failure with the explicit .ico URL is logged and falls through to the generated
            // icon.
            try
            {
                Uri iconFileUri = new Uri(_icoURL);
                if (iconFileUri.IsFile)
                {
                    string localPath = iconFileUri.LocalPath;
                    byte[] iconBytes = File.ReadAllBytes(localPath);
                    output.Write(iconBytes, 0, iconBytes.Length);
                    return true;
                }
                else
                {
                    // Streamed in 64 KB chunks straight into output.
                    WebRequest webRequest = WebRequest.Create(iconFileUri);
                    Utils.UpdateUserAgent(webRequest);
                    using (WebResponse webResponse = webRequest.GetResponse())
                    {
                        Stream responseStream = webResponse.GetResponseStream();
                        byte[] buffer = new byte[64 * 1024];
                        int bytesread;
                        while ((bytesread = responseStream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            output.Write(buffer, 0, bytesread);
                        }
                        responseStream.Close();
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Tracer.PNA.Error(e, "Failed to use explicit .ico file");
            }
        }

        // 2. Try to generate a Win32 .ico file from our various .ico bitmaps

        if (String.IsNullOrEmpty(_Icon16) && String.IsNullOrEmpty(_Icon32) && String.IsNullOrEmpty(_Icon48))
        {
            // With no raw encodings, fall back to a single cached image, preferring 32 pixels,
            // then 48, 16 and 256, and convert it to an icon through an HICON.
            string imageFile;
            if (((uint)DetailsGot & (uint)PNADetails.Icon32) == (uint)PNADetails.Icon32)
            {
                imageFile = this.ImageFile32;
            }
            else if (((uint)DetailsGot & (uint)PNADetails.Icon48) == (uint)PNADetails.Icon48)
            {
                imageFile = this.ImageFile48;
            }
            else if (((uint)DetailsGot & (uint)PNADetails.Icon16) == (uint)PNADetails.Icon16)
            {
                imageFile = this.ImageFile16;
            }
            else if (((uint)DetailsGot & (uint)PNADetails.Icon256) == (uint)PNADetails.Icon256)
            {
                imageFile = this.ImageFile256;
            }
            else
            {
                imageFile = null;
            }
            if (imageFile != null)
            {
                try
                {
                    using (Bitmap bmp = new Bitmap(imageFile))
                    using (Icon icon = Icon.FromHandle(bmp.GetHicon()))
                        icon.Save(output);
                    return true;
                }
                catch (Exception e)
                {
                    Tracer.PNA.Error(e, "error genering icon from single image ");
                    // Returns false, rather than throwing, when the single image cannot be
                    // converted; the else branch below does the same when no size has been got.
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            // Each raw encoding present becomes one 32-bpp image in the output; with only _Icon32
            // and _Icon48 set, the file holds two images of 32 and 48 pixels. Exceptions from
            // SaveMultipleIcons are not caught here.
            List<IconWriter.IconInfo> iconfiles = new List<IconWriter.IconInfo>();
            if (!String.IsNullOrEmpty(_Icon16))
            {
                iconfiles.Add(new IconWriter.IconInfo(_Icon16, 16, 32, "raw"));
            }
            if (!String.IsNullOrEmpty(_Icon32))
            {
                iconfiles.Add(new IconWriter.IconInfo(_Icon32, 32, 32, "raw"));
            }
            if (!String.IsNullOrEmpty(_Icon48))
            {
                iconfiles.Add(new IconWriter.IconInfo(_Icon48, 48, 32, "raw"));
            }
            IconWriter.SaveMultipleIcons(output, iconfiles);
            return true;
        }
    }

    #endregion // IResource

    #region Provider-Supplied Details
    // ------------------------------------------------------------------------------------------------------

    private void NoteDetailsGot(PNADetails d)
    {
        // Details and PNADetails share bit values, so this only converts the type.
        base.NoteDetailsGot((Details)d);
    }

    #endregion Provider-Supplied Details

    /// <summary>
    /// Queue-up blank filetype details we haven't got
    /// </summary>
    /// <param name="d"></param>
    private void GetDetails(PNADetails d, bool allowCredUI)
    {
        base.GetDetails((Details)d, allowCredUI);
    }

    // ------------------------------------------------------------------------------------------------------
    #region Raw Internal Details - internal functions to set (and cache) raw details 

    internal void AddClientType(String newClientType)
    {
        // "rade" is inserted at the front and every other type is appended, so rade always comes
        // first in clientTypes; duplicates are not checked.
        if (newClientType == "rade")
        {
            clientTypes.Insert(0, newClientType);
        }
        else
        {
            // Otherwise, just regular add
            this.clientTypes.Add(newClientType);
        }
    }

    internal void SetIcon(String value)
    {
        try
        {
            // The legacy encoding is decoded only while no 32-pixel icon is recorded as got, so it
            // never overwrites one already held. Failures are logged and swallowed.
            if (value != null && ((uint)DetailsGot & (uint)PNADetails.Icon32) != (uint)PNADetails.Icon32)
            {
                using (Bitmap bmp = LegacyImage.ImgConverter.ConvertImage(value))
                {
                    CacheImage((Details)PNADetails.Icon32, bmp);
                }
            }
        }

        catch (Exception x)
        {
            Tracer.PNA.Error(x, "SetIcon (old) threw exception");
        }
    }

    internal bool SetIcon(String encoding, int size, int bpp, String format)
    { 
        try
        {
            // Only 32-bpp raw encodings at 16, 32 or 48 pixels are taken; anything else, such as
            // size 256 or bpp 24, returns false.
            if (bpp == 32 && format == "raw" && encoding != null)
            {
                if (size == 48)            {
                    // The encoding is stored and the raw detail noted before decoding, so if
                    // GenBitmap throws, the catch returns false with both already set.
                    _Icon48 = encoding;
                    NoteDetailsGot(PNADetails.RawIcon48);
                    using (Bitmap bmp = IconWriter.GenBitmap(encoding, 48, 32))
                    {
                            CacheImage((Details)PNADetails.Icon48, bmp);
                    }
                    return true;
                }
                else if (size == 32)
                {
                    _Icon32 = encoding;
                    NoteDetailsGot(PNADetails.RawIcon32);
                    using (Bitmap bmp = IconWriter.GenBitmap(encoding, 32, 32))
                    {
                        CacheImage((Details)PNADetails.Icon32, bmp);
                    }
                    return true;
                }
                else if (size == 16)
                {
                    _Icon16 = encoding;
                    NoteDetailsGot(PNADetails.RawIcon16);
                    using (Bitmap bmp = IconWriter.GenBitmap(encoding, 16, 32))
                    {
                        CacheImage((Details)PNADetails.Icon16, bmp);
                    }
                    return true;
                }
            }
        }
        catch (Exception x)
        {
            Tracer.PNA.Error(x, "PNAResource.SetIcon threw exception");
        }
        return false;
    }

    internal void AddFileType(FileType t)
    {
        // Noted even when t is null, so a call with null records file types as got but empty.
        NoteDetailsGot(PNADetails.FileTypes);

        if (fileTypes == null)
        {
            fileTypes = new List<FileType>();
        }

        // The duplicate test uses List.Contains and therefore FileType's equality.
        if (t != null && !fileTypes.Contains(t))
        {
            fileTypes.Add(t);
        }
    }

    /// <summary>
    /// Null until file types are got or loaded.
    /// </summary>
    IList<FileType> FileTypes
    {
        get { return this.fileTypes; }
    }

    internal void SetFriendlyName(String value)
    {
        FriendlyName = value;
    }

    internal void SetDescription(string description)
    {
        Description = description;
    }

    internal void NoteCheckedOnNetwork(PNADetails requestedDetails)
    {
        NoteCheckedFromNetwork((Details)requestedDetails);
    }

    #endregion // Internals

    #region IResourceViewModel Members (mirror)
    // ------------------------------------------------------------------------------------------------------
    // Mirror that calls the "real" implementation directly. Cleaner to have in one place like this

    override public String RID
    {
        get
        {
            return ResourceUtils.RIDFromParts(this.Provider.ID, this.IdWithinFarm);
        }
    }


    public override IProvider Provider
    {
        get { return pnaclient; }
    }

    override public bool HaveSuitableClient
    {
        get {

            // Asks the installer whether a client matching these types is present; the offline
            // flag can change which types are passed.
            if (!InstallAPI.HaveSuitableClient(this.clientTypes.ToInstallerClientTypes(this.SupportsOfflineUse)))
            {
                return false;
            }

            return true;
        }
    }

    public override bool SupportsOfflineUse
    {
        get
        {
            // Show as offline if downloading an OSD file since by definition that will launch offline. 
            if (this.contentAddress != null && this.contentAddress.EndsWith(".osd", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            // All four must hold: client type rade, license "offline", an offline mode other than
            // "none", and the base flag. For example, rade with license "offline" and mode "none"
            // gives false.
            return this.clientTypes.Contains("rade")
                    && this.RadeLicenseType != null && RadeLicenseType == "offline"
                    && this.RadeOfflineMode != null && RadeOfflineMode != "none"
                    && base.SupportsOfflineUse;
        }
        set
        {
            // Only the base flag is stored, so setting true does not make the getter true unless
            // the rade conditions also hold.
            base.SupportsOfflineUse = value;
        }
    }

     protected override bool ShowAsOfflineInUI
    {
        get
        {
            // Show as offline if downloading an OSD file since by definition that will launch offline. 
            if (this.contentAddress != null && this.contentAddress.EndsWith(".osd", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            // Same test as SupportsOfflineUse, except that the base flag is replaced by the
            // TreatOfflineAppsAsOnline setting.
            return clientTypes.Contains("rade")
                    && this.RadeLicenseType != null && RadeLicenseType == "offline"
                    && this.RadeOfflineMode != null && RadeOfflineMode != "none"
                    && !Config.TreatOfflineAppsAsOnline;
        }
    }

    public override bool SupportsFallbackFromOffline
    {
        get {
            // Needs both the rade and ica30 client types and an ICA launch method other than None.
            return this.clientTypes.Contains("rade")
                    && this.clientTypes.Contains("ica30")
                    && !(Config.ICALaunchMethod == ICALaunchMethod.None);        
        }
    }

    public override void MergeFromNewerVersion(IResource newVersion)
    {
        // The base merge runs first; the PNA-specific fields below are merged only when the newer
        // version is also a PNAResource.
        base.MergeFromNewerVersion(newVersion);

        PNAResource newPnaResource = newVersion as PNAResource;
        if (newPnaResource != null)
        {
            // Replaced wholesale, and only when the lists differ.
            if (!this.clientTypes.Equals(newPnaResource.clientTypes))
            {
                this.clientTypes.Clear();
                this.clientTypes.AddRange(newPnaResource.clientTypes);
            }

            // Addresses are always taken from the newer version, even when null.
            this.contentAddress = newPnaResource.contentAddress;
            this.poweroffAddress = newPnaResource.poweroffAddress;

            // if we don't support offline now, but will afterwards, those attributes are still false from the prior server, but we need to use them! What a mess.
            if (this.SupportsOfflineUse != newPnaResource.SupportsOfflineUse)
            {
                // When the computed offline support already agrees, these keep their current
                // values.
                this.RadeLicenseType = newPnaResource.RadeLicenseType;
                this.RadeOfflineMode = newPnaResource.RadeOfflineMode;
            }
        }
    }

    public override InstallerJob.Status Install(bool isAlsoSubscribe, bool allowCredUi)
    {
        // Marked as requested before anything else, so every path below ends as either succeeded
        // or failed.
        Dazzle.Model.ResourceSubscriptionStateUtils.MarkRequestedSubscription(this);

        try
        {
            InstallerJob job = new InstallerJob();
            job.CtxId = this.RID;
            // The start-menu folder and program name come from the playlist only when there is
            // exactly one; otherwise they stay null.
            job.StartMenuEntry.PathUnderProgramsMenu = base.Playlists.Count == 1 ? Playlist.GetDirectory(base.Playlists[0]) : null;
            job.ProgramName = base.Playlists.Count == 1 ? Playlist.GetName(base.Playlists[0]) : null;
            // File types and raw icons are fetched up front so that the icon and file associations
            // in the job are complete.
            GetDetails(PNADetails.FileTypes | PNADetails.RawIcon16 | PNADetails.RawIcon32 | PNADetails.RawIcon48, allowCredUi);
            using (MemoryStream s = new MemoryStream())
            {
                WriteIconFile(s, allowCredUi);
                // MemoryStream.ToArray still works after Close, so the bytes can be read after
                // closing.
                s.Close();
                job.ProgramIcon = new IconFromRawBytes(s.ToArray(), FriendlyName);
            }
            if (FileTypes != null)
            {
                foreach (FileType ft in FileTypes)
                {
                    job.FileTypes.Add(ft);
                }
            }
            job.IsInitialSubscribe = isAlsoSubscribe;
            job.ProgramDescription = Description;
            job.IDForRadeLaunch = this.IdWithinFarm;
            job.IDForICALaunch = this.IdWithinFarm;
            job.ContentAddress = this.contentAddress;
            job.DisplayOrder = this.DisplayOrder == null ? "" : this.DisplayOrder.ToString();
            job.Resource = this; // for CFAPI publish flow
            job.ClientTypes = this.clientTypes.ToInstallerClientTypes(this.SupportsOfflineUse);

            InstallerJob.Status status = InstallAPI.Install(job);
            // These three statuses count as installed; on them the pending playlist becomes a real
            // one and the Add/Remove Programs registry key is recorded.
            if (status == InstallerJob.Status.Installed_NoDownload || status == InstallerJob.Status.Installed_DownloadRequired || status == InstallerJob.Status.SubscribeFailedInstallSucceeded)
            {
                base.Playlists.Add(base.PendingPlaylist);
                base.PendingPlaylist = null;
                base.LocalRegistryKey = job.AddRemoveProgramsRegistryKey;

                // A download is marked required only when the install says so
                bool downloadRequired = status == InstallerJob.Status.Installed_DownloadRequired;
                ResourceSubscriptionStateUtils.MarkSubscriptionSucceeded(this, downloadRequired);
            }
            else
            {
                ResourceSubscriptionStateUtils.MarkSubscriptionFailed(this);
            }
            return status;
        }
        catch (Exception)
        {
            // Marked as failed and then rethrown, so the caller still sees the exception.
            ResourceSubscriptionStateUtils.MarkSubscriptionFailed(this);
            throw;
        }
    }

    public override Uri PoweroffUrl
    {
        // A null or empty address gives null; a malformed address makes the Uri constructor throw.
        get { return String.IsNullOrEmpty(poweroffAddress) ? null : new Uri(poweroffAddress); }
    }

    public override IEnumerable<String> FileExtensions
    {
        get
        {
            // This is an iterator, so the fetch runs on the first enumeration rather than when the
            // property is read, and it never shows credential UI.
            GetDetails(PNADetails.FileTypes, false);
            if (FileTypes != null)
            {
                foreach (FileType ft in FileTypes)
                {
                    foreach (FileExtension fe in ft.Extensions)
                    {
                        yield return fe.Name;
                    }
                }
            }
        }
    }

    internal bool SetImageFromURL(String url)
    {
        Image img;
        try
        {
            Uri u = new Uri(url);

            // A file URL must point to an existing file, otherwise the result is false; any
            // exception is logged and also gives false.
            if (u.IsFile)
            {
                String path = u.LocalPath;
                if (!File.Exists(path))
                {
                    return false;
                }
                img = Image.FromFile(path);
            }
            else
            {
                WebRequest r = WebRequest.Create(u);
                Utils.UpdateUserAgent(r);
                using (WebResponse x = r.GetResponse())
                {
                    // The image reads its stream for as long as it is used, so it is given a copy
                    // that outlives the response.
                    var copy = new MemoryStream();
                    x.GetResponseStream().CopyTo(copy);
                    img = Image.FromStream(copy);
                }
            }
        }
        catch (Exception e)
        {
            Tracer.PNA.Error(e, "Failed to load image from {0}", url);
            return false;
        }

        // The one image fills all three sizes and is then disposed here.
        CacheImage((Details)PNADetails.Icon16, img);
        CacheImage((Details)PNADetails.Icon32, img);
        CacheImage((Details)PNADetails.Icon48, img);
        img.Dispose();

        return true;
    }

    string _icoURL;
    internal bool SetIcoFromURL(String icoURL)
    {
        // Only stored, and always reports true; WriteIconFile uses it later, where a bad URL fails
        // and falls back to the generated icon.
        _icoURL = icoURL;
        return true;
    }

    #endregion //IResourceViewModel 

    #region Private Members
    // ------------------------------------------------------------------------------------------------------

    private string _Icon16 = null;
    /// <summary>
    /// Raw encodings stored by SetIcon and read by WriteIconFile; null or empty means that size is
    /// unavailable.
    /// </summary>
    private string _Icon32 = null;
    private string _Icon48 = null;

    private PNAgentClient pnaclient;

    IList<FileType> fileTypes;

    #endregion // Private members

    /// <summary>
    /// The farm-local id exposed as IdWithinFarm.
    /// </summary>
    string inName;
    /// <summary>
    /// Where the resource's content is fetched from; an .osd ending makes the resource count as
    /// offline.
    /// </summary>
    internal String contentAddress;
    internal String poweroffAddress;
    /// <summary>
    /// Compared against "offline" and "none" when deciding offline support.
    /// </summary>
    internal String RadeLicenseType;
    internal String RadeOfflineMode;
}
#endregion //Nested Classes
}
