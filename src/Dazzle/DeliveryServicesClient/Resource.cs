using Dazzle.ResourceProvider;

namespace Dazzle.DeliveryServicesClient
{
    /// <summary>
    /// An app of a delivery-services store, a kind of store that this program does not have: the
    /// GoToMeeting and jump-list code check for it, with the members that they read.
    /// </summary>
    public abstract class Resource : ResourceBase
    {
        public readonly ClientTypes ClientTypes = new ClientTypes();

        /// <summary>
        /// The bytes of the app's .ico file; allowCredUi false means no sign-in prompt.
        /// </summary>
        public abstract byte[] GetIcon(bool allowCredUi);
    }
}
