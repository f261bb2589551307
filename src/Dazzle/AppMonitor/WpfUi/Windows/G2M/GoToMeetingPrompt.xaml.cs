using System.Windows;
using Dazzle.AppMonitor.Control;
using Dazzle.AppMonitor.WpfUi.WpfUtils;
using Dazzle.Model;

namespace Dazzle.AppMonitor.WpfUi.Windows.G2M
{
    using System.Windows.Forms.Integration;

    using Dazzle.Model;

    /// <summary>
    /// Interaction logic for GoToMeetingPrompt.xaml
    /// </summary>
    //since this window DataContext is not IGoToMeetingPrompt, we need to do keyboard interop to make tab/shift-tab work
    //http://msdn.microsoft.com/en-us/library/aa970873.aspx
    //http://msdn.microsoft.com/en-us/library/ms742836.aspx
    public partial class GoToMeetingPrompt : Window, IGoToMeetingPrompt
    {
        public GoToMeetingPrompt()
            : this(ObrotroOnlineProduct.GoToMeeting, ObrotroOnlinePromptMode.FreeTrial)
        {
        }

        private GoToMeetingPrompt(ObrotroOnlineProduct product, ObrotroOnlinePromptMode mode)
        {
#if UNIT_TEST
#else
            WpfRenderer.Init(this);
#endif
            this.InitializeComponent();

            GoToMeetingViewModel vm = new GoToMeetingViewModel(this, product, mode);
            DataContext = vm;

            ElementHost.EnableModelessKeyboardInterop(this);
        }

        /// <summary>
        /// Display a window asking the user if he really wants to join/start a GoToMeeeting
        /// </summary>
        /// <returns>True if the user wants to continue</returns>
        public static bool PromptUserAboutGoToMeeting(ObrotroOnlineProduct product, ObrotroOnlinePromptMode mode)
        {
            if (mode == ObrotroOnlinePromptMode.NoPrompt)
            {
                throw new System.ArgumentException("Can not be in NoPrompt mode", "mode");
            }

            GoToMeetingPrompt gtm = new GoToMeetingPrompt(product, mode);
            if (Controller.MainWindow != null)
            {
                gtm.Owner = Controller.MainWindow;
                gtm.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            bool? result = gtm.ShowDialog();
            return (result == true);
        }
    }
}
