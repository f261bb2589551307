using Dazzle.ResourceProvider;

namespace Dazzle.DeliveryServicesClient
{
    /// <summary>
    /// An app of a delivery-services store, a kind of store that this program does not have: the
    /// GoToMeeting code checks for it, with the members that it reads.
    /// </summary>
    public abstract class Resource : ResourceBase
    {
        public readonly ClientTypes ClientTypes = new ClientTypes();
    }
}
