using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Dazzle.AppMonitor.Control;
using Dazzle.AppMonitor.Helper.StoresUi;
using Dazzle.AppMonitor.WpfUi.Web;
using Dazzle.Model;

namespace Dazzle.AppMonitor.WpfUi
{
    /// <summary>
    /// The main window: the user's stores, the page of the current store, and the add-store flow
    /// that asks for a store's address.
    /// </summary>
    public class WpfAppPicker : Window, IStoresUi
    {
        private readonly ListBox stores = new ListBox { DisplayMemberPath = "FriendlyName", MinWidth = 160 };
        private readonly ContentControl storePage = new ContentControl();
        private readonly StackPanel addStorePanel = new StackPanel { Visibility = Visibility.Collapsed, Margin = new Thickness(8) };
        private readonly TextBox address = new TextBox();
        private readonly TextBlock addStoreError = new TextBlock();
        private CtxWebBrowser browser;
        private Action closed;

        public WpfAppPicker()
        {
            Title = "Dazzle";
            Width = 900;
            Height = 600;
            stores.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Providers") { Source = Controller.State });
            stores.SelectionChanged += (sender, e) => Controller.ChangeProvider(stores.SelectedItem as IProvider);

            var add = new Button { Content = AMResource.Add, IsDefault = true, Margin = new Thickness(0, 4, 4, 0) };
            add.Click += async (sender, e) => await AddEnteredStore();
            var cancel = new Button { Content = AMResource.Cancel, Margin = new Thickness(0, 4, 4, 0) };
            cancel.Click += (sender, e) => FinishAddStore("AddAccountFlowFinished");
            var buttons = new StackPanel { Orientation = Orientation.Horizontal };
            buttons.Children.Add(add);
            buttons.Children.Add(cancel);
            addStorePanel.Children.Add(new TextBlock { Text = AMResource.StoreAddress });
            addStorePanel.Children.Add(address);
            addStorePanel.Children.Add(buttons);
            addStorePanel.Children.Add(addStoreError);

            var addStore = new Button { Content = AMResource.AddStore, Margin = new Thickness(4) };
            addStore.Click += (sender, e) => AddStore(false);
            var left = new DockPanel();
            DockPanel.SetDock(addStore, Dock.Bottom);
            left.Children.Add(addStore);
            left.Children.Add(stores);

            var root = new DockPanel();
            DockPanel.SetDock(addStorePanel, Dock.Top);
            DockPanel.SetDock(left, Dock.Left);
            root.Children.Add(addStorePanel);
            root.Children.Add(left);
            root.Children.Add(storePage);
            Content = root;

            Controller.State.PropertyChanged += OnStateChanged;
            ShowStorePage();
        }

        /// <summary>
        /// The add-store flow: asks for the store's address, activating the window first when asked.
        /// </summary>
        public void AddStore(bool activate)
        {
            if (activate)
            {
                Show();
                Activate();
            }
            address.Text = "";
            addStoreError.Text = "";
            addStorePanel.Visibility = Visibility.Visible;
            address.Focus();
        }

        /// <summary>
        /// Closes the browser of the store page; the next store made the current one gets a new one.
        /// </summary>
        public void CloseStorePage()
        {
            browser?.CloseBrowser();
            browser = null;
            storePage.Content = null;
        }

        /// <summary>
        /// The store factories check the address with its server in turn (a server's address
        /// stands for its config.xml); the store of the first that accepts it is added, made the
        /// current one and refreshed. AddAccountFlowFinished tells that the flow ended,
        /// LoginFailed that the address was refused.
        /// </summary>
        private async Task AddEnteredStore()
        {
            var state = (GlobalState)Controller.State;
            var url = address.Text.Trim();
            string validatedUrl = null;
            var status = ValidateURLStatus.FormatError;
            var factory = await Task.Run(() => state.ProviderFactories.FirstOrDefault(
                f => (status = f.ValidateURLEnteredByUser(url, out validatedUrl)) == ValidateURLStatus.Success));
            var provider = status == ValidateURLStatus.Success
                ? state.AddProvider(factory, new Uri(validatedUrl).Host, validatedUrl, false) : null;
            if (provider == null)
            {
                addStoreError.Text = string.Format(AMResource.StoreCannotBeAdded, status);
                FinishAddStore("LoginFailed");
                return;
            }
            addStorePanel.Visibility = Visibility.Collapsed;
            stores.SelectedItem = provider;
            Controller.Refresh(RefreshMode.Network, CredUIMode.Allow, null, UserIntent.AddAccount, provider);
            Controller.AMLSetStoreConfiguration();
            FinishAddStore("AddAccountFlowFinished");
        }

        private void FinishAddStore(string outcome)
        {
            if (outcome == "AddAccountFlowFinished")
                addStorePanel.Visibility = Visibility.Collapsed;
            Shared.EventManager.Raise(outcome, this);
        }

        private void OnStateChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IWritableGlobalState.CurrentProvider))
                Dispatcher.Invoke(ShowStorePage);
        }

        /// <summary>
        /// Loads the page of the current store into the browser, or closes it when no store is
        /// the current one.
        /// </summary>
        private void ShowStorePage()
        {
            var current = Controller.State.CurrentProvider;
            stores.SelectedItem = current;
            if (current == null)
            {
                CloseStorePage();
                return;
            }
            if (browser == null)
            {
                browser = new CTXBrowserFactory().GetBrowser();
                storePage.Content = browser.GetUIElement;
            }
            browser.LoadURL(current.ConfigURL);
        }

        protected override void OnClosed(EventArgs e)
        {
            Controller.State.PropertyChanged -= OnStateChanged;
            base.OnClosed(e);
            closed?.Invoke();
        }

        bool IStoresUi.IsOpen => IsVisible;

        void IStoresUi.Open() => Show();

        void IStoresUi.Activate() => Activate();

        void IStoresUi.ActivateAndRefresh()
        {
            Activate();
            Refresh();
        }

        /// <summary>
        /// Shows the stores and the current store's page as they are now.
        /// </summary>
        public void Refresh()
        {
            Dispatcher.Invoke(() =>
            {
                stores.Items.Refresh();
                ShowStorePage();
            });
        }

        event Action IStoresUi.Closed
        {
            add { closed += value; }
            remove { closed -= value; }
        }
    }
}
