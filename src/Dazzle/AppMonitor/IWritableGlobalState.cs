/*
 * Writable global application state. It extends the read-only model state with a settable window,
 * dispatcher, provider, UI flags and counters, raises property-change notifications, and is
 * disposable.
 */
using System;
using System.Windows;

namespace Dazzle.AppMonitor
{
    public interface IWritableGlobalState : Dazzle.Model.IGlobalState, System.ComponentModel.INotifyPropertyChanged, IDisposable, IDbDump
    {
        Window MainWindow { get; set; }
        Dazzle.Model.IDispatcher Dispatcher { get; set; }
        Dazzle.Model.IProvider CurrentProvider { get; set; }
        bool EditStoreDialogClosed { get; set; }

        void DbDump(System.Xml.XmlElement parent, string options);

        Dazzle.Model.UIState CurrentUiState { get; set; }

        /// <summary>
        /// This is a count rather than a flag, so it can track several dialogs at once.
        /// </summary>
        int DialogsVisible { get; set; }

        Dazzle.Model.RefreshInProgress IsRefreshInProgress { get; set; }

        bool Busy { get; set; }

        bool Initializing { get; set; }

        /// <summary>
        /// This is the only property here that has no setter.
        /// </summary>
        bool IsAppPickerOpen { get; }

        string InitialSearch { get; set; }

        bool StartInStore { get; set; }

        bool IsFTUFlowInProgress { get; set; }

        void StartOverrideAllowUIPrompts();

        void StopOverrideAllowUIPrompts();
    }
}
