/*
 * Names common SubscriptionState values, each a single flag or flags OR-ed onto LogicallyGot.
 */
namespace Dazzle.Model {
    public static class TestSubscriptionState {
        public const SubscriptionState NotSubscribed = SubscriptionState.Null;
        public const SubscriptionState RequestedSubscription = SubscriptionState.Adding;
        public const SubscriptionState Subscribed = SubscriptionState.LogicallyGot;
	public const SubscriptionState SubscribedButRemoveFromProvider = SubscriptionState.LogicallyGot | SubscriptionState.RemovedFromProvider;
        public const SubscriptionState SubscribedAndUpdateAvailable = SubscriptionState.LogicallyGot | SubscriptionState.UpdateAvailable;
        /// <summary>
        /// A state with UpdateSelected always carries UpdateAvailable too, so a bitwise test for
        /// the UpdateAvailable flag also matches it.
        /// </summary>
        public const SubscriptionState SubscribedAndUpdateSelected = SubscriptionState.LogicallyGot | SubscriptionState.UpdateAvailable | SubscriptionState.UpdateSelected;
        public const SubscriptionState SubscribedButExcludeFromThisHost = SubscriptionState.LogicallyGot | SubscriptionState.NoPlugin;
        /// <summary>
        /// Equal in value to SubscribedButExcludeFromThisHost, so the two cannot be told apart at
        /// run time, and both cannot be case labels of one switch.
        /// </summary>
        public const SubscriptionState SubscribedButNotOnThisHost = SubscriptionState.LogicallyGot | SubscriptionState.NoPlugin;

        public const SubscriptionState RequestedUnsubscription = SubscriptionState.LogicallyGot | SubscriptionState.Removing;
        public const SubscriptionState RequestedCancellation = SubscriptionState.RequestCancel;
        public const SubscriptionState SubscribedButDisabled = SubscriptionState.LogicallyGot | SubscriptionState.DisabledProvider;
        public const SubscriptionState Impossible = SubscriptionState.Impossible;
    }
}
