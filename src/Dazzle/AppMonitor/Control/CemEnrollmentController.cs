/*
 * Starts a background STA thread that takes the device through optional MDM enrollment. The
 * validator decides whether the thread starts at all. The helper is then initialized, and the
 * current registration and the administrator's device-management setting are checked. Enrollment
 * is launched only if the user accepts the terms-of-use dialog. Each early exit is traced, and
 * exceptions inside the try are caught and logged so they do not escape the thread.
 */
using System;
using System.Threading;
using Dazzle.AppMonitor.Helper;
using Dazzle.Analytics;

namespace Dazzle.AppMonitor.Control
{
    public class CemEnrollmentController
    {
        readonly ICemEnrollmentValidator _validator;
        readonly IAutoEnrollHelper _autoEnrollHelper;
        readonly IConfirmationDialogProvider _dialogProvider;

        public CemEnrollmentController(ICemEnrollmentValidator validator, IAutoEnrollHelper autoEnrollHelper, IConfirmationDialogProvider dialogProvider)
        {
            _validator = validator;
            _autoEnrollHelper = autoEnrollHelper;
            _dialogProvider = dialogProvider;
        }

        public void StartEnrollmentThread()
        {
            if (_validator.IsValid)
            {
                Dazzle.Logger.Tracer.Misc.Trace("On Windows 10, starting MDM enrollment thread.");
                // Initialize must succeed first, because IsDeviceManagement and TermsOfUseUri come
                // from what it fetches; a false result ends the thread before they are read.
                var enrollThread = new Thread(new ThreadStart(delegate
                {
                    try
                    {
                        if (!_autoEnrollHelper.Initialize())
                        {
                            Dazzle.Logger.Tracer.Misc.Error("Something went wrong when Initializing, exiting MDM thread");
                            return;
                        }
                        if (_autoEnrollHelper.GetMdmEnrollState())
                        {
                            Dazzle.Logger.Tracer.Misc.Trace("Windows 10 was already registered with MDM management, exiting MDM thread");
                            return;
                        }
                        if (!_autoEnrollHelper.IsDeviceManagement)
                        {
                            Dazzle.Logger.Tracer.Misc.Trace("Windows 10 enrollment is not required by IT Administrator, exiting MDM thread");
                            return;
                        }
                        // The terms-of-use address is passed as the dialog message. A false
                        // result, including a dismissed dialog, skips enrollment without logging.
                        if (_dialogProvider.ShowConfirmationDialog(_autoEnrollHelper.TermsOfUseUri))
                        {
                            // Log User Choose CEM Enroll Windows 10 event
                            CtxAnalytics.GetAnalytics().LogEvent(CtxAnalyticsConst.CATEGORY_CWA_USAGE, CtxAnalyticsConst.ACTION_CWA_AUTO_ENROLL_USAGE, CtxAnalyticsConst.LABEL_USER_CHOOSE_ENROLL, 1);
                            Dazzle.Logger.Tracer.Misc.Trace("Enrolling Windows 10 to CEM.");
                            _autoEnrollHelper.EnrollWithMdmManagement();
                        }
                    }
                    catch (Exception ex)
                    {
                        Dazzle.Logger.Tracer.Misc.Error("Something went wrong when enrolling with MDM management: {0}", ex.Message);
                    }
                    Dazzle.Logger.Tracer.Misc.Trace("On Windows 10, exiting MDM enrollment thread.");
                }))
                {
                    IsBackground = true
                };
                // Background so the thread does not keep the process alive; STA so a WPF window
                // can be created on this thread when there is no dispatcher to marshal to.
                enrollThread.SetApartmentState(ApartmentState.STA);
                enrollThread.Start();
            }
        }
    }
}
