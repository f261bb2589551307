/*
 * Base class for resource providers. It keeps a per-provider XML cache of the resource list.
 * RefreshResources resolves a RefreshMode step by step until it has a list from the network, the
 * cache, or the provider's entries in the shared global state. It then merges that list with the
 * caller's local resources, flags orphans, sets LastRefreshStatus, and applies the result to
 * mstate.Resources and Categories through the dispatcher. Subclasses supply the network fetch and
 * the XML form of each resource. The readFromNetwork and readFromCache flags carry over between
 * calls and change how later refreshes resolve.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Win32;
using System.Xml;
using System.IO;
using System.Diagnostics;
using System.Windows;
using Dazzle;
using Dazzle.DB;
using Dazzle.Model;
using Dazzle.BaseClassLibrary.Registry;

namespace Dazzle.ResourceProvider
{
    /// <summary>
    /// Also implements IDbDump through DbDumpChild and DbDumpSelf below, which write the provider's
    /// identifying properties into a diagnostic XML dump.
    /// </summary>
    public abstract class ProviderBase : Dazzle.ObservableBase, Dazzle.Model.IProvider, IDbDump
    {
        public readonly TraceModule TraceModule;
        protected readonly IGlobalState mstate;
        /// <summary>
        /// Key path relative to HKEY_CURRENT_USER, or null when no key was given or the key is
        /// outside that hive. Null makes MayChangeNameOrConfig false and makes RemoveFromRegistry
        /// do nothing.
        /// </summary>
        protected readonly string RegistryKeyUnderCU;
        /// <summary>
        /// Set once a refresh has restored the cache. This class never resets it, so later
        /// cached-mode refreshes of this instance drop straight to LocalOnly.
        /// </summary>
        bool readFromCache;
        /// <summary>
        /// Set after the first successful network fetch. From then on, CachedOrNetwork resolves to
        /// LocalOnly and the cached modes skip the cache, so only an explicit Network refresh
        /// reaches the server again.
        /// </summary>
        bool readFromNetwork;

        /// <summary>
        /// The network fetch used in Network mode. A CommsError thrown here moves the refresh to
        /// the cache, and a null result is treated as an empty list unless the pre-fetch callback
        /// failed.
        /// </summary>
        protected abstract IList<IResource> GetResources(bool allowCredUi);

        public abstract string ID { get; }

        public abstract string FriendlyName { get; set; }

        public abstract string Description { get; set; }

        public abstract string ServiceRecordId { get; set; }

        public abstract string ConfigURL { get; set; }

        public Uri GetStoreURL()
        {
            // Uri(string) throws on a null or relative ConfigURL, so the configured URL must be
            // absolute.
            return new Uri(ConfigURL);
        }

        public abstract System.Threading.Tasks.Task SendAndReceiveAsync(bool allowCredUi, Uri uri, Dictionary<string, string> headers, string body, string method, string saveAsFile);

        public abstract bool EnabledByAdmin { get; set; }

        public abstract bool? EnabledUserOverride { get; set; }

        public abstract string ConfiguredByAdministator { get; set; }

        public abstract StoreType StoreType { get; }

        public ProviderSettings Settings { get; } = new ProviderSettings();

        public abstract void FlushCredentials(bool keepUsername);

        public abstract IProviderFactory Factory { get; }

        public abstract ReconnectStatus ReconnectUserSessions(bool allowCredUi);

        public abstract string PerformMachinePowerOff(Uri powerOffUrl);

        public enum SessionState
        {
            SessionStateActive,
            SessionStateDisconnected,
            SessionStateAll
        }

        protected ProviderBase(IGlobalState mstate, RegistryKey key, TraceModule tracer)
            :this(mstate, LiveRegistryKey.Wrap(key), tracer)
        {

        }

        /// <summary>
        /// Derives RegistryKeyUnderCU with a case-sensitive prefix check. For example,
        /// "HKEY_CURRENT_USER\Software\P1" becomes "Software\P1", while a key under
        /// HKEY_LOCAL_MACHINE leaves it null.
        /// </summary>
        protected ProviderBase(IGlobalState mstate, IRegistryKey key, TraceModule tracer)
        {
            this.TraceModule = tracer;
            this.mstate = mstate;
            if (key != null)
            {
                var name = key.Name;
                RegistryKeyUnderCU = name.StartsWith("HKEY_CURRENT_USER\\")
                    ? name.Substring("HKEY_CURRENT_USER\\".Length)
                    : null;
            }
        }

        public override string ToString()
        {
            return GetType().Name+"("+ID+")";
        }

        /// <summary>
        /// Standard dispose pattern. The empty Dispose(bool) is the hook for subclasses, and Delete
        /// calls Dispose as its last step.
        /// </summary>
        public void Dispose()
        {

            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {

        }

        /// <summary>
        /// The instance behind Categories is never replaced. RefreshResources_Continuation updates
        /// its contents in place, so anything holding this collection keeps seeing current
        /// categories.
        /// </summary>
        ObservableCollection<string> categories = new SmartObservableCollection<string>();

        public virtual ObservableCollection<string> Categories
        {
            get { return categories; }
        }

        LastRefreshStatus lastRefreshStatus = LastRefreshStatus.NotAttempted;
        /// <summary>
        /// The setter raises PropertyChanged only when the value actually changes. Assigning the
        /// same status twice notifies once.
        /// </summary>
        public LastRefreshStatus LastRefreshStatus
        {
            get
            {
                return lastRefreshStatus;
            }
            set
            {
                if (value != lastRefreshStatus)
                {
                    lastRefreshStatus = value;
                    NotifyPropertyChanged("LastRefreshStatus");
                }
            }
        }


        /// <summary>
        /// A null version disables the cache. CacheResourceList then writes nothing.
        /// RestoreCachedResourceList reads a missing attribute as "", which never equals null, so
        /// it deletes any existing file and returns null.
        /// </summary>
        protected virtual string CachingFileVersion()
        {
            return null;
        }
        /// <summary>
        /// Overrides should append one element per resource to parent. Each child element is later
        /// fed back to RestoreResourceFromXml.
        /// </summary>
        protected virtual void CacheResourceToXml(XmlElement parent, IResource r) { }


        /// <summary>
        /// Returning null for any element makes the whole cached list unusable, so with this
        /// default every cache file holding resources is rejected.
        /// </summary>
        protected virtual IResource RestoreResourceFromXml(XmlElement el)
        {
            return null;
        }

        /// <summary>
        /// Derived from ID, for example ID "store1" gives "store1_Cache.xml" inside
        /// Config.AnthemLocalStoreDirectory. Two providers with the same ID therefore share one
        /// cache file.
        /// </summary>
        string CacheFileName
        {
            get
            {
                return Path.Combine
                    (Config.AnthemLocalStoreDirectory, ID + "_Cache.xml");
            }
        }


        /// <summary>
        /// Failures are logged rather than thrown, so callers can invalidate the cache freely
        /// during restore or refresh.
        /// </summary>
        public virtual void InvalidateCacheFile()
        {
            try
            {
                if (File.Exists(CacheFileName))
                    File.Delete(CacheFileName);
            }
            catch (Exception ex)
            {
                TraceModule.Error(ex, "Error deleting cache file");
            }
        }

        /// <summary>
        /// Writes nothing when a file already exists and overrideIfAlreadyExists is false, or when
        /// no version is defined. The partial and supportsSubscription attributes are written so
        /// that a later restore can bring those two flags back.
        /// </summary>
        public virtual void CacheResourceList
            (bool overrideIfAlreadyExists, IEnumerable<IResource> resources)
        {
            var fn = CacheFileName;
            if (!overrideIfAlreadyExists && File.Exists(fn)) return;
            string version = CachingFileVersion();
            if (version == null) return;
            try
            {
                var doc = new XmlDocument();
                var root = doc.CreateElement("resources");
                root.SetAttribute("version", version);
                if (LastEnemerationWasPartial)
                    root.SetAttribute("partial", "true");
                if (SupportsSubscription)
                    root.SetAttribute("supportsSubscription", "true");
                doc.AppendChild(root);
                foreach (var rr in resources)
                {
                    CacheResourceToXml(root, rr);
                }
                // The folder is made first (at the first start it is not there yet), then the old file
                // is deleted before saving; on any error the catch logs it, so a cache that could not
                // be written leaves no file behind.
                Directory.CreateDirectory(Utils.DirectoryNameFromFilePath(fn));
                File.Delete(fn);
                doc.Save(fn);
            }
            catch (Exception ex)
            {
                TraceModule.Error(ex, "Error caching resource list on disk");
            }
        }

        public virtual UserInfo GetUserInfo(bool allowCredUi)
        {
            return null;
        }

        /// <summary>
        /// Returns either a complete list or null. Null covers a disabled cache, a missing file, a
        /// version mismatch, malformed XML, or any element that fails to restore.
        /// LastEnemerationWasPartial and SupportsSubscription are set from the root attributes
        /// before the elements are read, so they keep those values even when a later element fails.
        /// </summary>
        protected virtual IList<IResource> RestoreCachedResourceList()
        {
            try
            {
                if (Config.DisableCacheOfResourceList)
                {
                    InvalidateCacheFile();
                    return null;
                }
                var fn = CacheFileName;
                if (!File.Exists(fn)) return null;
                var doc = new XmlDocument();
                // With no resolver, loading does not fetch external DTDs or entities that the file
                // might reference.
                doc.XmlResolver = null;
                doc.Load(fn);
                var root = (XmlElement)doc.FirstChild;
                string version = root.GetAttribute("version");
                // A stale version both deletes the file and throws. The throw is caught below, so
                // the caller just sees null.
                if (version != CachingFileVersion())
                {
                    InvalidateCacheFile();
                    throw new Exception("Wrong cache file version");
                }
                // Case-insensitive, so "TRUE" also counts. A missing attribute or any other value
                // gives false.
                if (root.HasAttribute("partial") && root.GetAttribute("partial").Equals("true", StringComparison.OrdinalIgnoreCase))
                {
                    LastEnemerationWasPartial = true;
                }
                else
                {
                    LastEnemerationWasPartial = false;
                }
                if (root.HasAttribute("supportsSubscription") && root.GetAttribute("supportsSubscription").Equals("true", StringComparison.OrdinalIgnoreCase))
                {
                    SupportsSubscription = true;
                }
                else
                {
                    SupportsSubscription = false;
                }

                var riList = new List<IResource>();
                foreach (XmlNode rd in root.ChildNodes)
                {
                    if (rd is XmlElement)
                    {
                        var ri = RestoreResourceFromXml((XmlElement)rd);
                        // Any resource that fails to restore aborts the whole list through the
                        // catch below, so the result is never partly restored.
                        if (ri == null) throw new Exception("Null");
                        riList.Add(ri);
                    }
                }
                return riList;
            }
            catch (Exception ex)
            {
                TraceModule.Error(ex, "Error reading cached resource list from disk");
                return null;
            }
        }

        /// <summary>
        /// Loops until a list is chosen. The loop always ends: Network either breaks or moves to
        /// CacheOrOrphan, and CacheOrOrphan either breaks or moves to LocalOnly. CachedOnly goes to
        /// Network only when no cache was read. Any mode not handled explicitly falls through to
        /// the LocalOnly branch at the end.
        /// </summary>
        public bool RefreshResources
            (IEnumerable<IResource> local, RefreshMode networkMode, bool allowCredUi, Action actionOnNetwork)
        {

            IList<IResource> network = null;
            CommsError commsEx = null;

            using (TraceModule.Block(TraceKind.Resource, "RefreshResources provider={0} net={1} cred={2}", this, networkMode, allowCredUi))
            {
                // A provider being deleted returns at once with GeneralFailure, without touching
                // the shared resource list.
                if (IsDeleting)
                {
                    LastRefreshStatus = LastRefreshStatus.GeneralFailure;
                    return true;
                }
                while (true)
                {
                    // Example: on the first call readFromNetwork is false, so the mode becomes
                    // Network. After a successful fetch, the same request becomes LocalOnly.
                    if (networkMode == RefreshMode.CachedOrNetwork)
                    {
                        // this is the default mode for most refreshes
                        networkMode = (readFromNetwork) ? RefreshMode.LocalOnly : RefreshMode.Network;
                        continue;
                    }

                    if (networkMode == RefreshMode.Network)
                    {
                        // f5, back to list, and any other user-driven refresh will use this mode
                        try
                        {
                            CommsError callbackEx = null;
                            // The callback runs before the fetch. A cancelled CommsError rethrown
                            // here is caught by the CommsError handler below. That handler records
                            // it and falls back to the cache, and the error finally reaches the
                            // caller through the throw at the end.
                            if (actionOnNetwork != null)
                            {
                                try
                                {
                                    actionOnNetwork();
                                }
                                catch (CommsError ex)
                                {
                                    // cancellation should bail out
                                    if (ex.WasCancelled) throw;
                                    TraceModule.NetworkError(ex, "Ignore error during callback - continue with refresh");
                                    // if network problem, stay in network mode long enough to throw
                                    // away any cached list.
                                    callbackEx = ex;
                                }
                                catch (Exception ex)
                                {
                                    // ignore other exceptions
                                    TraceModule.UninterestingError(ex, "Ignore error during callback - continue with refresh");
                                }
                            }
                            network = GetResources(allowCredUi);
                            // A callback failure only matters when the fetch returned no list. If
                            // GetResources returns a list, the refresh counts as a network
                            // success.
                            if (network == null && callbackEx != null)
                                throw callbackEx;
                            readFromNetwork = true;
                            break;
                        }
                        catch (CommsError ex)
                        {
                            commsEx = ex;
                            // A failed network attempt still tries the cache. commsEx stays set,
                            // which later prevents orphans from being marked as removed and makes
                            // the method throw.
                            networkMode = RefreshMode.CacheOrOrphan;
                        }
                        continue;
                    }

                    if (networkMode == RefreshMode.CachedOnly || networkMode == RefreshMode.CacheOrOrphan)
                    {
                        // A list was already obtained in an earlier call, so the cache is not read
                        // again and the current in-memory resources are used instead.
                        if (readFromNetwork || readFromCache)
                        {
                            // we've been here already after an exception, from blunt weapon mode above
                            networkMode = RefreshMode.LocalOnly;
                        }
                        else
                        {
                            network = RestoreCachedResourceList();
                            if (network != null)
                            {
                                readFromCache = true;
                                // Even a CachedOnly request leaves here as CacheOrOrphan. The
                                // merge below still copies local data into the cached objects, and
                                // because the mode is not Network, orphans are not flagged
                                // RemovedFromProvider.
                                networkMode = RefreshMode.CacheOrOrphan;
                                break;          // HAVE CACHED COPY
                            }
                            if (networkMode == RefreshMode.CachedOnly)
                                networkMode = RefreshMode.Network;
                            else
                                networkMode = RefreshMode.LocalOnly;
                        }
                        continue;
                    }

                    // LocalOnly takes this provider's current entries from the global list, so the
                    // later merge works mostly with objects that are already in it.
                    network = mstate.Resources.Where(r => r.Provider == this).ToList();
                    break;
                }

                // Checked again because Delete may have started while the network or cache was
                // being read.
                if (IsDeleting)
                {
                    LastRefreshStatus = LastRefreshStatus.GeneralFailure;
                    return true;
                }
                if (network == null)
                    network = new List<IResource>();

                // get a list of orphan resources (i.e. local that had no match on network)
                IList<IResource> localOrphans = new List<IResource>();
                // Local items are paired with network items by RID. In LocalOnly mode nothing is
                // copied. Otherwise, local image, playlists, order, state and registry key are
                // merged into the network object, using RawImageFile for a LocalResource and
                // ImageFile32 for anything else.
                foreach (var rr in local)
                {
                    var id = rr.RID;
                    var match = network.FirstOrDefault(q => q.RID == id);
                    if (match != null)
                    {
                        
                        if (networkMode != RefreshMode.LocalOnly)
                        {
                            if (rr is LocalResource)
                            {
                                MergeLocalResource
                                (match, ((LocalResource) rr).RawImageFile, rr.Playlists, rr.DisplayOrder, rr.State, rr.LocalRegistryKey);
                            }
                            else
                            {
                                MergeLocalResource
                                (match, rr.ImageFile32, rr.Playlists, rr.DisplayOrder, rr.State, rr.LocalRegistryKey);
                            }
                        }
                    }
                    else
                    {
                        TraceModule.Trace("LocalResource {0} has no match on network. mode={1} err={2} s={3} p={4}", rr, networkMode, commsEx, lastRefreshStatus, LastEnemerationWasPartial);
                        // if it's neither in steady state nor transition, then it's really an orphan
                        if (commsEx == null && !LastEnemerationWasPartial && networkMode == RefreshMode.Network)
                        {
                            rr.SetFlag(SubscriptionState.RemovedFromProvider);
                        }
                        else if (Enabled)
                        {
                            rr.ClearFlag(SubscriptionState.DisabledProvider);
                        }
                        else
                        {
                            rr.SetFlag(SubscriptionState.DisabledProvider);
                        }
                        localOrphans.Add(rr);
                    }
                }
                // A network resource that we think is subscribed but that has
                // no local counterpart is no longer subscribed on this device
                foreach (var orphanResource in network.Where(q => q.State.IsLogicallySubscribed()))
                {
                    var id = orphanResource.RID;
                    var match = local.FirstOrDefault(q => q.RID == id);
                    if (match == null)
                    {
                        orphanResource.ClearFlag(SubscriptionState.LogicallyGot);
                    }
                }

                IList<IResource> merged;
                // With no orphans the network list is used as it is. Otherwise the orphans are
                // appended after the network items, and a pre-merge dump is traced first.
                if (localOrphans.Count == 0)
                {
                    merged = network;
                }
                else
                {
                    Trace_DumpLocalOrphans(network, localOrphans);
                    merged = network.Concat(localOrphans).ToList();
                }
                // Synchronisation with server - not related to import or this sharing peer sync thing, which uses different code. Here we are sync'ing down freestyle server subscriptions only
                try
                {
                    // Server-side subscription sync happens only after a real network read, and
                    // any error it raises is logged and ignored.
                    if (networkMode == RefreshMode.Network)
                    {
                        SynchroniseServerSideSubscriptions(merged, allowCredUi);
                    }
                }
                catch (Exception ex)
                {
                    Tracer.DServices.Error(ex, "Error during sync (ignore)");
                }

                // Status mapping: cancellation gives Cancelled, bad credentials give
                // NoCredsFailure, any other comms error gives GeneralFailure. Success is set only
                // for an error-free Network read, so cache and local refreshes leave the previous
                // status in place.
                if (commsEx != null)
                {
                    // if user requested cancel, carry on as normal
                    if (commsEx.WasCancelled) LastRefreshStatus = LastRefreshStatus.Cancelled;
                    // if creds were just wrong, then we should say that, but otherwise say that there was a genuine connection problem
                    else if (commsEx.CredentialsProblem == CredentialsFailure.BadCredentials)
                        LastRefreshStatus = LastRefreshStatus.NoCredsFailure;
                    else LastRefreshStatus = LastRefreshStatus.GeneralFailure;
                }
                else
                {
                    if (networkMode == RefreshMode.Network) LastRefreshStatus = LastRefreshStatus.Success;
                }
                // Dispatcher.Invoke runs the continuation synchronously, or it runs inline when
                // there is no dispatcher. Either way, the shared list and Categories are updated
                // before the method returns or throws.
                Action cont =
                    delegate
                    {
                        RefreshResources_Continuation(merged);
                    };
                // merging back the resources
                if (mstate.Dispatcher == null) cont();
                else mstate.Dispatcher.Invoke(cont);

                // If there was a problem we still displayed our cached copy, but now
                // report failure out to the caller
                if (commsEx != null)
                {
                    TraceModule.CallCompletedWithError(commsEx, "Refresh failed for {0}", ID);
                    throw commsEx;
                }
                // A partial enumeration is reported as a completed call with an error. The method
                // still returns true, as it does on every path that does not throw.
                if (LastEnemerationWasPartial)
                {
                    TraceModule.CallCompletedWithError("Partial Enumeration");
                }
                else
                {
                    ProblemReporter.CallComplete();
                }
                return true;
            }
            }

        /// <summary>
        /// Writes the network list and the local orphans as two sections of one XML document,
        /// traced as "PreMerge". A failure while building the dump is only logged.
        /// </summary>
        void Trace_DumpLocalOrphans
            (IEnumerable<IResource> network, IList<IResource> localOrphans)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                XmlElement root = doc.CreateElement("Dump");
                doc.AppendChild(root);
                {
                    var section = doc.CreateElement("network");
                    root.AppendChild(section);
                    foreach (var r in network)
                        r.DbDumpChild(section, "");
                }
                {
                    var section = doc.CreateElement("localOrphans");
                    root.AppendChild(section);
                    foreach (var r in localOrphans)
                        r.DbDumpChild(section, "");
                }
                TraceModule.Trace(TraceKind.Log, doc, "PreMerge");
            }
            catch (Exception ex)
            {
                TraceModule.Error(ex, "Error generating dbdump");
            }
        }

        /// <summary>
        /// Restored from the cache or set by subclasses. When true, it stops orphans from being
        /// flagged RemovedFromProvider, is reported at the end of a refresh, and is written into
        /// the cache file.
        /// </summary>
        public bool LastEnemerationWasPartial 
        { get; protected set; }

        /// <summary>
        /// Updates mstate.Resources from rlist, pairing items by RID and using ProviderMatch, which
        /// is true only for this provider's resources, and ResourceMerge. The category collection
        /// is then updated in place from the categories of the same list.
        /// </summary>
        void RefreshResources_Continuation(IList<IResource> rlist)
        {
            using (Tracer.Misc.Block("Refresh-Continuation provider={0}", this))
            {
                ListUtils.UpdateList
                (mstate.Resources, rlist, ResourceIDMatches, ProviderMatch, ResourceMerge);

                var categoryList = BuildCategoryList(rlist);
                ListUtils.UpdateList(categories, categoryList, 
                    ListUtils.MatchString,
                    ListUtils.MisMatchAll<string>(),
                    ListUtils.MergeOrig<string>(),
                    new StringComparer()
                    );
            }
        }

        /// <summary>
        /// Adds every ancestor path of each category. For example, "A\B\C" yields "A", "A\B" and
        /// "A\B\C". Nulls and repeats are skipped, and the result is sorted with the default
        /// culture-aware string order.
        /// </summary>
        static List<string> BuildCategoryList(IEnumerable<IResource> resourceList)
        {
            // get categories as a set
            var all = resourceList.SelectMany<IResource, string, string>(r => r.PublishedCategories, (r, c) => c);
            var set = new Dictionary<string, object>();
            foreach (var i in all)
            {
                if (i == null || set.ContainsKey(i)) continue;
                set[i] = null;
                if (i.Contains('\\'))
                {
                    var parts = i.Split('\\');
                    var partialPath = parts[0];
                    set[partialPath] = null;
                    for (int j = 1; j < parts.Length-1; j++)
                    {
                        partialPath += "\\" + parts[j];
                        set[partialPath] = null;
                    }
                }
            }
            // transform to sorted list
            var list = new List<string>(set.Keys);
            list.Sort();
            return list;
        }

        bool _isDeleting;

        /// <summary>
        /// Set only by Delete and never cleared. RefreshResources checks it before and after
        /// loading the list.
        /// </summary>
        bool IsDeleting
        {
            get { return _isDeleting; }
        }

        /// <summary>
        /// The flag is set first, so a refresh that checks it afterwards does not merge resources
        /// back. After each RemoveAt the loop steps i back one, so the item that moved into slot i
        /// is examined too. For example, matches at indices 2 and 3 are both removed.
        /// </summary>
        public virtual void Delete()
        {
            _isDeleting = true;

            mstate.Providers.Remove(this);
            for (int i = 0; i < mstate.Resources.Count; i++)
            {
                if (mstate.Resources[i].Provider == this)
                {
                    mstate.Resources.RemoveAt(i);
                    i--;
                }
            }
            FlushCredentials(keepUsername: false);
            RemoveFromRegistry();
            Dispose();
        }

        /// <summary>
        /// RegistryKey.DeleteSubKey throws if the key has child keys or no longer exists. Because
        /// nothing catches that here, Delete then stops before calling Dispose.
        /// </summary>
        void RemoveFromRegistry()
        {
            if (RegistryKeyUnderCU != null)
                Registry.CurrentUser.DeleteSubKey(RegistryKeyUnderCU);
        }

        bool ProviderMatch(object a)
        {
            return ((IResource)a).Provider == this;
        }

        static bool ResourceIDMatches(IResource a, IResource b)
        {
            return a.RID == b.RID;
        }

        /// <summary>
        /// Keeps the non-local object where possible. When the old item is local and the new one is
        /// not, the local state is copied onto the new item and the new item is returned. A new
        /// local item replaces the old one. When both are the same kind, the old object is updated
        /// and kept, so existing references to it stay valid.
        /// </summary>
        IResource ResourceMerge(IResource oldRes, IResource newRes)
        {
            if (oldRes == newRes) return oldRes;
            bool oldIsLocal = oldRes is LocalResource;
            bool newIsLocal = newRes is LocalResource;
            if (oldIsLocal && !newIsLocal)
            {
                var lr = oldRes as LocalResource;
                MergeLocalResource(newRes, lr.RawImageFile, lr.Playlists, lr.DisplayOrder, lr.State, lr.LocalRegistryKey);
                return newRes;
            }
            if (!oldIsLocal && newIsLocal) return newRes;
            oldRes.MergeFromNewerVersion(newRes);
            return oldRes;
        }



        /// <summary>
        /// Display order changes only when sortOrder is non-null. The state is OR-ed in only when
        /// the target is neither in transition nor subscribed and the source is subscribed. regKey
        /// is always copied, even when it is null. Playlists are reconciled only for subscribed
        /// resources.
        /// </summary>
        protected virtual void MergeLocalResource
            (IResource rr, string iconFile, IList<string> playlists,
 IComparable sortOrder, SubscriptionState state, string regKey)
        {
            if (sortOrder != null)
                rr.DisplayOrder = sortOrder;
            if (!rr.State.IsATranssitionState() && !rr.State.IsLogicallySubscribed() &&
                state.IsLogicallySubscribed())
            {
                rr.State |= state;
            }
            rr.LocalRegistryKey = regKey;
            if (rr.State.IsLogicallySubscribed())
            {
                try
                {
                    for (int i = 0; i < playlists.Count; i++)
                    {
                        var playlist = playlists[i];
                        var playlistName = Playlist.GetName(playlist);
                        // Example: resource "Notepad" with a playlist entry whose name, after
                        // RemoveNumberPartOfShortcutName, equals "Notepad". That entry is rebuilt
                        // in the same directory under the exact friendly name. The caller's
                        // playlists list is changed in place.
                        if (playlistName.Equals(rr.FriendlyName, StringComparison.OrdinalIgnoreCase)) continue;
                        var fixedName = ResourceUtils.RemoveNumberPartOfShortcutName(playlistName);
                        // is it the same? we can fix this urgently
                        if (fixedName.Equals(rr.FriendlyName, StringComparison.OrdinalIgnoreCase))
                            playlists[i] = Playlist.Create(Playlist.GetDirectory(playlist), rr.FriendlyName);
                    }
                }
                catch (Exception ex)
                {
                    TraceModule.Error(ex, "Error during fixup (ignore");
                }

                ListUtils.UpdateList
                    (rr.Playlists, playlists, ListUtils.MatchString,
                     ListUtils.MisMatchAll<string>(), ListUtils.MergeOrig<string>());
            }
        }

        /// <summary>
        /// The user override wins when it is set. For example, with an override of false and
        /// EnabledByAdmin true, the result is false, while an override of null gives true.
        /// </summary>
        public bool Enabled
        {
            get { return EnabledUserOverride ?? EnabledByAdmin; }
        }

        /// <summary>
        /// Only providers built from a key under HKEY_CURRENT_USER report that they can be renamed
        /// or reconfigured.
        /// </summary>
        public virtual bool MayChangeNameOrConfig
        {
            get
            {
                return RegistryKeyUnderCU != null;
            }
        }

        public virtual bool SupportsSubscription
        {
            get;
            protected set;
        }

        /// <summary>
        /// RefreshResources calls this only after a Network-mode read, and it ignores any exception
        /// thrown.
        /// </summary>
        public virtual void SynchroniseServerSideSubscriptions(IEnumerable<IResource> resources, bool allowCredUi)
        {
            // Should not need to do any sync if server supports local subscriptions
            return;
        }

        public virtual void NoteAllResourcesAreInSync(IEnumerable<IResource> MyResources)
        {
            // nothing to do by default - subclasses may override
            return;
        }

        public virtual void RememberToCopyServerStateAtNextSync()
        {
            // nothing to do by default - subclasses may override
            return;
        }

        /// <summary>
        /// By default the incoming version fully replaces this provider, with nothing carried over.
        /// </summary>
        public virtual IProvider MergeChanges(IProvider newVersion)
        {
            return newVersion;
        }

        /// <summary>
        /// Returns true whatever the result; a non-zero return code is only logged as an error.
        /// </summary>
        public bool DisconnectUserSessions()
        {
            var rc = LaunchUtils.CCM.DisconnectAllSessions(Config.ObrotroICAPath);
            if (rc == 0) Tracer.Launch.Trace("DisconnectAllSessions complete");
            else Tracer.Launch.Error("DisconnectAllSessions error code: {0}", rc);
            return true;
        }

        /// <summary>
        /// Same contract as DisconnectUserSessions: the return code is logged and true is always
        /// returned.
        /// </summary>
        public bool LogoffUserSessions()
        {
            var rc = LaunchUtils.CCM.LogoffAllSessions(Config.ObrotroICAPath);
            if (rc == 0) Tracer.Launch.Trace("LogoffAllSessions complete");
            else Tracer.Launch.Error("LogoffAllSessions error code: {0}", rc);
            return true;
        }

        /// <summary>
        /// The default clears discoveryDoc to "" and reports no update.
        /// </summary>
        public virtual bool CheckForUpdatedDiscoveryDocument(ref string discoveryDoc, bool allowCredUi)
        {
            discoveryDoc = "";
	    return false;
        }

        public override void DbDumpChild(XmlElement parent, string options)
        {
            var self = parent.AppendChild("Provider");
            DbDumpSelf(self, options);
        }

        /// <summary>
        /// Writes class, ID, name, URL and subscription support, then lets the base class add its
        /// own fields to the same element.
        /// </summary>
        public override void DbDumpSelf(XmlElement e, string options)
        {
            e.AppendChild("Class").InnerText = GetType().Name;
            e.AppendChild("ID").InnerText = ID;
            e.AppendChild("FriendlyName").InnerText = FriendlyName;
            e.AppendChild("ConfigURL").InnerText = ConfigURL;
            e.AppendChild("SupportsSubscription").InnerText = SupportsSubscription.ToString();
            base.DbDumpSelf(e, options);
        }

        /// <summary>
        /// Uses culture-aware string.CompareTo, which matches the default sort in
        /// BuildCategoryList. It would throw on a null x, but category lists built here never
        /// contain null.
        /// </summary>
        class StringComparer : IComparer<string>
        {
            public int Compare(string x, string y)
            {
                return x.CompareTo(y);
            }
        }
    }
}
