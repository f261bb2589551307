/*
 * Shows the enrollment confirmation dialog owned by the main window, marshalling to the UI
 * dispatcher when called from another thread; a dialog closed without a result (null) counts as
 * false.
 */
using System;
using System.Windows.Threading;
using Dazzle.AppMonitor.WpfUi.Windows.DeviceEnrollment;

namespace Dazzle.AppMonitor.Control
{
    public class CemEnrollmentConfirmationDialogProvider : IConfirmationDialogProvider
    {
        public bool ShowConfirmationDialog(string message)
        {
            var state = Controller.State;
            if (state?.Dispatcher != null && !state.Dispatcher.CheckAccess())
            {
                return (bool)state.Dispatcher.Invoke(new Func<bool>(() => ShowConfirmationDialog(message)));
            }
            return new DeviceEnrollment(message) { Owner = state?.MainWindow }.ShowDialog() ?? false;
        }
    }
}
