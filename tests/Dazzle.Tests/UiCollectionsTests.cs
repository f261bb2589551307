/*
 * Tests of two observable collections the UI binds to. One joins the categories of every store and
 * raises changes as stores and their categories come and go. The other raises one Remove per item
 * on Clear. Record turns every change event into text of the form Action:items, so a whole
 * sequence can be compared in one assertion.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Dazzle.AppMonitor.WpfUi;
using Dazzle.PNAgent;
using Xunit;

namespace Dazzle.Tests
{
  public class UiCollectionsTests
  {
    static void Record(INotifyCollectionChanged collection, List<string> events)
    {
      // An event with no new items lists its old ones. An event with an empty list prints nothing
      // after the colon.
      collection.CollectionChanged += (sender, e) =>
        events.Add(e.Action + ":" + string.Join(",", (e.NewItems ?? e.OldItems).Cast<string>()));
    }

    [Fact]
    public void CategoriesOfAllStoresAreJoined()
    {
      using (var store = new StoreFixture())
      {
        var state = store.Start();
        // The aggregation watches the providers list and each store's own categories.
        var all = new SourceCategoryAggregation(state.Providers);
        var events = new List<string>();
        Record(all, events);

        var first = state.AddProvider(PNAProviderFactory.Static, "Test Store", store.ConfigUrl, false);
        StoreFixture.Refresh(state, first);
        var second = state.AddProvider(PNAProviderFactory.Static, "Test Store", store.BaseUrl + "Obrotro/PNAgent/other.xml", false);
        // Only what no other store lists comes and goes: "Office" stays while either store has it.
        second.Categories.Add("Office");
        second.Categories.Add("Tools");
        Assert.Equal(new[] { "Favorites", "Office", @"Office\Editors", "Tools" }, all.Categories);
        // Removing the first store takes away the categories only it has; adding it back brings
        // them back.
        state.Providers.Remove(first);
        state.Providers.Add(first);
        second.Categories.Remove("Office");
        first.Delete();
        Assert.Equal(new[] { "Tools" }, all.Categories);
        // Adds that bring nothing new still raise events, with empty lists. Office leaves only
        // when the last store holding it goes, together with the rest of the first store's
        // categories.
        Assert.Equal(new[] { "Add:", "Add:Favorites", "Add:Office", @"Add:Office\Editors", "Add:", "Add:", "Add:Tools",
          @"Remove:Favorites,Office\Editors", @"Add:Favorites,Office\Editors", "Remove:", @"Remove:Favorites,Office,Office\Editors" }, events);

        // After Dispose no more events arrive, so the count stays at 11.
        all.Dispose();
        second.Categories.Add("Games");
        Assert.Equal(11, events.Count);
      }
    }

    [Fact]
    public void ClearRemovesItemsOneByOne()
    {
      var list = new ObservableCollectionWithoutReset<string> { "a", "b" };
      var events = new List<string>();
      Record(list, events);

      // Clear raises one Remove per item, in order, instead of a single Reset.
      list.Clear();
      Assert.Empty(list);
      Assert.Equal(new[] { "Remove:a", "Remove:b" }, events);
    }
  }
}
