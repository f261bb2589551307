/*
 * Defines unsigned codes for system tray icon and control panel events and requests as
 * compile-time constants, so callers can pass or compare them as plain uint values.
 */
namespace nsControlPanel
{
	/// <summary>
	/// Because these are const, their values are copied into calling code when it compiles, so
	/// changing one means rebuilding every consumer.
	/// </summary>
	public class InternalUEM_const
	{
		public const uint APPR_SYSTRAY_ICON_LEFT_CLICK = 1u;

		public const uint APPR_SYSTRAY_ICON_RIGHT_CLICK = 2u;

		public const uint APPR_SYSTRAY_ICON_DOUBLE_CLICK = 3u;

		public const uint APPR_SYSTRAY_ICON_ITEM_SELECTED = 4u;

		public const uint APPR_SYSTRAY_ICON_EXIT_SELECTED = 5u;

		public const uint APPR_SYSTRAY_ICON_MENU_CANCELLED = 6u;

		public const uint APPR_SYSTRAY_ICON_UPDATE_SELECTED = 7u;

		/// <summary>
		/// Value 8 is not assigned, so this code follows 7 directly.
		/// </summary>
		public const uint APPR_SYSTRAY_ICON_INSTALL_SELECTED_PENDING_UPDATES = 9u;

		public const uint APPR_SYSTRAY_ICON_LOGON_SELECTED = 10u;

		public const uint APPR_SYSTRAY_ICON_LOGOFF_SELECTED = 11u;

		public const uint APPR_CONTROL_PANEL_CLIENT_MENUS_REQUESTED = 12u;

		public const uint APPR_CONTROL_PANEL_DISMISS_ERROR_FROM_LOG = 13u;

		public const uint APPR_CONTROL_PANEL_RELOAD_CONFIG = 14u;

		public const uint APPR_CONTROL_PANEL_TEST_SERVER_CONNECTION = 15u;

		public const uint APPR_ACTIVE_APPS_NOTIFY_CLIENTS_LOGOFF = 16u;

		public const uint APPR_CONTROL_PANEL_PERIODIC_UPDATES_SETTING_REFRESH = 17u;

		public const uint APPR_SYSTRAY_ICON_CANCEL_SELECTED = 18u;

		public const uint APPR_SYSTRAY_ICON_MOUSE_ENTER = 19u;

		public const uint APPR_SYSTRAY_ICON_MOUSE_LEAVE = 20u;

		public const uint APPR_CONTROL_PANEL_IS_USER_ADMIN = 21u;

		public const uint APPR_CONTROL_PANEL_REFRESH_PROXY_SETTINGS = 22u;

		public const uint APPR_CONTROL_PANEL_START_PLUGIN = 23u;

		public const uint APPR_SYSTRAY_UPDATER_RUNNING = 24u;

		public const uint APPR_GET_MENU_LOGON_STATE = 25u;

		/// <summary>
		/// Values 26 through 31 are unassigned, so this code stands apart from the otherwise
		/// consecutive sequence.
		/// </summary>
		public const uint APPR_SYSTRAYUE_TRACES = 32u;
	}
}
