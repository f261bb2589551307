/*
 * Declares launcher status enums and P/Invoke entry points into the native ReceiverShim.dll for
 * progress notifications, a store's network location and a connectivity check. Strings cross the
 * boundary as UTF-16 pointers.
 */
using System.Runtime.InteropServices;

namespace Dazzle.Launcher
{
    #region Network Location Stuff
    /// <summary>
    /// Only the first member has an explicit value, and the rest take 1 to 5 in declaration order,
    /// so inserting or reordering members changes their numbers.
    /// </summary>
    public enum NetworkLocation
    {
        NetworkLocationDeciding = 0,
        NetworkLocationLAN,
        NetworkLocationOutside,
        NetworkLocationNone,
        NetworkLocationVPN,
        NetworkLocationHotspot
    };

    /// <summary>
    /// Values are explicit and have gaps (119 then 128, 137 then 144), so casting an arbitrary uint
    /// to this type can give a value with no named member.
    /// </summary>
    public enum VPNStatus
    {
        AR_STATUS_SUCCESS = 0,
        AR_STATUS_VPN_STARTED = 112,
        AR_STATUS_VPN_CONNECTED = 113,
        AR_STATUS_VPN_DISCONNECTED = 114,
        AR_STATUS_VPN_ERROR = 115,
        AR_STATUS_VPN_NOT_CONFIGURED = 116,
        AR_STATUS_VPN_NO_CREDENTIALS = 117,
        AR_STATUS_VPN_LAUNCHED = 118,
        AR_STATUS_VPN_EXITED = 119,
        AR_STATUS_NETWORK_ALIVE = 128,
        AR_STATUS_NETWORK_DEAD = 129,
        AR_STATUS_VPN_ALREADY_CONNECTED = 130,
        AR_STATUS_VPN_ERROR_INVALID_INPUT = 131,
        AR_STATUS_VPN_ERROR_NOT_INSTALLED = 132,
        AR_STATUS_VPN_ERROR_NOT_LAUNCHED = 133,
        AR_STATUS_VPN_ERROR_PORT_NOT_DETECTED = 134,
        AR_STATUS_VPN_ERROR_LOGIN_FAILED = 135,
        AR_STATUS_VPN_ERROR_LOGIN_REPLY_INVALID = 136,
        AR_STATUS_VPN_ERROR_MEMORY_ERROR = 137,
        AR_STATUS_VPN_ERROR_PROXY_AUTH_FAILED = 144,
        AR_STATUS_VPN_ERROR_CREDENTIALS_INVALID = 145,
        AR_STATUS_VPN_ERROR_UNKNOWN = 146,
        AR_STATUS_VPN_CLIENTLESS_SUCCESS = 147,
        AR_STATUS_VPN_CLIENTLESS_ERROR = 148
    }
    #endregion

    #region class AppReceiverDLL
    internal static class AppReceiverDLL
    {
        [DllImport("ReceiverShim.dll")]
        internal static extern uint ShowProgressNotification(
            [MarshalAs(UnmanagedType.LPWStr)] string title,
            [MarshalAs(UnmanagedType.LPWStr)] string text);

        [DllImport("ReceiverShim.dll")]
        internal static extern void CloseProgressNotification(uint id);

        /// <summary>
        /// The result is marshaled as a one-byte bool rather than the default four-byte Win32 BOOL,
        /// and the location comes back through the ref parameter as a raw uint.
        /// </summary>
        [DllImport("ReceiverShim.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool GetNetworkLocationForStore
            (
                [MarshalAs(UnmanagedType.LPWStr)] string store,
                ref uint location
            );
  
        /// <summary>
        /// The bool argument has no MarshalAs, so it is sent as the default four-byte Win32 BOOL.
        /// </summary>
        [DllImport("ReceiverShim.dll")]
        [return: MarshalAs(UnmanagedType.U4)]
        internal static extern uint ConnectivityCheck(bool connect);
    }
    #endregion
}
