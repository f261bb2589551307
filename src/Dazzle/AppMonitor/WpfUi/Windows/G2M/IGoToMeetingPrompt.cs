/*
 * Lists the window members the view model uses: modal show, close, and setting the dialog result.
 */
namespace Dazzle.AppMonitor.WpfUi.Windows.G2M
{
    public interface IGoToMeetingPrompt
    {
        bool? ShowDialog();
        void Close();
        /// <summary>
        /// Set-only, because the view model writes the result but never reads it back.
        /// </summary>
        bool? DialogResult { set; }
    }
}
