/*
 * Allows enrollment only on non-server Windows 10 or later, when running as administrator and with
 * the MDM auto-enroll toggle on. All three inputs are computed and traced on every read of
 * IsValid.
 */
namespace Dazzle.AppMonitor.Control
{
    public class CemEnrollmentValidator : ICemEnrollmentValidator
    {
        public bool IsValid
        {
            get
            {
                bool isWindows10OrLater = ConfigUtils.IsWindows10OrLater() && !ConfigUtils.IsWindowsServer();
                bool isAdmin = ConfigUtils.IsAdmin();
                bool isMDMAutoEnrollToggleOn = ConfigUtils.IsMdmAutoEnrollToggleOn();
                Dazzle.Logger.Tracer.Misc.Trace($"StartEnrollmentThread, isWindows10OrLater={isWindows10OrLater}, isAdmin={isAdmin}, isMDMAutoEnrollToggleOn={isMDMAutoEnrollToggleOn}");
                return isWindows10OrLater && isAdmin && isMDMAutoEnrollToggleOn;
            }
        }
    }
}
