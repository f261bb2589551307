using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Dazzle.AppMonitor.WpfUi
{
    /// <summary>
    /// Custom class so that we remove items one by one in the clear operation, instead of using Reset -
    /// we had an event ordering problem before, which this tries to address by using the Remove behaviour
    /// of ObservableCollection instead.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ObservableCollectionWithoutReset<T> : ObservableCollection<T>
    {
        protected override void ClearItems()
        {
            // Iterates a copy because Remove changes Items, and changing a list while enumerating
            // it throws.
            foreach (var t in new List<T>(this.Items))
                this.Remove(t);
        }
    }
}
