/*
 * Abstractions that let the enrollment controller's gate and confirmation prompt be swapped.
 */
namespace Dazzle.AppMonitor.Control
{
    public interface ICemEnrollmentValidator
    {
        bool IsValid { get; }
    }

    public interface IConfirmationDialogProvider
    {
        bool ShowConfirmationDialog(string message);
    }
}
