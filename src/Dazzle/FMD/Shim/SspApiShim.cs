/*
 * Loads an external assembly at run time by reflection, builds one instance of its SspApi type,
 * and exposes that instance's methods through typed wrappers. Load first tries a folder read from
 * the registry and then two fixed install paths. LoadFile checks that each expected method exists
 * with the expected parameter types and return type, and it returns null if any is missing, so a
 * non-null shim holds all seventeen bound methods. The wrappers pack their arguments into object
 * arrays and pass them through two helpers that log exceptions and turn them into either the
 * exception message or null. Results come back as string-keyed dictionaries, and an error is
 * reported as a single dictionary that carries an ErrorMessage key.
 */
namespace Dazzle.FMD.Shim
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Windows;
    using Dazzle.DB;

    internal class SspApiShim
    {
        /// <summary>
        /// Key whose presence in a returned dictionary marks it as an error report rather than
        /// data; its value is read as the message text.
        /// </summary>
        private const string ERRORKEY = "ErrorMessage";
        private Type m_theType;
        /// <summary>
        /// The single instance that every wrapped call is invoked on; LoadFile sets it before the
        /// shim is returned.
        /// </summary>
        private object m_theSspApi;
        /// <summary>
        /// Bound methods of the loaded type, each checked by GetMethod for its parameter list and
        /// return type before the shim is created.
        /// </summary>
        private MethodInfo m_openConnection;
        private MethodInfo m_initAccountFromUrl;
        private MethodInfo m_getBeltFolders;
        private MethodInfo m_getBladeFolders;
        private MethodInfo m_getFolderContents;
        private MethodInfo m_search;
        private MethodInfo m_getBreadcrumbs;
        private MethodInfo m_getInfo;
        private MethodInfo m_send;
        private MethodInfo m_copyLink;
        private MethodInfo m_manageShare;
        private MethodInfo m_subscribe;
        private MethodInfo m_unsubscribe;
        private MethodInfo m_launchFile;
        private MethodInfo m_download;
        private MethodInfo m_deleteFile;
        private MethodInfo m_deleteAccountByUrl;

        /// <summary>
        /// Private, so instances come only from LoadFile, after every method has been resolved.
        /// </summary>
        private SspApiShim()
        {
        }

        /// <summary>
        /// Returns the first shim that loads from, in order, the registry-configured folder, the
        /// Program Files path and its (x86) counterpart. Returns null when none of them works, so
        /// callers must check.
        /// </summary>
        public static SspApiShim Load()
        {
            SspApiShim shim = LoadFromRegistryValue();

            if (shim != null)
            {
                Tracer.FMD.Trace("Loaded FmdCore from registry path.");
                return shim;
            }

            // These fallback locations are tried in order, and only when the registry lookup
            // yields nothing.
            string[] pathsToTry = new string[] {
                @"c:\program files\obrotro\sharefilesync\fmdcore.dll",
                @"c:\program files (x86)\obrotro\sharefilesync\fmdcore.dll"
            };

            foreach (string pathToTry in pathsToTry)
            {
                shim = LoadFile(pathToTry);

                // The first success wins; later paths are not probed.
                if (shim != null)
                    return shim;
            }

            return null;
        }

        public static SspApiShim LoadFromRegistryValue()
        {
            // Reads the default (unnamed) value of this key as the install folder. A missing key
            // or an empty value yields null, so Load falls through to the fixed paths.
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Obrotro\Install\ShareFile\InstallFolder"))
            {
                if (key == null)
                    return null;

                string s = key.GetValue("") as string;
                if (String.IsNullOrEmpty(s))
                    return null;

                return LoadFile(Path.Combine(s, "FmdCore.dll"));
            }
        }

        /// <summary>
        /// Loads the assembly at path, constructs its SspApi with the parameterless constructor and
        /// binds all methods. Any failure, such as a missing file, type, constructor or method,
        /// produces null rather than an exception.
        /// </summary>
        public static SspApiShim LoadFile(string path)
        {
            try
            {
                // Parameter-type arrays reused for the signature lookups below. Matching is by
                // exact type, so the loaded methods must declare precisely these parameter types.
                Type[] s = new Type[] { typeof(string) };
                Type[] ss = new Type[] { typeof(string), typeof(string) };

                Type[] b = new Type[] { typeof(bool) };
                Type[] bs = new Type[] { typeof(string), typeof(bool) };

                // Signatures that end in Window and Type take an owner window and the Type of a
                // message-box provider class, which the wrappers pass in.
                Type[] mb = new Type[] { typeof(string), typeof(Window), typeof(Type) };
                Type[] mbs = new Type[] { typeof(string), typeof(bool), typeof(Window), typeof(Type) };
                Type[] ssbbb = new Type[] { typeof(string), typeof(string), typeof(bool), typeof(bool), typeof(bool) };
                Type[] ssbs = new Type[] { typeof(string), typeof(string), typeof(bool), typeof(string) };

                // Return types are compared for exact equality, so the loaded methods must declare
                // these interface types and not a concrete List or Dictionary.
                Type dict = typeof(IDictionary<string, object>);
                Type dicts = typeof(IList<IDictionary<string, object>>);

                Tracer.FMD.Trace("Loading from " + path);
                // A missing file is a normal miss rather than an error, so Load can quietly move
                // on to the next candidate.
                if (!File.Exists(path))
                    return null;

                // GetType is called with throwOnError set to true, so an absent type throws into
                // the catch below instead of returning null.
                Assembly assembly = Assembly.LoadFrom(path);
                Type type = assembly.GetType("FMDCore.SspApi", true);

                ConstructorInfo ci = type.GetConstructor(Type.EmptyTypes);
                object obj = ci.Invoke(null);
                Tracer.FMD.Trace("Constructed the object.");

                MethodInfo openConnection;
                MethodInfo initAccountFromUrl;
                MethodInfo getBeltFolders;
                MethodInfo getBladeFolders;
                MethodInfo getFolderContents;
                MethodInfo search;
                MethodInfo getBreadcrumbs;
                MethodInfo getInfo;
                MethodInfo send;
                MethodInfo copyLink;
                MethodInfo manageShare;
                MethodInfo subscribe;
                MethodInfo unsubscribe;
                MethodInfo launchFile;
                MethodInfo download;
                MethodInfo deleteFile;
                MethodInfo deleteAccountByUrl;

                // Every lookup runs even after a failure, because &= does not short-circuit, so a
                // single pass traces all missing or mismatched methods.
                bool ok = true;
                ok &= GetMethod(type, "OpenConnection", s, typeof(string), out openConnection);
                ok &= GetMethod(type, "InitAccountFromAccessUrl", ssbs, typeof(string), out initAccountFromUrl);
                ok &= GetMethod(type, "GetBeltFolders", Type.EmptyTypes, dicts, out getBeltFolders);
                ok &= GetMethod(type, "GetBladeFolders", b, dicts, out getBladeFolders);
                ok &= GetMethod(type, "GetFolderContents", s, dicts, out getFolderContents);
                ok &= GetMethod(type, "Search", bs, dicts, out search);
                ok &= GetMethod(type, "GetBreadcrumbs", s, dicts, out getBreadcrumbs);
                ok &= GetMethod(type, "GetInfo", bs, dict, out getInfo);
                ok &= GetMethod(type, "Send", mbs, typeof(string), out send);
                ok &= GetMethod(type, "CopyLink", bs, typeof(string), out copyLink);
                ok &= GetMethod(type, "ManageShare", mb, typeof(string), out manageShare);
                ok &= GetMethod(type, "Subscribe", ssbbb, typeof(string), out subscribe);
                ok &= GetMethod(type, "Unsubscribe", bs, typeof(string), out unsubscribe);
                ok &= GetMethod(type, "LaunchFile", ss, typeof(string), out launchFile);
                ok &= GetMethod(type, "Download", s, typeof(string), out download);
                ok &= GetMethod(type, "DeleteFile", s, typeof(string), out deleteFile);
                ok &= GetMethod(type, "DeleteAccountByUrl", mb, typeof(string), out deleteAccountByUrl);
                if (!ok)
                    return null;

                Tracer.FMD.Trace("Loaded all of the methods.");

                return new SspApiShim()
                {
                    m_theType = type,
                    m_theSspApi = obj,
                    m_openConnection = openConnection,
                    m_initAccountFromUrl = initAccountFromUrl,
                    m_getBeltFolders = getBeltFolders,
                    m_getBladeFolders = getBladeFolders,
                    m_getFolderContents = getFolderContents,
                    m_search = search,
                    m_getBreadcrumbs = getBreadcrumbs,
                    m_getInfo = getInfo,
                    m_send = send,
                    m_copyLink = copyLink,
                    m_manageShare = manageShare,
                    m_subscribe = subscribe,
                    m_unsubscribe = unsubscribe,
                    m_launchFile = launchFile,
                    m_download = download,
                    m_deleteFile = deleteFile,
                    m_deleteAccountByUrl = deleteAccountByUrl
                };
            }
            catch (Exception ex)
            {
                // Any failure to load the assembly or bind by reflection is logged and reported as
                // null, the same as a missing file.
                Tracer.FMD.Error(ex, "exception");
                return null;
            }
        }

        /// <summary>
        /// Looks up a public method by its exact parameter types and accepts it only if its return
        /// type equals returnType exactly; a more specific return type is rejected. methodInfo is
        /// still written on a return-type failure, and LoadFile then discards it.
        /// </summary>
        private static bool GetMethod(Type type, string name, Type[] parameterTypes, Type returnType, out MethodInfo methodInfo)
        {
            methodInfo = type.GetMethod(name, parameterTypes);
            if (methodInfo == null)
            {
                Tracer.FMD.Trace("Error loading " + name + ": not found");
                return false;
            }

            if (methodInfo.ReturnType != returnType)
            {
                Tracer.FMD.Trace("Error loading " + name + ":");
                Tracer.FMD.Trace("  Expected return type: " + returnType.FullName);
                Tracer.FMD.Trace("    Actual return type: " + methodInfo.ReturnType.FullName);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Any dictionary that contains ErrorMessage counts as an error, whatever the value, even
        /// null.
        /// </summary>
        public static bool IsError(IDictionary<string, object> theDictionary)
        {
            return theDictionary.ContainsKey(ERRORKEY);
        }

        /// <summary>
        /// An error list is exactly one dictionary that is itself an error. An empty list, or a
        /// list of several entries, counts as data even if one of them holds the key. Callers check
        /// for null first, because a null list would throw here.
        /// </summary>
        public static bool IsError(IList<IDictionary<string, object>> theList)
        {
            return theList.Count == 1 && IsError(theList[0]);
        }

        /// <summary>
        /// Returns null when the key is absent or when its value is not a string.
        /// </summary>
        public static string GetError(IDictionary<string, object> theDictionary)
        {
            object obj = null;
            theDictionary.TryGetValue(ERRORKEY, out obj);
            return obj as string;
        }

        /// <summary>
        /// Mirrors IsError: only a one-entry list can yield a message.
        /// </summary>
        public static string GetError(IList<IDictionary<string, object>> theList)
        {
            if (theList.Count == 1)
                return GetError(theList[0]);
            return null;
        }

        /// <summary>
        /// Invokes method on the shared instance and casts the result to string, so a result of
        /// another type becomes null. On any exception it logs and returns the message, so error
        /// text comes back through the same channel as a normal result. For an exception thrown
        /// inside the invoked method, that is the message of the TargetInvocationException that
        /// reflection wraps it in.
        /// </summary>
        private string CallMethodThatReturnsString(MethodInfo method, object[] args)
        {
            try
            {
                if (method == null)
                    throw new ArgumentNullException("method");
                if (m_theSspApi == null)
                    throw new InvalidOperationException("no ssp api");
                object val = method.Invoke(m_theSspApi, args);
                return val as string;
            }
            catch (Exception ex)
            {
                Tracer.FMD.Error(ex, "exception");
                return ex.Message;
            }
        }

        /// <summary>
        /// Same guard-and-catch pattern for the list-returning methods, but a failure yields null,
        /// and so does a result of another type through the as cast.
        /// </summary>
        private IList<IDictionary<string, object>> CallMethodThatReturnsILID(MethodInfo method, object[] args)
        {
            try
            {
                if (method == null)
                    throw new ArgumentNullException("method");
                if (m_theSspApi == null)
                    throw new InvalidOperationException("no ssp api");
                object val = method.Invoke(m_theSspApi, args);
                return val as IList<IDictionary<string, object>>;
            }
            catch (Exception ex)
            {
                Tracer.FMD.Error(ex, "exception");
                return null;
            }
        }

        public string OpenConnection(string connectionName)
        {
            object[] args = new object[] { connectionName };
            return CallMethodThatReturnsString(m_openConnection, args);
        }

        public string InitAccountFromAccessUrl(String acctName, String url, bool overwrite, string storeInfo)
        {
            // Arguments must be boxed in the order of the resolved signature; a mismatch makes
            // Invoke throw, and the message then comes back as the result.
            object[] args = new object[] { acctName, url, overwrite, storeInfo };
            return CallMethodThatReturnsString(m_initAccountFromUrl, args);
        }

        public IList<IDictionary<string, object>> GetBeltFolders()
        {
            // The resolved method takes no parameters, so a null argument array is passed.
            return CallMethodThatReturnsILID(m_getBeltFolders, null);
        }

        /// <summary>
        /// Fills addToThis with converted, sorted items whose Parent is set to parent. Returns
        /// false without touching it when the call fails or reports an error. Entries for which
        /// FileFolderShim.Construct returns null are skipped.
        /// </summary>
        public bool GetBeltFolders(ICollection<Dazzle.Model.IFileOrFolder> addToThis, Dazzle.Model.IFileOrFolder parent)
        {
            IList<IDictionary<string, object>> folders = GetBeltFolders();
            if (folders == null || IsError(folders))
                return false;

            List<Dazzle.Model.IFileOrFolder> sortableList = new List<Dazzle.Model.IFileOrFolder>();
            foreach (IDictionary<string, object> info in folders)
            {
                FileFolderShim item = FileFolderShim.Construct(info, this);
                if (item != null)
                {
                    item.Parent = parent;
                    sortableList.Add(item);
                }
            }
            // Items are sorted in a temporary list because an ICollection offers no sort of its
            // own; adding them in sorted order sets the order that callers see.
            sortableList.Sort(FileFolderShim.CompareFiles);

            foreach (Dazzle.Model.IFileOrFolder item in sortableList)
                addToThis.Add(item);

            return true;
        }

        public IList<IDictionary<string, object>> GetBladeFolders(bool resetNewness)
        {
            object[] args = new object[] { resetNewness };
            return CallMethodThatReturnsILID(m_getBladeFolders, args);
        }
        
        /// <summary>
        /// Unlike the belt overload, this one updates a collection that carries state and always
        /// reports through it. On failure the list is cleared and marked Empty. On success it
        /// becomes Loaded, or NoResults when there are zero items. Blade items get no Parent.
        /// </summary>
        public bool GetBladeFolders(bool resetNewness, Dazzle.Model.CollectionWithState<Dazzle.Model.IFileOrFolder> addToThis)
        {
            IList<IDictionary<string, object>> folders = GetBladeFolders(resetNewness);
            if (folders == null || IsError(folders))
            {
                // Changes to addToThis go through InvokeOnDispatcherThread, so they happen on the
                // main dispatcher's thread even when this method runs on a worker thread.
                InvokeOnDispatcherThread(delegate()
                {
                    addToThis.State = Dazzle.Model.ListState.Empty;
                    addToThis.Collection.Clear();
                });
                return false;
            }

            // Conversion and sorting run on the calling thread; only the final swap into the
            // collection is marshalled.
            List<Dazzle.Model.IFileOrFolder> sortableList = new List<Dazzle.Model.IFileOrFolder>();
            foreach (IDictionary<string, object> info in folders)
            {
                FileFolderShim item = FileFolderShim.Construct(info, this);
                if (item != null)
                    sortableList.Add(item);
            }
            sortableList.Sort(FileFolderShim.CompareFiles);

            InvokeOnDispatcherThread(delegate()
            {
                // Clearing, refilling and setting State inside one delegate means the state
                // changes only after the contents are complete.
                addToThis.Collection.Clear();
                foreach (Dazzle.Model.IFileOrFolder item in sortableList)
                    addToThis.Collection.Add(item);
                if (addToThis.Collection.Count > 0)
                    addToThis.State = Dazzle.Model.ListState.Loaded;
                else
                    addToThis.State = Dazzle.Model.ListState.NoResults;
            });

            return true;
        }

        /// <summary>
        /// Runs action synchronously on the main dispatcher's thread when called from another
        /// thread. When there is no global state or dispatcher, or when the caller is already on
        /// that thread, it runs inline.
        /// </summary>
        private static void InvokeOnDispatcherThread(Action action)
        {
            Dazzle.Model.IGlobalState mainState = FmdSetup.s_mainState;
            if (mainState != null && mainState.Dispatcher != null && mainState.Dispatcher.Thread != System.Threading.Thread.CurrentThread)
                mainState.Dispatcher.Invoke(action);
            else
            {
                action();
            }
        }

        public IList<IDictionary<string, object>> GetFolderContents(string id)
        {
            object[] args = new object[] { id };
            return CallMethodThatReturnsILID(m_getFolderContents, args);
        }

        public IList<IDictionary<string, object>> Search(string query, bool partialMatch)
        {
            object[] args = new object[] { query, partialMatch };
            return CallMethodThatReturnsILID(m_search, args);
        }

        /// <summary>
        /// Returns null rather than an empty list on failure or on an error report, so a failed
        /// search can be told apart from one with no hits. Every converted item gets parent as its
        /// Parent, and the results keep the order they were returned in, unsorted.
        /// </summary>
        public IList<Dazzle.Model.IFileOrFolder> Search(string query, bool partialMatch, FileFolderShim parent)
        {
            IList<IDictionary<string, object>> folders = Search(query, partialMatch);
            if (folders == null || IsError(folders))
                return null;

            IList<Dazzle.Model.IFileOrFolder> result = new List<Dazzle.Model.IFileOrFolder>();
            foreach (IDictionary<string, object> info in folders)
            {
                FileFolderShim item = FileFolderShim.Construct(info, this);
                if (item != null)
                {
                    item.Parent = parent;
                    result.Add(item);
                }
            }
            return result;
        }

        public IList<IDictionary<string, object>> GetBreadcrumbs(string folderID)
        {
            object[] args = new object[] { folderID };
            return CallMethodThatReturnsILID(m_getBreadcrumbs, args);
        }

        /// <summary>
        /// Uses the same guard-and-catch pattern as the helpers for the single-dictionary result;
        /// it returns null on failure or when the result is not a dictionary.
        /// </summary>
        public IDictionary<string, object> GetInfo(string id, bool isFolder)
        {
            try
            {
                object[] args = new object[] { id, isFolder };
                if (m_theSspApi == null)
                    throw new InvalidOperationException("no ssp api");
                object val = m_getInfo.Invoke(m_theSspApi, args);
                return val as IDictionary<string, object>;
            }
            catch (Exception ex)
            {
                Tracer.FMD.Error(ex, "exception");
                return null;
            }
        }

        public string Send(string id, bool isFolder, Window ownerWindow)
        {
            // The last argument is the Type of the message-box provider, not an instance, matching
            // the Type parameter of the resolved signature.
            object[] args = new object[] { id, isFolder, ownerWindow, typeof(Dazzle.CustomMessageBox.MessageBoxProvider) };
            return CallMethodThatReturnsString(m_send, args);
        }

        public string CopyLink(string id, bool isFolder)
        {
            object[] args = new object[] { id, isFolder };
            return CallMethodThatReturnsString(m_copyLink, args);
        }

        public string ManageShare(string folderID, Window ownerWindow)
        {
            object[] args = new object[] { folderID, ownerWindow, typeof(Dazzle.CustomMessageBox.MessageBoxProvider) };
            return CallMethodThatReturnsString(m_manageShare, args);
        }

        /// <summary>
        /// The boolean arguments are positional; their order must match the resolved (string,
        /// string, bool, bool, bool) signature.
        /// </summary>
        public string Subscribe(string folderID, string localDir, bool download, bool upload, bool isHomeDir)
        {
            object[] args = new object[] { folderID, localDir, download, upload, isHomeDir };
            return CallMethodThatReturnsString(m_subscribe, args);
        }

        public string Unsubscribe(string folderID, bool deleteFolder)
        {
            object[] args = new object[] { folderID, deleteFolder };
            return CallMethodThatReturnsString(m_unsubscribe, args);
        }

        public string LaunchFile(string fileID, string app)
        {
            object[] args = new object[] { fileID, app };
            return CallMethodThatReturnsString(m_launchFile, args);
        }

        /// <summary>
        /// Returns the path of the downloaded file, or null when the download fails, so that an
        /// error text is never taken for a path.
        /// </summary>
        public string Download(string fileID)
        {
            object[] args = new object[] { fileID };
            string localPath = CallMethodThatReturnsString(m_download, args);
            // File.Exists returns false for null and for an error message that is not an existing
            // path, and either case becomes null here.
            return File.Exists(localPath) ? localPath : null;
        }

        public string DeleteFile(string fileID)
        {
            object[] args = new object[] { fileID };
            return CallMethodThatReturnsString(m_deleteFile, args);
        }

        public string DeleteAccountByUrl(string configUrl, Window ownerWindow)
        {
            // Uses the same (string, Window, Type) signature as ManageShare, which was checked at
            // load time.
            object[] args = new object[] { configUrl, ownerWindow, typeof(Dazzle.CustomMessageBox.MessageBoxProvider) };
            return CallMethodThatReturnsString(m_deleteAccountByUrl, args);
        }
    }
}
