using System.Collections.ObjectModel;

namespace Dazzle
{
    /// <summary>
    /// The observable collection of the model's lists.
    /// </summary>
    public class SmartObservableCollection<T> : ObservableCollection<T>
    {
    }

    /// <summary>
    /// An observable collection that belongs to an object, such as a resource's playlists.
    /// </summary>
    public class OwnedObservableCollection<TOwner, T> : SmartObservableCollection<T>
    {
        public OwnedObservableCollection(TOwner owner)
        {
        }
    }
}
