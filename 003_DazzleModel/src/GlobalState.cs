using Microsoft.Win32;

namespace Dazzle.Model {
    /// <summary>
    /// Which screen the UI is showing; the model reads this to decide whether it may prompt the
    /// user.
    /// </summary>
    public enum UIState {
        Idle,
        Picker_PreSplash,
        Picker_PostSplash,
        Bubble,
        Dialogs
    }

    /// <summary>
    /// Property names passed in PropertyChanged events for IGlobalState.
    /// </summary>
    public static class pGlobalState {
        public const string Providers = "Providers";
        public const string Resources = "Resources";
        public const string PlayLists = "PlayLists";
        public const string DownloadPaused = "DownloadPaused";
    }

}
