/*
 * Tests the model's rules without a store: three-way sync decisions and playlist merging between
 * local state, server state and a last-known backup, playlist path helpers, subscription-state
 * checks and transitions on a LocalResource, SubscriptionData storage, and a DummyProgressInfo
 * run. The resources are LocalResource objects built with a null provider and fixed values, so
 * only their state and playlists vary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Threading;
using Dazzle.Model;
using Dazzle.ResourceProvider;
using Xunit;

namespace Dazzle.Tests
{
  public class ModelTests
  {
    static string P(params string[] parts)
    {
      // Folds left to right: P("Work", "Tools", "Editors") is Create(Create("Work", "Tools"),
      // "Editors"), which a later assertion shows equals the backslash path.
      return parts.Aggregate((dir, name) => Playlist.Create(dir, name));
    }

    static LocalResource Resource(SubscriptionState state)
    {
      // Only the state varies between calls. The id, names and version are fixed.
      return new LocalResource(null, "rid", state, "App", "An app", null, "1", new string[0], null);
    }

    [Fact]
    public void SyncActionFollowsTheSideThatMoved()
    {
      var got = SubscriptionState.LogicallyGot;
      var none = SubscriptionState.Null;
      var subscribed = ServerSubscriptionState.Subscribed;
      var notSubscribed = ServerSubscriptionState.NotSubscribed;

      // The arguments are local state, server state and backup, in that order.
      Assert.Equal(SyncAction.NoChange, SyncLogic.ResolveRequiredSync(got, subscribed, none));
      // The backup agrees with the server, so the local side changed.
      Assert.Equal(SyncAction.AddToServer, SyncLogic.ResolveRequiredSync(got, notSubscribed, none));
      Assert.Equal(SyncAction.RemoveFromServer, SyncLogic.ResolveRequiredSync(none, subscribed, got));
      // The backup agrees with the local side, so the server changed.
      Assert.Equal(SyncAction.AddToHost, SyncLogic.ResolveRequiredSync(none, subscribed, none));
      Assert.Equal(SyncAction.RemoveFromHost, SyncLogic.ResolveRequiredSync(got, notSubscribed, got));
      // An app lost here for want of a plugin comes back from the server.
      Assert.Equal(SyncAction.AddToHost, SyncLogic.ResolveRequiredSync(none, subscribed, got | SubscriptionState.NoPlugin));
      // A transition waits; a revoked app waits for the server.
      Assert.Equal(SyncAction.NoChange, SyncLogic.ResolveRequiredSync(got | SubscriptionState.Adding, notSubscribed, none));
      Assert.Equal(SyncAction.NoChange, SyncLogic.ResolveRequiredSync(got, ServerSubscriptionState.Revoked, got));
      // Without a usable backup the server wins.
      Assert.Equal(SyncAction.RemoveFromHost, SyncLogic.ResolveRequiredSync(got, notSubscribed, SubscriptionState.Removing));
      // With no backup given, the server side is applied.
      Assert.Equal(SyncAction.AddToHost, SyncLogic.ResolveRequiredSync(none, subscribed));

      Assert.True(SyncAction.AddToServer.IsServerChange() && SyncAction.RemoveFromHost.IsLocalChange());
      Assert.False(SyncAction.NoChange.IsServerChange() || SyncAction.NoChange.IsLocalChange());
      // A LogicallyGot resource with its default server state counts as out of sync.
      Assert.True(Resource(got).IsStateOutOfSync());
    }

    [Fact]
    public void PlaylistsMergeThreeWays()
    {
      string[] local = { "A", "B", "D" }, server = { "A", "C", "E" }, lastKnown = { "A", "B", "E" };

      // Traced: A is kept by both sides. B was in the backup but not on the server, so the server
      // removed it. D was added locally. C is new on the server. E was removed locally, since the
      // backup had it. Local survivors come first, then server additions.
      Assert.Equal(new[] { "A", "D", "C" }, SyncLogic.ResolvePlaylists(local, server, lastKnown));
      // Without a backup the server's list wins as it is.
      Assert.Equal(new[] { "A", "C", "E" }, SyncLogic.ResolvePlaylists(local, server));
      // A null server list gives an empty result.
      Assert.Empty(SyncLogic.ResolvePlaylists(local, null));
      Assert.Equal(new[] { "D" }, SyncLogic.GetItemsToAddToServer(local, server, lastKnown));
      Assert.Equal(new[] { "E" }, SyncLogic.GetItemsToRemoveFromServer(local, server, lastKnown));
      Assert.Equal(new[] { "C", "E" }, SyncLogic.GetItemsToAddLocally(local, server));
      Assert.Equal(new[] { "B", "D" }, SyncLogic.GetItemsToRemoveLocally(local, server));

      var r = Resource(SubscriptionState.LogicallyGot);
      r.Playlists.Add("A");
      r.ServerPlaylists = new List<string> { "A" };
      // Local and server lists are compared: both hold only A at first, and adding B on the server
      // makes them differ.
      Assert.False(r.ArePlaylistsOutOfSync());
      r.ServerPlaylists.Add("B");
      Assert.True(r.ArePlaylistsOutOfSync());
    }

    [Fact]
    public void SubscriptionStateRules()
    {
      Assert.True(SubscriptionState.Null.CanSubscribe());
      Assert.False((SubscriptionState.DisabledProvider).CanSubscribe());
      Assert.True(TestSubscriptionState.Subscribed.CanUnsubscribe());
      Assert.False(TestSubscriptionState.RequestedUnsubscription.CanUnsubscribe());
      Assert.True(TestSubscriptionState.SubscribedAndUpdateSelected.ReadyToUpdate());
      Assert.False((TestSubscriptionState.SubscribedAndUpdateSelected | SubscriptionState.DisabledApp).ReadyToUpdate());
      Assert.True(TestSubscriptionState.Subscribed.InstalledAndNoUpdate());
      Assert.True(TestSubscriptionState.SubscribedButDisabled.LocallyInstalled());
      Assert.False(TestSubscriptionState.SubscribedButDisabled.LocallyInstalledAndEnabled());
      Assert.True(TestSubscriptionState.SubscribedButNotOnThisHost.IsSubscribedButNoPlugin());
      Assert.True(ServerSubscriptionState.NotSpecified.IsSubscribable());
      Assert.False(ServerSubscriptionState.Pending.IsSubscribable());
      Assert.True(ServerSubscriptionState.Revoked.IsDeniedOrRevoked() && ServerSubscriptionState.Revoked.IsUnsubscribable());
      Assert.True(ServerSubscriptionState.Pending.IsSubscribedOrPending() && !ServerSubscriptionState.Pending.IsLaunchable());

      var r = Resource(SubscriptionState.RequestCancel | SubscriptionState.RemovedFromProvider);
      Assert.False(r.IsVisibleInMyAppsView());
      // The whole state becomes Adding, clearing RequestCancel and RemovedFromProvider, and that
      // makes the resource visible again.
      r.MarkRequestedSubscriptionWithPlugin();
      Assert.Equal(SubscriptionState.Adding, r.State);
      Assert.True(r.IsVisibleInMyAppsView());
      // Passing true gives the subscribed state with an update selected.
      r.MarkSubscriptionSucceeded(true);
      Assert.Equal(TestSubscriptionState.SubscribedAndUpdateSelected, r.State);
      r.MarkRequestedUnsubscription();
      Assert.True(r.State.IsUnSubscribing() && r.State.IsATranssitionState());
      r.MarkNotSubscribed();
      Assert.False(r.State.IsLogicallySubscribed());
      Assert.True(r.State.CanSubscribe());
      r.MarkRequestedSubscription();
      // A failed request leaves it neither subscribed nor subscribing.
      r.MarkSubscriptionFailed();
      Assert.False(r.State.IsLogicallySubscribedOrSubscribing());

      r.ServerState = ServerSubscriptionState.Denied;
      // A Denied server state keeps the app visible and lets the user unsubscribe it.
      Assert.True(r.IsVisibleInMyAppsView() && r.CanUnSubscribe);
    }

    [Fact]
    public void PlaylistPathsUseBackslashes()
    {
      string editors = P("Work", "Tools", "Editors");

      Assert.Equal(P("Work", "Tools"), Playlist.GetDirectory(@"Work\Tools\Editors"));
      Assert.Equal("Editors", Playlist.GetName(@"Work\Tools\Editors"));
      // A root or blank directory yields the bare name.
      Assert.Equal("Top", Playlist.Create(@"\", "Top"));
      Assert.Equal("Top", Playlist.Create(" ", "Top"));
      Assert.True(Playlist.DirectoryContainsAtAnyLevel("Work", @"Work\Tools\Editors"));
      // Matching goes by whole path parts, so "Workshop" is not inside "Work".
      Assert.False(Playlist.DirectoryContainsAtAnyLevel("Work", @"Workshop\Editors"));
      // The empty directory holds every path except the root itself.
      Assert.True(Playlist.DirectoryContainsAtAnyLevel("", "Anything"));
      Assert.False(Playlist.DirectoryContainsAtAnyLevel("", @"\"));
      Assert.True(Playlist.DirectoryContainsImmediateChild("Work", @"Work\Tools"));
      Assert.False(Playlist.DirectoryContainsImmediateChild("Work", @"Work\Tools\Editors"));
      Assert.False(Playlist.DirectoryContainsImmediateChild("Work", "Workshop"));
      // Only a direct child counts: not a grandchild, a name that merely shares a prefix, or the
      // directory itself.
      Assert.False(Playlist.DirectoryContainsImmediateChild("Work", "Work"));
      Assert.Throws<ArgumentNullException>(() => Playlist.DirectoryIsRoot(null));

      Assert.True(Playlist.EqualsUnordered(new[] { "b", "a" }, new[] { "a", "b" }));
      // Duplicates count, so two "a" entries do not equal one.
      Assert.False(Playlist.EqualsUnordered(new[] { "a", "a" }, new[] { "a" }));
      Assert.Equal("[a, b]", Playlist.Format(new[] { "a", "b" }));
      Assert.Equal("[<empty>]", Playlist.Format(null));
      Assert.Equal("Apps", Playlist.ChoosePreferredPlaylist("Tools", "Apps"));

      var r = Resource(SubscriptionState.LogicallyGot);
      r.Playlists.Add(editors);
      Assert.Equal(editors, Playlist.GetEffectivePlaylist(r));
      r.Playlists.Add("Other");
      // A second playlist leaves no single effective one, so the result is null.
      Assert.Null(Playlist.GetEffectivePlaylist(r));
    }

    [Fact]
    public void SubscriptionDataHoldsValuesAndLists()
    {
      var data = new SubscriptionData();
      data.SetValue("name", "word");
      data.SetList(Playlist.SubscriptionDataKey, new List<string> { "Work", "Home" });
      data.SetValue("empty", null);

      // The copy holds the same values and lists as the original.
      var copy = new SubscriptionData(data);
      Assert.Equal("word", copy.GetValue("name"));
      // Read as a value, a list key gives its first item.
      Assert.Equal("Work", copy.GetValue(Playlist.SubscriptionDataKey));
      Assert.Equal(new[] { "Work", "Home" }, copy.GetList(Playlist.SubscriptionDataKey));
      Assert.Null(copy.GetValue("empty"));
      Assert.Null(copy.GetValue("missing"));
      Assert.Null(copy.GetList("missing"));
      // A key that already holds a value cannot be set again.
      Assert.Throws<ArgumentException>(() => data.SetValue("name", "again"));
    }

    [Fact]
    public void DummyProgressRunsToTheEnd()
    {
      var dummy = new DummyProgressInfo();
      var changes = new List<string>();
      ((INotifyPropertyChanged)dummy).PropertyChanged += (s, e) => changes.Add(e.PropertyName);
      // The frame pumps the dispatcher until a change shows InProgress false, which ends the run.
      var frame = new DispatcherFrame();
      dummy.PropertyChanged += (s, e) => { if (!dummy.InProgress) frame.Continue = false; };
      dummy.Run();
      // Run returns while the progress is still running. The steps happen while the frame is
      // pumped.
      Assert.True(dummy.InProgress);
      Dispatcher.PushFrame(frame);
      Assert.Equal(100, dummy.Percentage);
      // InProgress changes twice, on and then off. Percentage raises 21 notifications and ends at
      // 100.
      Assert.Equal(2, changes.Count(c => c == "InProgress"));
      Assert.Equal(21, changes.Count(c => c == "Percentage"));
    }
  }
}
