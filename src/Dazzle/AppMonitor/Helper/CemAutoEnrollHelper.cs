/*
 * Gathers what MDM auto-enrollment needs and then launches it. Initialize checks entitlement,
 * reads the service host for the primary store, gets a token and user name from the matching store
 * provider, and fetches the enrollment profile. GetEnrollmentProfile, TermsOfUseUri and
 * EnrollWithMdmManagement all use the stored host, token and user name, so Initialize must succeed
 * before they are used. The device's current registration is read through a native call.
 * Enrollment itself runs in a separate helper executable, which is awaited for a bounded time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Text;
using System.Windows.Interop;
using Dazzle.Model;
using Dazzle.AppMonitor.Control;
using Newtonsoft.Json;
using Dazzle.Analytics;

namespace Dazzle.AppMonitor.Helper
{
    public class CemAutoEnrollHelper : IAutoEnrollHelper
    {
        #region CEM Auto Enroll Helper
        private string dsAuthToken = string.Empty;
        /// <summary>
        /// Set through the out parameter of IsCemEntitled; it selects both the service host and the
        /// provider to ask.
        /// </summary>
        private string primaryStoreId;
        private string cemFqdn;
        private string userName = string.Empty;
        private readonly ICemEntitlementHelper _entitlementHelper;
        private readonly IProvidersFactory _providersFactory;
        #endregion
        #region DLL imports
        /// <summary>
        /// 300000 ms, so EnrollWithMdmManagement waits at most five minutes for the helper process.
        /// </summary>
        private const int maxWaitTimeForEnrollmentProcessToFinish = 300000;

        /// <summary>
        /// Writes the registration flag through the ref argument and, when registered, the UPN into
        /// the buffer sized by cchUPN; 0 means the call succeeded.
        /// </summary>
        [DllImport("MDMRegistration.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern UInt32 IsDeviceRegisteredWithManagement([MarshalAs(UnmanagedType.Bool)] ref bool bIsDeviceRegisteredWithManagement, int cchUPN, StringBuilder pszUPN);
        #endregion

        public CemAutoEnrollHelper(ICemEntitlementHelper entitlementHelper, IProvidersFactory providersFactory)
        {
            _entitlementHelper = entitlementHelper;
            _providersFactory = providersFactory;
        }

        /// <summary>
        /// Returns true only when every step succeeds: entitlement, a non-blank host, a non-blank
        /// token and a parsed profile. The token and user name are copied even when blank, so a
        /// later TermsOfUseUri may carry an empty upn.
        /// </summary>
        public bool Initialize()
        {
            if (_entitlementHelper.IsCemEntitled(out primaryStoreId))
            {
                cemFqdn = _entitlementHelper.GetCemSrvFqdn(primaryStoreId);
                if (!string.IsNullOrWhiteSpace(cemFqdn))
                {
                    STFMessage stfMessage = GetCemInformation();
                    dsAuthToken = stfMessage.SecondaryToken;
                    userName = stfMessage.UserName;
                    if (!string.IsNullOrWhiteSpace(dsAuthToken))
                    {
                        Dazzle.Logger.Tracer.Misc.CdfTraceMsg("Getting enrollment Profile and Terms-Of-Use from CEM.");
                        return GetEnrollmentProfile();
                    }
                }
                else
                {
                    Dazzle.Logger.Tracer.Misc.Error("Failed to get CEM FQDN from registry");
                }
            }
            else
            {
                Dazzle.Logger.Tracer.Misc.Trace("[Warning] No Entitlement for Obrotro Endpoint Management, exiting MDM thread");
            }
            return false;
        }
        /// <summary>
        /// Only the current provider is asked, and only when it is enabled and its ServiceRecordId
        /// equals primaryStoreId. Otherwise, or on any exception, the freshly constructed message
        /// is returned and Initialize's token check decides.
        /// </summary>
        private STFMessage GetCemInformation()
        {
            STFMessage stfMessage = new STFMessage();
            try
            {
                IProvider currentProvider = _providersFactory.GetCurrentProvider();
                if (currentProvider?.ServiceRecordId == primaryStoreId && currentProvider != null && currentProvider.Enabled)
                {
                    currentProvider.SendCemInformation(ref stfMessage, primaryStoreId, true);

                    // A nonzero ErrCode or a blank token is only logged here; the caller rejects a
                    // blank token.
                    if (stfMessage.ErrCode == 0 && !string.IsNullOrWhiteSpace(stfMessage.SecondaryToken))
                    {
                        Dazzle.Logger.Tracer.Misc.CdfTraceMsg("Get dsauth token for cem success, token length{0}!", stfMessage.SecondaryToken.Length);
                    }
                    else
                    {
                        Dazzle.Logger.Tracer.Misc.Error("Failed to get dsauth token for cem, Error Code {0}, Err Msg {1}", stfMessage.ErrCode, stfMessage.ErrMsg);
                    }
                }
                else
                {
                    Dazzle.Logger.Tracer.Misc.CdfTraceMsg("Current store is not primary store.");
                }
            }
            catch (Exception ex)
            {
                Dazzle.Logger.Tracer.Misc.Error("Get dsauth token for cem failed with error {0}", ex.ToString());
            }
            return stfMessage;
        }

        public void EnrollWithMdmManagement()
        {
            Process process = new Process();
            process.StartInfo.FileName = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "CemAutoEnrollHelper.exe");
            process.StartInfo.Arguments = Process.GetCurrentProcess().SessionId + " " + string.Format("https://{0}", cemFqdn);
            process.StartInfo.ErrorDialog = true;
            process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.Verb = "runas";
            // Needed for Exited to be raised; without it Process_Exited never runs.
            process.EnableRaisingEvents = true;
            process.Exited += Process_Exited;
            process.Start();
            process.WaitForExit(maxWaitTimeForEnrollmentProcessToFinish);
        }

        /// <summary>
        /// Success is judged by reading the device registration again, not by the helper's exit
        /// code.
        /// </summary>
        private void Process_Exited(object sender, EventArgs e)
        {
            if (GetMdmEnrollState())
            {
                // Log CEM auto enroll state
                CtxAnalytics.GetAnalytics().LogEvent(CtxAnalyticsConst.CATEGORY_CWA_USAGE, CtxAnalyticsConst.ACTION_CWA_AUTO_ENROLL_USAGE, CtxAnalyticsConst.LABEL_USER_ENROLL_SUCCESS, 1);
            }
            // The helper has exited, so its process handle is released here.
            (sender as Process)?.Dispose();
        }

        /// <summary>
        /// Reads only the first profile in the returned JSON array and copies its DeviceManagement
        /// flag. Any failure returns false and leaves IsDeviceManagement unchanged, including a
        /// network error, bad JSON, or an empty or null list where index 0 throws.
        /// </summary>
        public bool GetEnrollmentProfile()
        {
            bool getSuccess = false;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(string.Format("https://{0}:8443/Obrotro/enrollmentprofile", cemFqdn));
                request.Method = "GET";
                // The token goes in the Authorization header under the ObrotroAuth scheme; token t
                // gives "ObrotroAuth t".
                request.Headers.Add(HttpRequestHeader.Authorization, string.Format("ObrotroAuth {0}", dsAuthToken));
                List<EnrollmentProfile> enrollmentProfileList;
                using (WebResponse response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                    enrollmentProfileList = JsonConvert.DeserializeObject<List<EnrollmentProfile>>(reader.ReadToEnd());
                IsDeviceManagement = enrollmentProfileList[0].WindowsEnrollmentType.DeviceManagement;
                Dazzle.Logger.Tracer.Misc.CdfTraceMsg($"Get enrollment profile for cem success, isDeviceManagement={IsDeviceManagement}");
                getSuccess = true;
            }
            catch (Exception ex)
            {
                Dazzle.Logger.Tracer.Misc.CdfTraceMsg("Get enrollment profile for cem failed with error:{0} ", ex.Message);
                getSuccess = false;
            }
            return getSuccess;
        }

        /// <summary>
        /// The buffer holds 257 characters while 256 is passed as its size. If the native call
        /// throws, hresult stays 0, so the success trace runs and false is returned.
        /// </summary>
        public bool GetMdmEnrollState()
        {
            bool isMdmEnrolled = false;
            int maxUPNLength = 256;
            UInt32 hresult = 0;
            StringBuilder upnStr = new StringBuilder(maxUPNLength + 1);
            try
            {
                hresult = IsDeviceRegisteredWithManagement(ref isMdmEnrolled, maxUPNLength, upnStr);
            }
            catch (Exception ex)
            {
                Dazzle.Logger.Tracer.Misc.Error("IsDeviceManaged failed with exception message: {0}", ex.Message);
            }

            if (hresult == 0)
            {
                Dazzle.Logger.Tracer.Misc.Trace("Calling IsDeviceRegisteredWithManagement successfully, isMdmEnrolled={0}", isMdmEnrolled);
                if (isMdmEnrolled)
                {
                    Dazzle.Logger.Tracer.Misc.Trace("Device is managed by MDM, UPN={0}", upnStr.ToString());
                }
            }
            else
            {
                Dazzle.Logger.Tracer.Misc.Error("IsDeviceRegisteredWithManagement failed: hresult={0}", hresult);
            }
            return isMdmEnrolled;
        }

        /// <summary>
        /// Set only by a successful GetEnrollmentProfile; otherwise it stays false.
        /// </summary>
        public bool IsDeviceManagement { get; private set; }

        /// <summary>
        /// userName is HTML-decoded, then URL-encoded to go in the query string.
        /// </summary>
        public string TermsOfUseUri => string.Format("https://{0}:8443/zdm/wpe/tou?type=win10Enroll&DeviceType=desktop&upn={1}", cemFqdn, WebUtility.UrlEncode(WebUtility.HtmlDecode(userName)));
    }
}
