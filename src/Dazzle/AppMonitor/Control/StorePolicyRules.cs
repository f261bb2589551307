using System;
using System.Runtime.Versioning;
using Dazzle.AppMonitor.WpfUi.Windows.EditFarms;

namespace Dazzle.AppMonitor.Control
{
    /// <summary>
    /// Centralized policy methods for store operations. These methods encapsulate
    /// business rules that were previously scattered throughout the UI code.
    /// </summary>
    [SupportedOSPlatform("windows")]
    public static class StorePolicyRules
    {
        /// <summary>
        /// Returns true if a store is administratively prevented from deletion.
        /// Mirror added stores (MS or True) are prevented from deletion when ConfiguredByMerchandisingServer is true
        /// or when they are not the primary store.
        /// </summary>
        public static bool IsPreventedFromDeletion(ConfigUiStore store)
        {
            var provider = store?.SourceProvider;
            if (provider == null)
            {
                return false;
            }

            var administrator = provider.ConfiguredByAdministator;

            // Admin-configured stores (adm, gpfx, cli) are always prevented from deletion
            if (string.Compare(administrator, "adm", StringComparison.OrdinalIgnoreCase) == 0 ||
                string.Compare(administrator, "gpfx", StringComparison.OrdinalIgnoreCase) == 0 ||
                string.Compare(administrator, "cli", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }

            // Mirror-added stores (MS or True) are prevented from deletion when ConfiguredByMerchandisingServer is true.
            // When ConfiguredByMerchandisingServer is false, the primary mirror store can be deleted.
            return (string.Compare(administrator, "True", StringComparison.OrdinalIgnoreCase) == 0 ||
                    string.Compare(administrator, "MS", StringComparison.OrdinalIgnoreCase) == 0) &&
                   (Config.ConfiguredByMerchandisingServer || !store.IsPrimary);
        }

        /// <summary>
        /// Returns true if a store can be deleted by the user.
        /// Blocked if AllowAddStore is "none" or the store is administratively prevented from deletion.
        /// </summary>
        public static bool IsDeletable(ConfigUiStore store)
        {
            // When AllowAddStore is none, no store can be deleted at all, whatever its admin flag.
            return Config.AllowAddStore != AllowAddStore.none && !IsPreventedFromDeletion(store);
        }

        /// <summary>
        /// Returns true when admin-enforced SelfServiceFlags prevent editing this store.
        /// Applies only to ADM, CLI, SSPCLI stores with the corresponding flag bit set.
        /// Used for both the name/URL lock (IsNameReadOnly) and the Description lock (IsDescriptionReadOnly).
        /// </summary>
        public static bool IsEditSuppressedBySelfServiceFlags(ConfigUiStore store)
        {
            var provider = store?.SourceProvider;
            if (provider == null)
            {
                return false;
            }

            // Only bit 1 of SelfServiceFlags is tested. Other bits have no effect here.
            if ((Config.SelfServiceFlags & 1) == 0)
            {
                return false;
            }

            var administrator = provider.ConfiguredByAdministator;
            // This comparison is ordinal and case-sensitive, so "adm" or "cli" do not lock editing
            // here.
            return administrator == "ADM" || administrator == "CLI" || administrator == "SSPCLI";
        }

        /// <summary>
        /// Returns true when the store's Name field is locked by admin enforcement.
        /// </summary>
        public static bool IsNameEnforcedByAdmin(ConfigUiStore store)
        {
            // A null store or null flag counts as not enforced. Only "True" in any case locks the
            // name.
            return (store?.NameEnforcedByAdmin ?? "false").Equals("True", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Returns true when the store's Name and URL fields should be read-only.
        /// Combines admin enforcement and SelfServiceFlags.
        /// </summary>
        public static bool IsNameReadOnly(ConfigUiStore store)
        {
            return IsNameEnforcedByAdmin(store) || IsEditSuppressedBySelfServiceFlags(store);
        }

        /// <summary>
        /// Description is locked only by SelfServiceFlags, not by admin name enforcement.
        /// </summary>
        public static bool IsDescriptionReadOnly(ConfigUiStore store)
        {
            return IsEditSuppressedBySelfServiceFlags(store);
        }
    }
}
