namespace Dazzle.AppMonitor.Helper.StoresUi
{
    /// <summary>
    /// The window that shows the stores, once the UI start has opened it.
    /// </summary>
    internal class ConfigureStoresUi
    {
        public static ConfigureStoresUi Instance { get; } = new ConfigureStoresUi();

        public IStoresUi ActiveUi { get; set; }

        /// <summary>
        /// Shows the stores as they are now in the window, when it is open.
        /// </summary>
        public void RefreshActiveUi()
        {
            var ui = ActiveUi;
            if (ui != null && ui.IsOpen)
                ui.Refresh();
        }
    }
}
