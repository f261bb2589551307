namespace Dazzle.DeliveryServicesClient
{
    /// <summary>
    /// An app of the delivery-services kind of store, which this program does not have: no such
    /// app is made, and the files only check for one.
    /// </summary>
    public abstract partial class Resource
    {
        /// <summary>
        /// The bytes of the app's .ico file; allowCredUi false means no sign-in prompt.
        /// </summary>
        public abstract byte[] GetIcon(bool allowCredUi);
    }
}
