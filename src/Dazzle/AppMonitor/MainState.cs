using System.Windows;
using System.Xml;
using Dazzle.Model;

namespace Dazzle.AppMonitor
{
    /// <summary>
    /// The state of the UI: the program's state with the main window, the current store and the
    /// flags of the screens, each raising PropertyChanged when it is set.
    /// </summary>
    public class MainState : GlobalState, IWritableGlobalState
    {
        Window mainWindow;
        IProvider currentProvider;
        bool editStoreDialogClosed;
        int dialogsVisible;
        bool isFTUFlowInProgress;
        int promptOverrides;

        public Window MainWindow
        {
            get { return mainWindow; }
            set
            {
                mainWindow = value;
                NotifyPropertyChanged();
            }
        }

        public IProvider CurrentProvider
        {
            get { return currentProvider; }
            set
            {
                currentProvider = value;
                NotifyPropertyChanged();
            }
        }

        public bool EditStoreDialogClosed
        {
            get { return editStoreDialogClosed; }
            set
            {
                editStoreDialogClosed = value;
                NotifyPropertyChanged();
            }
        }

        public int DialogsVisible
        {
            get { return dialogsVisible; }
            set
            {
                dialogsVisible = value;
                NotifyPropertyChanged();
            }
        }

        public bool IsFTUFlowInProgress
        {
            get { return isFTUFlowInProgress; }
            set
            {
                isFTUFlowInProgress = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// The app picker is the main window; it is open while it is shown.
        /// </summary>
        public bool IsAppPickerOpen => mainWindow != null && mainWindow.IsVisible;

        public override bool AllowUIPrompts => promptOverrides > 0 || base.AllowUIPrompts;

        public void StartOverrideAllowUIPrompts()
        {
            promptOverrides++;
            NotifyPropertyChanged(nameof(AllowUIPrompts));
        }

        public void StopOverrideAllowUIPrompts()
        {
            promptOverrides--;
            NotifyPropertyChanged(nameof(AllowUIPrompts));
        }

        public void DbDump(XmlElement parent, string options)
        {
            DbDumpChild(parent, options);
        }
    }
}
