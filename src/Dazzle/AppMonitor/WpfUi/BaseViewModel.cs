using System;
using System.Collections.Generic;
using System.Windows;
using Dazzle.FMD.Shim;
using Dazzle.Model;

namespace Dazzle.AppMonitor.WpfUi
{
    /// <summary>
    /// What the views bind to: the state of the UI, at run time or at design time, raising
    /// PropertyChanged when a member is set.
    /// </summary>
    public abstract class BaseViewModel : ObservableBase
    {
        private IWritableGlobalState mainState;

        public IWritableGlobalState MainState
        {
            get { return mainState; }
            set
            {
                mainState = value;
                NotifyPropertyChanged();
            }
        }

        private ViewType viewType;
        private ICollection<IFileOrFolder> myDocuments;
        private IFileOrFolder currentDocsFolder;
        private IFileOrFolder flyFolder;

        /// <summary>
        /// Raised when the user clicks the logo, which leads back to the top of the view shown.
        /// </summary>
        public event EventHandler LogoClicked;

        public ViewType ViewType
        {
            get { return viewType; }
            set { SetProperty(ref viewType, value); }
        }

        /// <summary>
        /// The window of the views, which owns the dialogs that they open.
        /// </summary>
        public Window Window
        {
            get { return MainState == null ? null : MainState.MainWindow; }
        }

        /// <summary>
        /// The documents shown: at first the top folders of the documents core, which the first
        /// read loads (none when no core is installed), then the contents of the folder opened.
        /// </summary>
        public ICollection<IFileOrFolder> MyDocuments
        {
            get
            {
                if (myDocuments == null)
                    RefreshDocs(false);
                return myDocuments;
            }
            set { SetProperty(ref myDocuments, value); }
        }

        /// <summary>
        /// The folder whose documents are shown; the root of the documents at the top.
        /// </summary>
        public IFileOrFolder CurrentDocsFolder
        {
            get { return currentDocsFolder; }
            set { SetProperty(ref currentDocsFolder, value); }
        }

        /// <summary>
        /// The folder whose tile flies while a folder opens or closes.
        /// </summary>
        public IFileOrFolder FlyFolder
        {
            get { return flyFolder; }
            set { SetProperty(ref flyFolder, value); }
        }

        /// <summary>
        /// Shows the documents of the current folder. The first call loads the documents core and
        /// lists its top folders under the root; after that, force lists the current folder again.
        /// </summary>
        public void RefreshDocs(bool force)
        {
            if (currentDocsFolder == null)
            {
                var root = new RootFolder();
                SspApiShim core = SspApiShim.Load();
                if (core != null)
                    root.Init(core);
                CurrentDocsFolder = root;
            }
            else if (force)
            {
                currentDocsFolder.Refresh();
            }
            MyDocuments = currentDocsFolder.Contents;
        }

        /// <summary>
        /// Unmarks the search results among the documents shown.
        /// </summary>
        public void ClearCurrentSearchResult()
        {
            if (myDocuments == null)
                return;
            foreach (IFileOrFolder doc in myDocuments)
                doc.IsSearchResult = false;
        }
    }
}
