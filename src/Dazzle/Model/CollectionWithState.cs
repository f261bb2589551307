using System.Collections.ObjectModel;

namespace Dazzle.Model
{
  /// <summary>
  /// A list that the UI binds to, with the state of its filling; both raise change notices.
  /// </summary>
  public class CollectionWithState<T> : ObservableBase
  {
    ListState state;

    public ObservableCollection<T> Collection { get; } = new ObservableCollection<T>();

    public ListState State
    {
      get { return state; }
      set { SetProperty(ref state, value); }
    }
  }
}
