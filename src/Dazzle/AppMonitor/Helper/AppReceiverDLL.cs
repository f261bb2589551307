/*
 * Declares entry points into ReceiverShim.dll so managed code can call the native shim for app
 * monitor registration, tray menus, notifications, store and account settings, and connectivity
 * checks. Each member is a static extern stub with no managed body, so each call goes straight to
 * the native export of the same name. The DLL is loaded on the first call, and a missing DLL or
 * export surfaces as a DllNotFoundException or EntryPointNotFoundException at that call site.
 * Strings go out as null-terminated UTF-16, and most bool results are read back as one-byte
 * values.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Dazzle.AppMonitor.Helper
{
    //Wrapper for ReceiverShim DLL methods
    internal static class AppReceiverDLL
    {
        #region Exposed Functions

        /// <summary>
        /// simple no arguments, no return, no error method to determine if the DLL is in place
        /// </summary>
        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool Noop();

        /// <summary>
        /// Gets the current join status for the application
        /// </summary>
        /// <returns>See RJH status IDs</returns>
        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int RJH_GetStatus();

        /// <summary>
        /// The result is the shim's answer read as a one-byte bool; if the DLL itself cannot be
        /// loaded, the call throws rather than returning false.
        /// </summary>
        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool AppReceiverInstalled();

        /// <summary>
        /// Main function for registering the app monitor
        /// </summary>
        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool RegisterAppMonitor(
            IntPtr handle,
            [MarshalAs(UnmanagedType.LPWStr)]
            string title,
            bool wantConfig,
            bool wantLoginLogoffCallback,
            bool SelfServiceMode,
            [MarshalAs(UnmanagedType.LPWStr)]
            string menulaunch,
            [MarshalAs(UnmanagedType.LPWStr)]
            string menuconfig,
            [MarshalAs(UnmanagedType.LPWStr)]
            string menuexit,
            [MarshalAs(UnmanagedType.LPWStr)]
            string menudelpw,
            [MarshalAs(UnmanagedType.LPWStr)]
            string menuRefresh);

        /// <summary>
        /// Unregister the application
        /// </summary>
        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void UnRegisterAppMonitor();

        /// <summary>
        /// Registers which app menu should be displayed
        /// </summary>
        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void RegisterMenu(int which);

        /// <summary>
        /// The window handle is passed through unchanged, and both strings are marshalled as UTF-16
        /// pointers that stay valid only for the duration of the call.
        /// </summary>
        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool PopupNewApps(
            IntPtr handle,
            [MarshalAs(UnmanagedType.LPWStr)]
            string title,
            [MarshalAs(UnmanagedType.LPWStr)]
            string message);

        /// <summary>
        /// Takes only the message text; the one-byte bool result is the shim's success flag, which
        /// callers must check because no exception is raised on failure.
        /// </summary>
        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool StartPulseIcon([MarshalAs(UnmanagedType.LPWStr)]
                                                  string msg);

        /// <summary>
        /// Same shape as StartPulseIcon: a single UTF-16 message in and a one-byte bool out.
        /// </summary>
        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool UpdatePulseIcon([MarshalAs(UnmanagedType.LPWStr)]
                                                   string msg);

        /// <summary>
        /// Takes no arguments, so it acts on whatever pulse state the shim is holding natively.
        /// </summary>
        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool StopPulseIcon();

        /// <summary>
        /// Returns nothing, so callers get no sign of whether the balloon was shown; note that text
        /// comes before title here, the reverse of ShowProgressNotification.
        /// </summary>
        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void Bubble(
            [MarshalAs(UnmanagedType.LPWStr)]
            string text,
            [MarshalAs(UnmanagedType.LPWStr)]
            string title);

        /// <summary>
        /// The returned uint is the id that CloseProgressNotification takes back. Omitted optional
        /// arguments default to empty strings, not null, so native code gets a pointer to an empty
        /// string in those cases.
        /// </summary>
        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern uint ShowProgressNotification(
            [MarshalAs(UnmanagedType.LPWStr)]
            string title,
            [MarshalAs(UnmanagedType.LPWStr)]
            string text,
            [MarshalAs(UnmanagedType.LPWStr)]
            string transactionId = "",
            [MarshalAs(UnmanagedType.LPWStr)]
            string iconPath = "",
            [MarshalAs(UnmanagedType.LPWStr)]
            string appOrDesktopTitle = "");

        /// <summary>
        /// id is the value returned by ShowProgressNotification; transactionId defaults to an empty
        /// string, the same default the show call uses.
        /// </summary>
        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void CloseProgressNotification(
            uint id,
            [MarshalAs(UnmanagedType.LPWStr)]
            string transactionId = "");

        /// <summary>
        /// Neither string has a default here, so callers must supply both the transaction id and
        /// the error text.
        /// </summary>
        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void NotifyLaunchError(
            [MarshalAs(UnmanagedType.LPWStr)]
            string transactionId,
            [MarshalAs(UnmanagedType.LPWStr)]
            string errorMessage);

        /// <summary>
        /// Restarts the client and then launches the app under the same transaction id; true when
        /// the receiver took the request.
        /// </summary>
        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool RestartCwaAndLaunchResource(
            [MarshalAs(UnmanagedType.LPWStr)]
            string resourceName,
            [MarshalAs(UnmanagedType.LPWStr)]
            string transactionId);

        /// <summary>
        /// Gets the GUID associated with the registered AppMonitor window
        /// </summary>
        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetAppRRegisterGUID();

        /// <summary>
        /// The whole service record is passed as one string; the bool result is read from a single
        /// byte.
        /// </summary>
        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool ServiceRecordUpdate(
            [MarshalAs(UnmanagedType.LPWStr)]
            string serviceRecord);

        /// <summary>
        /// Takes only the record's id string, unlike ServiceRecordUpdate, which takes the full
        /// record.
        /// </summary>
        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool ServiceRecordRemove(
            [MarshalAs(UnmanagedType.LPWStr)]
            string serviceRecordId);
        /// <summary>
        /// Checks the network and, when connect is true, starts the VPN; the result is a
        /// VPNStatus value.
        /// </summary>
        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U4)]
        internal static extern uint ConnectivityCheck(bool connect);
        #endregion

        #region Settings Code Imports

        /// <summary>
        /// Takes no arguments and returns the shim's result as a one-byte bool.
        /// </summary>
        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool StartConfigWizard();

        /// <summary>
        /// location is passed by reference, so its current value goes in and whatever the shim
        /// writes comes back in the caller's variable.
        /// </summary>
        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool GetNetworkLocationForStore(
            [MarshalAs(UnmanagedType.LPWStr)]
            string store,
            ref uint location);

        /// <summary>
        /// gatewayURL is a caller-allocated buffer whose Capacity sets how many characters the
        /// native side may write back. Because no size argument is passed, the caller must reserve
        /// enough capacity before the call.
        /// </summary>
        [DllImport("ReceiverShim.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool GetCurrentGatewayforStore(
            [MarshalAs(UnmanagedType.LPWStr)]
            string store,
            StringBuilder gatewayURL);

        /// <summary>
        /// option has no MarshalAs, so it goes out as a four-byte Win32 BOOL, while the return
        /// value is read as one byte.
        /// </summary>
        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool EnableAccount(
            [MarshalAs(UnmanagedType.LPWStr)]
            string accId,
            bool option);


        /// <summary>
        /// size travels separately from the buffer, so it should match primaryStoreID.Capacity. If
        /// it is larger, the shim may write past the space the marshaller allocated.
        /// </summary>
        [DllImport("ReceiverShim.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern void GetPrimaryStore(
            [MarshalAs(UnmanagedType.LPWStr)]
            StringBuilder primaryStoreID,
            int size);

        /// <summary>
        /// logon goes out as a four-byte BOOL; the result comes back as a one-byte bool.
        /// </summary>
        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool AppReceiverLogonMenu(bool logon);

        /// <summary>
        /// Takes no arguments; the result is the shim's one-byte success flag.
        /// </summary>
        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool AppReceiverLogoff();

        /// <summary>
        /// Same signature as AppReceiverLogoff: no arguments and a one-byte bool result.
        /// </summary>
        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool AppReceiverForceLogoff();

        /// <summary>
        /// Takes no arguments and returns a one-byte bool like the other logoff calls.
        /// </summary>
        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool AppReceiverLogoffVPN();

        /// <summary>
        /// Both the account id and the URL are passed as UTF-16 strings, in that order.
        /// </summary>
        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool SetTokenServiceURL(
            [MarshalAs(UnmanagedType.LPWStr)]
            string accountId,
            [MarshalAs(UnmanagedType.LPWStr)]
            string url);

        /// <summary>
        /// Takes no arguments; the result is read as a one-byte bool.
        /// </summary>
        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool IsUsingLegacyVpn();


        /// <summary>
        /// Add/Remove ConfigureCR operation based on the options specified in CR configuration
        /// </summary>
        /// <param name="URL"> Service URL should be specified as a string</param>
        /// <param name="option">1 to add CR, 0 to remove CR.</param>
        /// <param name="windowHandle">Window Handle of the UI </param>
        /// <returns>Returns true if CR operation was successful, otherwise false</returns>
        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool ConfigureCR(
            [MarshalAs(UnmanagedType.LPWStr)]
            string URL,
            int option,
            int windowHandle);

        /// <summary>
        /// The return has no MarshalAs, so it is read as a four-byte Win32 BOOL. dwZone is a uint,
        /// while GetUrlZone returns int, so callers cast between the two.
        /// </summary>
        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool IsJavaScriptEnabledInZone(uint dwZone);

        /// <summary>
        /// Returns the zone as a plain int, which callers convert to uint before passing it to
        /// IsJavaScriptEnabledInZone.
        /// </summary>
        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetUrlZone(
            [MarshalAs(UnmanagedType.LPWStr)]
            string szUrl);

        /// <summary>
        /// Both the bool parameter and the bool result use the default four-byte BOOL marshalling.
        /// </summary>
        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool IsIEESCEnabled(bool bUserAdmin);

        /// <summary>
        /// Takes the accounts XML and its source URL as separate UTF-16 strings; the result is a
        /// four-byte BOOL.
        /// </summary>
        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool ConfigureCloudStoreFromAccountConfig(
            [MarshalAs(UnmanagedType.LPWStr)]
            string roamingAccountsXML,
            [MarshalAs(UnmanagedType.LPWStr)]
            string roamingAccountsUrl);

        /// <summary>
        /// Takes a single store URL and returns a four-byte BOOL.
        /// </summary>
        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool ConfigureCustomPortalFromAccountConfig(
    [MarshalAs(UnmanagedType.LPWStr)]
            string storeUrl);

        /// <summary>
        /// accountId is UTF-16, and option goes out as a four-byte BOOL.
        /// </summary>
        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool TrustAccount(
            [MarshalAs(UnmanagedType.LPWStr)]
            string accountId,bool option);

        /// <summary>
        /// Takes no arguments; the bool is read with default four-byte BOOL marshalling.
        /// </summary>
        [DllImport("ReceiverShim.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool SendNotificationToClients();
        #endregion
    }
}
