/*
 * Top of the folder tree: it has a fixed name, no parent and IsRoot set to true, and its action
 * methods do nothing. Init must supply the proxy before Refresh can list anything; without one,
 * Refresh only sets Error. Refresh asks the proxy's GetBeltFolders to fill one long-lived
 * observable list, passing this object as the parent. FileFolderShim reads its parent's IsRoot to
 * decide whether top-level folders can be deleted or sent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Dazzle;
using Dazzle.Model;
 using System.ComponentModel;
namespace Dazzle.FMD.Shim
{
    /// <summary>
    /// Only EnumerationState raises PropertyChanged; the other properties are constants or plain
    /// auto-properties.
    /// </summary>
    class RootFolder : IFileOrFolder, System.ComponentModel.INotifyPropertyChanged
    {
        private SspApiShim m_fmdProxy;

        public String Name
        {
            get
            {
                return "ShareFile";
            }
        }

        /// <summary>
        /// Unlike FileFolderShim, this auto-property raises no change notification.
        /// </summary>
        public bool IsCurrentFolder { get; set;}

        public bool IsSearchResult
        {
            get { return false; }
            // The setter ignores the value, so this always reads false.
            set { }
        }

        public object ImageFile48
        {
            get
            {
                return null;
            }
        }

        public String ToolTipText
        {
            get
            {
                return String.Empty;
            }
        }

        public string LocalPath
        {
            get
            {
                // Returning null here means top-level items without their own path have no
                // LocalPath.
                return null;
            }
        }

        public bool IsFolder
        {
            get
            {
                return true;
            }
        }

        public bool IsRoot
        {
            get
            {
                return true;
            }
        }

        public bool IsSubscribed
        {
            get
            {
                return true;
            }
        }

        public bool IsDeletable
        {
            get
            {
                return false;
            }
        }

        public bool IsShareable
        {
            get
            {
                return false;
            }
        }

        public bool IsSendable
        {
            get
            {
                return false;
            }
        }

        public bool IsHomeDir
        {
            get
            {
                return false;
            }
        }

        public bool IsNew
        {
            get
            {
                return false;
            }
        }

        public bool IsWritable
        {
            get
            {
                return false;
            }
        }

        public bool ShowsWritableIcon
        {
            get
            {
                return false;
            }
        }

        public ICollection<IFileOrFolder> Contents
        {
            get
            {
                return m_contents;
            }
        }

        public ListState EnumerationState
        {
            get
            {
                return m_enumerationState;
            }
            set
            {
                if (m_enumerationState != value)
                {
                    m_enumerationState = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("EnumerationState"));
                    }
                }
            }
        }

        public IFileOrFolder Parent
        {
            get
            {
                return null;
            }
        }

        public void MakeFocused()
        {
            Refresh();
        }

        public void Init(SspApiShim fmdProxy)
        {
            m_fmdProxy = fmdProxy;
            Refresh();    
        }

        /// <summary>
        /// Runs synchronously on the caller's thread. It clears the shared list and lets the proxy
        /// fill it again. A false result from the proxy sets Error, and any items already added
        /// stay in the list.
        /// </summary>
        public void Refresh()
        {
            if (m_fmdProxy == null)
            {
                EnumerationState = ListState.Error;
                return;
            }
            EnumerationState = ListState.Enumerating;
            Contents.Clear();
            if (!m_fmdProxy.GetBeltFolders(Contents, this))
            {
                EnumerationState = ListState.Error;
                return;
            }
            if (Contents.Count == 0)
            {
                EnumerationState = ListState.NoItems;
            }
            else
            {
                EnumerationState = ListState.DisplayingItems;
            }
        }

        /// <summary>
        /// The root supports none of these actions, so each one returns without doing anything.
        /// </summary>
        public void Send(object ownerWindow)
        {
        }

        public void InviteToFolder(object ownerWindow)
        {
        }

        public void Delete()
        {
        }

        public void CopyLink()
        {
        }

        public void Subscribe()
        {
        }

        public void Unsubscribe()
        {
        }

        public void OpenWith()
        {
        }

        public string Download()
        {
            // An empty string means nothing was downloaded.
            return string.Empty;
        }

        #region members

        /// <summary>
        /// The same instance is kept across refreshes, so bound views stay attached and simply see
        /// it cleared and filled again.
        /// </summary>
        private readonly IList<IFileOrFolder> m_contents = new ObservableCollection<IFileOrFolder>();
        /// <summary>
        /// Stays NoItems until Init or Refresh runs.
        /// </summary>
        private ListState m_enumerationState = ListState.NoItems;

        #endregion

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
}
