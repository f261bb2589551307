/*
 * Wraps one remote file or folder entry, built from a key/value dictionary returned by SspApiShim,
 * as an IFileOrFolder that WPF bindings can observe through INotifyPropertyChanged. Display values
 * such as the icon, tooltip, size and owner text, and the permission flags, come from the
 * dictionary fields and from walking up the Parent chain. A folder's children load lazily: reading
 * Contents queues a background listing through the proxy, fills an observable collection on the
 * dispatcher thread and moves EnumerationState from Enumerating to a final state. Refresh drops
 * the cached list so the next read lists again. Actions such as send, delete, subscribe and
 * download pass this item's Id to the proxy, and some of them catch and trace exceptions instead
 * of throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Dazzle;
using Dazzle.Model;
using Microsoft.Win32;
using System.ComponentModel;

namespace Dazzle.FMD.Shim
{
    /// <summary>
    /// EnumerateContents creates children of this type, hands each one the same proxy and sets
    /// their Parent to the folder that listed them, so the parent links form the tree that
    /// IsHomeDirOrDescendant and LocalPath walk upwards.
    /// </summary>
    class FileFolderShim : IFileOrFolder, INotifyPropertyChanged
    {
        /// <summary>
        /// Only the constructor sets these, from the dictionary; the one exception is m_upload,
        /// which the IsWritable setter can change later.
        /// </summary>
        private string m_name, m_id, m_remotePath, m_type, m_parentId, m_creatorName;
        bool m_isSubscribed, m_isHomeDir, m_isNew, m_upload;
        DateTime m_lastModified;
        Int64 m_sizeInBytes;
        /// <summary>
        /// The proxy passed to the constructor is shared by this item and by every child it creates
        /// in EnumerateContents.
        /// </summary>
        SspApiShim m_fmdProxy;
        /// <summary>
        /// Null means the children have not been listed yet. Contents and FindChildById fill this
        /// field, and Refresh sets it back to null.
        /// </summary>
        ICollection<IFileOrFolder> m_children;
        bool _IsCurrentFolder = false;
        public bool IsCurrentFolder
        {
            get { return _IsCurrentFolder; }
            set
            {
                if (_IsCurrentFolder != value)
                {
                    _IsCurrentFolder = value;
                    this.NotifyPropertyChanged("IsCurrentFolder");
                }
            }
        }
        bool _IsSearchResult = false;
        public bool IsSearchResult
        {
            get { return _IsSearchResult; }
            set
            {
                if (_IsSearchResult != value)
                {
                    _IsSearchResult = value;
                    this.NotifyPropertyChanged("IsSearchResult");
                }
            }
        }
        /// <summary>
        /// The constructor sets this to NoItems straight away, so a new item reports NoItems until
        /// Contents is first read.
        /// </summary>
        ListState _EnumerationState = ListState.Enumerating;
        public ListState EnumerationState
        {
            get { return _EnumerationState; }
            set
            {
                if (_EnumerationState != value)
                {
                    _EnumerationState = value;
                    this.NotifyPropertyChanged("EnumerationState");
                }
            }
        }

        /// <summary>
        /// Returns null instead of throwing when construction fails, for example when the
        /// dictionary itself is null, so callers must check the result for null.
        /// </summary>
        public static FileFolderShim Construct(IDictionary<string, object> dictionary, SspApiShim fmdProxy)
        {
            try
            {
                return new FileFolderShim(dictionary, fmdProxy);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.ToString());
                return null;
            }
        }

        /// <summary>
        /// Each table holds lower-case extensions with the leading dot, the same form that
        /// ImageFile48Name gets from Path.GetExtension after lower-casing the name.
        /// </summary>
        private string[] exeExtensions = { ".exe", ".cmd", ".bat", ".air", ".dll", ".msi", ".wsf", ".wsh" };
        private string[] imgExtensions = { ".bmp", ".dng", ".gif", ".ico", ".jpeg", ".jpg", ".png", ".psd", ".tif", ".tiff" };
        private string[] movieExtensions = { ".avi", ".divx", ".flv", ".h264", ".m4v", ".mkv", ".mov", ".mp4", ".mpeg", ".mpg", ".mpg4", ".mv4", ".wmv" };
        private string[] audioExtensions = { ".aac", ".aiff", ".fla", ".flac", ".mid", ".midi", ".mp3", ".mpa", ".ogg", ".wav", ".wma" };
        private string[] pdfExtensions = { ".pdf" };
        private string[] pptExtensions = { ".pot", ".potm", ".potx", ".pps", ".ppsm", ".ppsx", ".ppt", ".pptm", ".pptx" };
        private string[] txtExtensions = { ".txt", ".htm", ".html", ".xml" };
        private string[] wrdExtensions = { ".doc", ".docm", ".docx", ".dot", ".dotm", ".dotx" };
        private string[] xlExtensions = { ".xl", ".xlc", ".xlm", ".xls", ".xlsb", ".xlsm", ".xlsx", ".xlt", ".xltm", ".xltx", ".xlw" };
        private string[] zipExtensions = { ".7z", ".zip", ".rar", ".cab", ".gzip", ".gz", ".sit", ".tar", ".z" };

        private FileFolderShim(IDictionary<string, object> dictionary, SspApiShim fmdProxy)
        {
            this.EnumerationState = ListState.NoItems;

            m_fmdProxy = fmdProxy;
            m_name = ReadFromDictionary(dictionary, "Name", String.Empty);
            m_id = ReadFromDictionary(dictionary, "Id", String.Empty);
            m_parentId = ReadFromDictionary(dictionary, "ParentId", String.Empty);
            // ReadFromDictionary needs the exact boxed type, so SizeInBytes must be stored as a
            // long. An Int32 value of 5 fails the type test and gives 0.
            m_sizeInBytes = ReadFromDictionary(dictionary, "SizeInBytes", 0L);
            // DateTime.MinValue stands for an unknown time, and LastModifiedString and ToolTipText
            // test for it.
            m_lastModified = ReadFromDictionary(dictionary, "LastModified", DateTime.MinValue);
            m_remotePath = ReadFromDictionary(dictionary, "RemotePath", String.Empty);
            m_type = ReadFromDictionary(dictionary, "Type", String.Empty);
            m_localPath = ReadFromDictionary(dictionary, "LocalPath", String.Empty);
            // The value goes through the property setter, which raises a change notification, but
            // no handler can be attached yet at this point.
            IsSubscribed = ReadFromDictionary(dictionary, "IsSubscribed", false);
            m_isHomeDir = ReadFromDictionary(dictionary, "IsHomeDir", false);
            m_isNew = ReadFromDictionary(dictionary, "IsNew", false);
            m_upload = ReadFromDictionary(dictionary, "Upload", false);
            m_creatorName = ReadFromDictionary(dictionary, "CreatorName", String.Empty);
        }

        /// <summary>
        /// Returns the stored value only when the key exists and the value is of type T. A missing
        /// key, a null value or a value of another type all give defaultValue, because a null never
        /// passes the is test.
        /// </summary>
        private static T ReadFromDictionary<T>(IDictionary<string, object> dictionary, string key, T defaultValue)
        {
            object o;
            if (dictionary.TryGetValue(key, out o) && o is T)
                return (T)o;
            else
                return defaultValue;
        }

        public string Name
        {
            get
            {
                return m_name;
            }
        }

        public string Id
        {
            get
            {
                return m_id;
            }
        }

        public string ParentId
        {
            get
            {
                return m_parentId;
            }
        }

        public string RemotePath
        {
            get
            {
                return m_remotePath;
            }
        }

        public DateTime LastModified
        {
            get
            {
                return m_lastModified;
            }
        }

        public string LastModifiedString
        {
            get
            {
                // MinValue is the constructor's default when LastModified is missing or has the
                // wrong type, so it is shown as unknown.
                if (this.LastModified != DateTime.MinValue)
                {
                    return String.Format(CommonResource.FileFolderLastModified, LastModified.ToLongDateString(), LastModified.ToLongTimeString());
                }
                return CommonResource.FileFolderLastModifiedUnknown;
            }
        }

        public Int64 SizeInBytes
        {
            get
            {
                return m_sizeInBytes;
            }
        }

        public string SizeString
        {
            get
            {
                // Converts bytes to megabytes by dividing by 1024 twice. For example, 1572864
                // bytes gives 1.5 before the resource format is applied. Folders are formatted the
                // same way, using whatever size the dictionary gave.
                return String.Format(CommonResource.FileFolderSizeMB, ((double)SizeInBytes) / 1024.0 / 1024.0);
            }
        }

        public string SharedOwnerString
        {
            get
            {
                // Items in the home folder tree show no owner text at all, and other items show it
                // only when a creator name is known.
                if (IsHomeDirOrDescendant)
                {
                    return String.Empty;
                }
                if (String.IsNullOrEmpty(m_creatorName))
                {
                    return String.Empty;
                }
                return String.Format(CommonResource.SharedOwnerFormat, m_creatorName);
            }
        }

        public bool IsFolder
        {
            get
            {
                // The test is an exact, case-sensitive match, so any other Type value, including
                // the empty default, counts as a file.
                return m_type == "folder";
            }
        }

        public IFileOrFolder Parent { get; set; }

        public bool IsSubscribed
        {
            get
            {
                return m_isSubscribed;
            }

            set
            {
                m_isSubscribed = value;
                NotifyPropertyChanged("IsSubscribed");
            }
        }

        public bool IsRoot { get; set; }

        /// <summary>
        /// Files can always be deleted. A folder can be deleted only when it sits directly under
        /// the root and is not the home folder, so a folder two levels down returns false.
        /// </summary>
        public bool IsDeletable
        {
            get
            {
                if (!IsFolder)
                {
                    return true;
                }
                if (Parent != null && Parent.IsRoot && !IsHomeDir)
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsShareable
        {
            get
            {
                return IsHomeDirOrDescendant;
            }
        }

        /// <summary>
        /// The home folder can always be sent. Any other item that has no parent, or sits directly
        /// under the root, cannot be sent, and anything deeper can.
        /// </summary>
        public bool IsSendable
        {
            get
            {
                if (IsHomeDir)
                {
                    return true;
                }
                if (Parent == null || Parent.IsRoot)
                {
                    return false;
                }
                return true;
            }
        }

        public bool IsHomeDir
        {
            get
            {
                return m_isHomeDir;
            }
        }

        /// <summary>
        /// Walks from this item up through each Parent, so the cost grows with the depth of the
        /// tree. SharedOwnerString, IsShareable, ShowsWritableIcon and the completion step in
        /// Contents all rely on it.
        /// </summary>
        private bool IsHomeDirOrDescendant
        {
            get
            {
                for (IFileOrFolder folder = this; folder != null; folder = folder.Parent)
                {
                    if (folder.IsHomeDir)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool IsNew
        {
            get
            {
                return m_isNew;
            }
        }

        /// <summary>
        /// Backed by the Upload field. The private setter is called only when a folder listing
        /// contains an entry for the folder itself. It also notifies ShowsWritableIcon, because
        /// that value is derived from this one.
        /// </summary>
        public bool IsWritable
        {
            get
            {
                return m_upload;
            }

            private set
            {
                if (m_upload != value)
                {
                    m_upload = value;
                    NotifyPropertyChanged("IsWritable");
                    NotifyPropertyChanged("ShowsWritableIcon");
                }
            }
        }

        public string ShareFileId
        {
            get
            {
                return m_id;
            }
        }

        /// <summary>
        /// For files this first tries the system icon registered for the extension. Folders, and
        /// files whose icon cannot be loaded, get a relative Uri to one of the bundled images
        /// chosen by ImageFile48Name.
        /// </summary>
        public object ImageFile48
        {
            get
            {
                if (!IsFolder)
                {
                    object icon = ExtractIcon();
                    if (icon != null)
                    {
                        return icon;
                    }
                }

                return new Uri(ImageFile48Name, UriKind.Relative);
            }
        }

        public string ImageFile48Name
        {
            get
            {
                if (IsFolder)
                {
                    if (ShowsWritableIcon)
                    {
                        return "..\\images\\Folder_Pencil.png";
                    }
                    else
                    {
                        return "..\\images\\Folder.png";
                    }
                }
                else
                {
                    // The name is lower-cased before the extension is taken, so "Report.PDF" gives
                    // ".pdf" and then pdf.png. A name with no extension, or one that no table
                    // lists, gets defaultDoc.png.
                    string lowerExtension = Path.GetExtension(Name.ToLowerInvariant());
                    if (String.IsNullOrEmpty(lowerExtension))
                    {
                        return "..\\images\\defaultDoc.png";
                    }
                    if (exeExtensions.Contains(lowerExtension))
                    {
                        return "..\\images\\exe.png";
                    }
                    if (imgExtensions.Contains(lowerExtension))
                    {
                        return "..\\images\\img.png";
                    }
                    if (movieExtensions.Contains(lowerExtension))
                    {
                        return "..\\images\\movie.png";
                    }
                    if (audioExtensions.Contains(lowerExtension))
                    {
                        return "..\\images\\mp3.png";
                    }
                    if (pdfExtensions.Contains(lowerExtension))
                    {
                        return "..\\images\\pdf.png";
                    }
                    if (pptExtensions.Contains(lowerExtension))
                    {
                        return "..\\images\\ppt.png";
                    }
                    if (txtExtensions.Contains(lowerExtension))
                    {
                        return "..\\images\\txt.png";
                    }
                    if (wrdExtensions.Contains(lowerExtension))
                    {
                        return "..\\images\\wrd.png";
                    }
                    if (xlExtensions.Contains(lowerExtension))
                    {
                        return "..\\images\\xl.png";
                    }
                    if (zipExtensions.Contains(lowerExtension))
                    {
                        return "..\\images\\zip.png";
                    }

                    return "..\\images\\defaultDoc.png";
                }
            }
        }

        /// <summary>
        /// The pencil folder icon appears only for writable folders outside the home folder tree.
        /// </summary>
        public bool ShowsWritableIcon
        {
            get
            {
                return IsFolder && IsWritable && !IsHomeDirOrDescendant;
            }
        }

        /// <summary>
        /// Any exception, including one from the registry or the native calls, is traced and gives
        /// null, so ImageFile48 falls back to the bundled image.
        /// </summary>
        private object ExtractIcon()
        {
            try
            {
                string iconPath = GetIconPath();
                if (String.IsNullOrEmpty(iconPath))
                {
                    return null;
                }

                string modulePath = iconPath;
                int iconIndex = 0;
                // A DefaultIcon value can have the form module,index and is split at its first
                // comma. For example "lib.dll,2" gives module "lib.dll" and index 2. A leading
                // comma is not split, and if the index does not parse, TryParse leaves it at 0.
                int commaIndex = iconPath.IndexOf(',');
                if (commaIndex > 0)
                {
                    modulePath = iconPath.Substring(0, commaIndex);
                    Int32.TryParse(iconPath.Substring(commaIndex + 1), out iconIndex);
                }

                IntPtr largeIconPtr = IntPtr.Zero;
                IntPtr smallIconPtr = IntPtr.Zero;
                // Asks for one icon and gets back both a large and a small handle. Only the large
                // one is turned into an image, but both are destroyed afterwards.
                int numberOfIconsExtracted = NativeMethods.ExtractIconEx(modulePath, iconIndex, ref largeIconPtr, ref smallIconPtr, 1);
                // No icon extracted, or no large handle, also means falling back to the bundled
                // image.
                if (numberOfIconsExtracted <= 0 || largeIconPtr == IntPtr.Zero)
                {
                    return null;
                }

                // The image is built from the large icon before both native handles are released.
                BitmapSource image = Imaging.CreateBitmapSourceFromHIcon(
                    largeIconPtr,
                    Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());
                NativeMethods.DestroyIcon(largeIconPtr);
                NativeMethods.DestroyIcon(smallIconPtr);
                return image;
            }
            catch (Exception e)
            {
                Trace.WriteLine("Caught exception in ExtractIcon:\n" + e.ToString());
                return null;
            }
        }

        /// <summary>
        /// Looks up HKEY_CLASSES_ROOT for the extension's DefaultIcon subkey. If there is none, it
        /// reads the extension key's default value, which names another key, and repeats the lookup
        /// under that name. It stops with null when a key is missing or the default value is empty
        /// or not a string.
        /// </summary>
        private string GetIconPath()
        {
            string ext = Path.GetExtension(Name);
            while (!String.IsNullOrEmpty(ext))
            {
                using (RegistryKey defaultIconKey = Registry.ClassesRoot.OpenSubKey(ext + "\\DefaultIcon"))
                {
                    if (defaultIconKey != null)
                    {
                        // A non-string default value becomes null here, and ExtractIcon then
                        // returns null.
                        return defaultIconKey.GetValue(string.Empty) as string;
                    }
                }
                using (RegistryKey extensionKey = Registry.ClassesRoot.OpenSubKey(ext))
                {
                    if (extensionKey == null)
                    {
                        break;
                    }
                    ext = extensionKey.GetValue(string.Empty) as string;
                }
            }
            return null;
        }

        /// <summary>
        /// The date and creator parts stay empty when unknown. Folders and files use different
        /// creator formats, and the size part is always included.
        /// </summary>
        public string ToolTipText
        {
            get
            {
                string lastModifiedDateTime = String.Empty;
                if (LastModified != DateTime.MinValue)
                {
                    lastModifiedDateTime = String.Format(CommonResource.FileFolderLastModifiedTooltip, LastModified.ToLongDateString(), LastModified.ToLongTimeString());
                }
                string createdBy = String.Empty;
                if (!String.IsNullOrEmpty(m_creatorName))
                {
                    createdBy = String.Format(IsFolder ? CommonResource.FolderCreatedByTooltip : CommonResource.FileLastModifiedByTooltip, m_creatorName);
                }


                return String.Format(CommonResource.FileFolderTooltip, Name, lastModifiedDateTime, createdBy, SizeString);
            }
        }

        /// <summary>
        /// Does the same as Send, passing the Id and the folder flag to the proxy. If ownerWindow
        /// is not a Window, the proxy receives null.
        /// </summary>
        public void SendFolder(object ownerWindow)
        {
            try
            {
                m_fmdProxy.Send(Id, IsFolder, ownerWindow as Window);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.ToString());
            }
        }

        public void InviteToFolder(object ownerWindow)
        {
            try
            {
                m_fmdProxy.ManageShare(Id, ownerWindow as Window);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.ToString());
            }
        }

        public void Properties()
        {
        }

        public void Send(object ownerWindow)
        {
            try
            {
                m_fmdProxy.Send(Id, IsFolder, ownerWindow as Window);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Focusing the folder only clears its cached children, so the next read of Contents lists
        /// them again.
        /// </summary>
        public void MakeFocused()
        {
            Refresh();
        }

        /// <summary>
        /// Raising Contents makes bound views read the property again, and because m_children is
        /// now null, that read starts a new background listing.
        /// </summary>
        public void Refresh()
        {
            m_children = null;
            NotifyPropertyChanged("Contents");
        }

        public void OpenWith()
        {
            try
            {
                // LocalPath returns either null or a non-empty path, so the download happens only
                // when no local path can be found. An empty download result ends the method
                // quietly.
                string localPath = LocalPath ?? Download();
                if (String.IsNullOrEmpty(localPath))
                {
                    return;
                }

                // Runs the Windows "Open with" dialog for the local file through rundll32.
                string arguments = String.Format("shell32.dll,OpenAs_RunDLL {0}", localPath);
                System.Diagnostics.Process.Start("rundll32.exe", arguments);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Caught exception in open:\n" + e.ToString());
            }
        }

        public void CopyLink()
        {
            m_fmdProxy.CopyLink(this.Id, IsFolder);
        }

        /// <summary>
        /// The proxy reports success with an empty string. Any other result, including null, is
        /// traced and stops the method before the local copy or the list entry is touched.
        /// </summary>
        public void Delete()
        {
            try
            {
                string error = m_fmdProxy.DeleteFile(Id);
                if (error != "")
                {
                    Trace.WriteLine("DeleteFile returned error: " + error);
                    return;
                }
                if (!String.IsNullOrEmpty(LocalPath) && File.Exists(LocalPath))
                {
                    File.Delete(LocalPath);
                }
                // If the parent's list was cleared by Refresh, reading Parent.Contents starts a
                // new listing and the Remove acts on the new, still empty collection.
                Parent.Contents.Remove(this);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Caught exception in delete:\n" + e.ToString());
            }
        }

        public void Subscribe()
        {
            // The list is only updated when the error string is exactly empty, and the proxy's
            // reply is traced either way.
            string error = m_fmdProxy.Subscribe(Id, Name, true, true, false);
            Trace.WriteLine("Subscribe returned '" + error + "'");
            if (error == String.Empty) {
                this.IsSubscribed = true;
            }
        }

        public void Unsubscribe()
        {
            // IsSubscribed changes only when the returned error string is empty.
            string error = m_fmdProxy.Unsubscribe(Id, false);
            Trace.WriteLine("Unsubscribe returned '" + error + "'");
            if (error == String.Empty) {
                this.IsSubscribed = false;
            }
        }

        public string Download()
        {
            return m_fmdProxy.Download(Id);
        }

        /// <summary>
        /// Returns a collection at once, empty at first, and fills it later. The worker fills the
        /// collection it captured, so after a Refresh that collection is no longer the one held in
        /// m_children.
        /// </summary>
        public ICollection<IFileOrFolder> Contents
        {
            get
            {
                if (m_children == null)
                {
                    EnumerationState = ListState.Enumerating;
                    var newChildren = new System.Collections.ObjectModel.ObservableCollection<IFileOrFolder>();
                    m_children = newChildren;
                    // The proxy call runs on a thread-pool thread, and the results are applied
                    // through the main dispatcher, so the bound ObservableCollection is changed on
                    // its own UI thread.
                    ThreadPool.QueueUserWorkItem(delegate(object state)
                    {
                        var contents = EnumerateContents();
                        Action process = delegate()
                        {
                            newChildren.Clear();
                            // Null from EnumerateContents means the proxy failed or returned an
                            // error, and the list is left empty.
                            if (contents == null)
                            {
                                EnumerationState = ListState.Error;
                                return;
                            }
                            foreach (var folder in contents)
                            {
                                newChildren.Add(folder);
                            }
                            // An empty result is shown as NoItems only inside the home folder
                            // tree. Empty folders elsewhere report DisplayingItems with no items.
                            if (contents.Count == 0 && IsHomeDirOrDescendant)
                            {
                                EnumerationState = ListState.NoItems;
                            }
                            else
                            {
                                EnumerationState = ListState.DisplayingItems;
                            }
                        };
                        // If there is no main state or dispatcher, or the code is already on the
                        // dispatcher thread, the update runs directly on the current thread.
                        var globalState = FmdSetup.s_mainState;
                        if (globalState != null && globalState.Dispatcher != null &&
                            globalState.Dispatcher.Thread != System.Threading.Thread.CurrentThread)
                        {
                            globalState.Dispatcher.Invoke(process);
                        }
                        else
                        {
                            process();
                        }
                    });
                }
                return m_children;
            }
        }

        /// <summary>
        /// The listing can include an entry for this folder itself, matched by Id, which is used
        /// only to update IsWritable. Every other entry becomes a child whose Parent is this
        /// folder. The children are sorted with CompareFiles, and the method returns null on a
        /// proxy error.
        /// </summary>
        private ICollection<IFileOrFolder> EnumerateContents()
        {
            IList<IDictionary<string, object>> dictionaries = m_fmdProxy.GetFolderContents(Id);
            if (dictionaries == null || SspApiShim.IsError(dictionaries))
            {
                return null;
            }
            var children = new List<IFileOrFolder>();
            foreach (var dictionary in dictionaries)
            {
                var child = new FileFolderShim(dictionary, m_fmdProxy);
                if (child.Id == Id)
                {
                    IsWritable = child.IsWritable;
                }
                else
                {
                    child.Parent = this;
                    children.Add(child);
                }
            }

            children.Sort(CompareFiles);

            return children;
        }

        /// <summary>
        /// First searches the cached children. If there is no match, it lists the folder
        /// synchronously on the calling thread, replaces m_children with a new collection and
        /// searches that. Unlike Contents, an empty result here always gives NoItems.
        /// </summary>
        internal FileFolderShim FindChildById(string id)
        {
            if (m_children != null)
            {
                foreach (var childObj in m_children)
                {
                    FileFolderShim child = childObj as FileFolderShim;
                    if (child != null && child.Id == id)
                    {
                        return child;
                    }
                }
            }
            var newChildren = new System.Collections.ObjectModel.ObservableCollection<IFileOrFolder>();
            var contents = EnumerateContents();
            if (contents == null)
            {
                EnumerationState = ListState.Error;
                m_children = newChildren;
                return null;
            }
            foreach (var child in contents)
            {
                newChildren.Add(child);
            }
            m_children = newChildren;
            if (newChildren.Count == 0)
            {
                EnumerationState = ListState.NoItems;
            }
            else
            {
                EnumerationState = ListState.DisplayingItems;
            }

            foreach (var childObj in m_children)
            {
                FileFolderShim child = childObj as FileFolderShim;
                if (child != null && child.Id == id)
                {
                    return child;
                }
            }
            return null;
        }

        /// <summary>
        /// Orders items by several keys: the home folder first, then new items, then folders before
        /// files, then names compared with the invariant culture, ignoring case. A new file sorts
        /// before an older folder because IsNew is checked before IsFolder.
        /// </summary>
        internal static int CompareFiles(IFileOrFolder x, IFileOrFolder y)
        {
            if (x.IsHomeDir && !y.IsHomeDir)
            {
                return -1;
            }
            if (y.IsHomeDir && !x.IsHomeDir)
            {
                return 1;
            }
            if (x.IsNew && !y.IsNew)
            {
                return -1;
            }
            if (y.IsNew && !x.IsNew)
            {
                return 1;
            }
            if (x.IsFolder)
            {
                if (!y.IsFolder)
                {
                    return -1;
                }
            }
            else
            {
                if (y.IsFolder)
                {
                    return 1;
                }
            }
            return String.Compare(x.Name, y.Name, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// An explicit path wins. Otherwise the path is built by joining the parent's LocalPath and
        /// this item's name, which recurses up the tree. With a parent path of D:\Data\Docs and a
        /// name of a.txt, the result is D:\Data\Docs\a.txt. The root returns null, so a top-level
        /// item without its own path has none.
        /// </summary>
        public string LocalPath
        {
            get
            {
                if (!String.IsNullOrEmpty(m_localPath))
                {
                    return m_localPath;
                }
                if (Parent == null || String.IsNullOrEmpty(Name))
                {
                    return null;
                }

                string localPath = Parent.LocalPath;
                if (String.IsNullOrEmpty(localPath))
                {
                    return null;
                }

                // else (parent path)
                return Path.Combine(localPath, Name);
            }
            set
            {
                m_localPath = value;
            }
        }

        private string m_localPath;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event on whichever thread calls it; for IsWritable that can be the
        /// enumeration worker.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
