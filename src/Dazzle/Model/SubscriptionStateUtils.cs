/*
 * Extension methods that test and change subscription state. SubscriptionStateUtils reads the bit
 * flags of a SubscriptionState through four helpers: all set, none set, any set, and "these set,
 * those clear". ServerSubscriptionStateUtils compares a ServerSubscriptionState against fixed sets
 * of values. ResourceSubscriptionStateUtils rewrites resource.State as a subscription is
 * requested, cancelled, removed, succeeds or fails. Each Mark method builds the new State from the
 * old one in a single assignment, so any flag it does not name is carried over unchanged.
 */
namespace Dazzle.Model
{
  public static class SubscriptionStateUtils
  {
    /// <summary>
    /// True when every bit of flags is set; with flags zero it is always true, since state &amp; 0
    /// == 0.
    /// </summary>
    static bool HasAllFlags(this SubscriptionState state, SubscriptionState flags)
    {
      return (state & flags) == flags;
    }

    /// <summary>
    /// True when no bit of flags is set; flags zero also gives true.
    /// </summary>
    static bool HasNoFlags(this SubscriptionState state, SubscriptionState flags)
    {
      return (state & flags) == 0;
    }

    /// <summary>
    /// Internal so that ResourceSubscriptionStateUtils can use it; with flags zero it is always
    /// false.
    /// </summary>
    internal static bool HasAnyFlag(this SubscriptionState state, SubscriptionState flags)
    {
      return (state & flags) != 0;
    }

    /// <summary>
    /// Masks state to the bits named in either set and requires the result to equal hasAll exactly;
    /// bits outside both sets are ignored. E.g. hasAll LogicallyGot, hasNone Removing:
    /// LogicallyGot|Adding masks to LogicallyGot and is true, while LogicallyGot|Removing masks to
    /// both and is false.
    /// </summary>
    static bool HasSelectedFlags(this SubscriptionState state,
                                 SubscriptionState hasAll, SubscriptionState hasNone)
    {
      return (state & (hasAll | hasNone)) == hasAll;
    }

    public static bool IsLogicallySubscribed(
      this SubscriptionState s) { return s.HasAllFlags(SubscriptionState.LogicallyGot); }

    public static bool UpdateIsSelected(
      this SubscriptionState s) { return s.HasAllFlags(SubscriptionState.UpdateSelected); }

    public static bool HasRequestCancel(
      this SubscriptionState s) { return s.HasAllFlags(SubscriptionState.RequestCancel); }

    public static bool HasNoPlugin(
      this SubscriptionState s) { return s.HasAllFlags(SubscriptionState.NoPlugin); }

    /// <summary>
    /// Any one of the five flags blocks subscribing; DisabledApp, NoPlugin and the update flags do
    /// not.
    /// </summary>
    public static bool CanSubscribe(this SubscriptionState state)
    {
      return state.HasNoFlags(
        SubscriptionState.LogicallyGot |
        SubscriptionState.DisabledProvider |
        SubscriptionState.RemovedFromProvider |
        SubscriptionState.Adding | SubscriptionState.Removing);
    }

    /// <summary>
    /// Needs LogicallyGot without Removing; Adding and the provider flags are not looked at.
    /// </summary>
    public static bool CanUnsubscribe(this SubscriptionState state)
    {
      return state.HasSelectedFlags(
        SubscriptionState.LogicallyGot,
        SubscriptionState.Removing);
    }

    public static bool IsATranssitionState(this SubscriptionState state)
    {
      return state.HasAnyFlag(SubscriptionState.Adding | SubscriptionState.Removing);
    }

    public static bool IsUnSubscribing(this SubscriptionState state)
    {
      return state.HasAllFlags(SubscriptionState.Removing);
    }

    /// <summary>
    /// True when LogicallyGot or Adding is set.
    /// </summary>
    public static bool IsLogicallySubscribedOrSubscribing(this SubscriptionState state)
    {
      return IsLogicallySubscribed(state) || IsSubscribing(state);
    }

    public static bool IsSubscribing(this SubscriptionState state)
    {
      return state.HasAllFlags(SubscriptionState.Adding);
    }

    /// <summary>
    /// All three of LogicallyGot, UpdateAvailable and UpdateSelected must be set and none of the
    /// seven blocking flags; RequestCancel is not checked.
    /// </summary>
    public static bool ReadyToUpdate(this SubscriptionState state)
    {
      return state.HasSelectedFlags(
        SubscriptionState.LogicallyGot | SubscriptionState.UpdateAvailable |
          SubscriptionState.UpdateSelected,
         SubscriptionState.NoPlugin |
         SubscriptionState.DisabledApp | SubscriptionState.DisabledProvider | 
         SubscriptionState.RemovedFromProvider |
         SubscriptionState.Adding | SubscriptionState.Removing
        );
    }

    /// <summary>
    /// Requires UpdateAvailable and UpdateSelected to be clear, so it can never be true together
    /// with ReadyToUpdate.
    /// </summary>
    public static bool InstalledAndNoUpdate(this SubscriptionState state)
    {
      return state.HasSelectedFlags(SubscriptionState.LogicallyGot,
        SubscriptionState.NoPlugin |
        SubscriptionState.DisabledApp | SubscriptionState.DisabledProvider | 
        SubscriptionState.RemovedFromProvider |
        SubscriptionState.UpdateAvailable | 
        SubscriptionState.UpdateSelected |
        SubscriptionState.Adding | SubscriptionState.Removing
        );
    }

    public static bool IsDisabled(this SubscriptionState state)
    {
      return state.HasAnyFlag(
        SubscriptionState.DisabledApp |
        SubscriptionState.DisabledProvider);
    }

    /// <summary>
    /// Only NoPlugin is excluded here; LocallyInstalledAndEnabled below also excludes the disabled
    /// and removed-from-provider flags.
    /// </summary>
    public static bool LocallyInstalled(this SubscriptionState state)
    {
      return state.HasSelectedFlags(SubscriptionState.LogicallyGot,
                                    SubscriptionState.NoPlugin);
    }

    public static bool LocallyInstalledAndEnabled(this SubscriptionState state)
    {
      return state.HasSelectedFlags(SubscriptionState.LogicallyGot,
                                    SubscriptionState.NoPlugin |
                                    SubscriptionState.DisabledApp | SubscriptionState.DisabledProvider
                                    | SubscriptionState.RemovedFromProvider
                                    );
    }

    /// <summary>
    /// Requires LogicallyGot too, so an UpdateAvailable bit on a resource that is not subscribed
    /// reads false.
    /// </summary>
    public static bool UpdateAvailable(this SubscriptionState state)
    {
      return state.HasAllFlags(
        SubscriptionState.LogicallyGot | SubscriptionState.UpdateAvailable);
    }

    public static bool IsSubscribedButNoPlugin(this SubscriptionState state)
    {
      return state.HasAllFlags(
        SubscriptionState.LogicallyGot | SubscriptionState.NoPlugin);
    }

    public static bool IsLogicallySubscribedAndRemovedFromProvider(this SubscriptionState state)
    {
      return state.HasAllFlags(
        SubscriptionState.LogicallyGot | SubscriptionState.RemovedFromProvider);
    }

    public static bool IsRemovedFromProvider(this SubscriptionState state)
    {
      return state.HasAllFlags(SubscriptionState.RemovedFromProvider);
    }
  }

  public static class ServerSubscriptionStateUtils
  {
    public static bool IsSubscribed(this ServerSubscriptionState s) { return s == ServerSubscriptionState.Subscribed; }
    public static bool IsSubscribedOrPending(this ServerSubscriptionState state)
    {
      return IsSubscribed(state) || state == ServerSubscriptionState.Pending;
    }

    public static bool IsApproved(this ServerSubscriptionState s) { return s == ServerSubscriptionState.Approved; }

    public static bool IsApprovedOrPending(this ServerSubscriptionState state)
    {
      return state == ServerSubscriptionState.Approved ||
        state == ServerSubscriptionState.Pending;
    }

    public static bool IsDeniedOrRevoked(this ServerSubscriptionState state)
    {
      return state == ServerSubscriptionState.Denied ||
                 state == ServerSubscriptionState.Revoked;
    }

    /// <summary>
    /// True for Approved, Denied, Revoked and Pending; Subscribed is not among them.
    /// </summary>
    public static bool IsApprovedPendingDeniedOrRevoked(this ServerSubscriptionState state)
    {
      return state == ServerSubscriptionState.Approved 
                 || state == ServerSubscriptionState.Denied 
                 || state == ServerSubscriptionState.Revoked
                 || state == ServerSubscriptionState.Pending;
    }

    /// <summary>
    /// Only Subscribed launches; Approved and Pending do not.
    /// </summary>
    public static bool IsLaunchable(this ServerSubscriptionState state)
    {
      return IsSubscribed(state);
    }

    /// <summary>
    /// Does in represent a state where accessKey could be freshly used to subscribe.
    /// </summary>
    public static bool IsSubscribable(this ServerSubscriptionState state)
    {
      // Approved counts as both subscribable and unsubscribable (see IsUnsubscribable).
      return
        state == ServerSubscriptionState.NotSpecified ||
        state == ServerSubscriptionState.NotSubscribed ||
        state == ServerSubscriptionState.RequiresApproval ||
        state == ServerSubscriptionState.Approved;
    }

    public static bool IsAllowedPlaylists(this ServerSubscriptionState state)
    {
      return state.IsSubscribed();
    }

    public static bool IsUnsubscribable(this ServerSubscriptionState state)
    {
      return
        state == ServerSubscriptionState.Subscribed ||
        state == ServerSubscriptionState.Pending ||
        state == ServerSubscriptionState.Approved || // Could create an approved sub; but unsubbable is unlikely state.
        state == ServerSubscriptionState.Denied ||
        state == ServerSubscriptionState.Revoked;
    }
  }

  public static class ResourceSubscriptionStateUtils
  {
    /// <summary>
    /// ORs the given bits into State, so several flags can be set in one call.
    /// </summary>
    public static void SetFlag(this IResource resource, SubscriptionState state)
    {
      resource.State |= state;
    }

    public static void ClearFlag(this IResource resource, SubscriptionState state)
    {
      resource.State &= ~state;
    }

    /// <summary>
    /// Visible when subscribed or in transition, or when the server state is Approved, Pending,
    /// Denied or Revoked. The non-short-circuit | reads ServerState in every case.
    /// </summary>
    public static bool IsVisibleInMyAppsView(this IResource resource)
    {
      const SubscriptionState FLAGS = SubscriptionState.LogicallyGot | SubscriptionState.Adding | SubscriptionState.Removing;
      return resource.State.HasAnyFlag(FLAGS) | resource.ServerState.IsApprovedPendingDeniedOrRevoked();
    }

    /// <summary>
    /// Clears LogicallyGot and RequestCancel and sets Adding, but keeps RemovedFromProvider. E.g.
    /// RemovedFromProvider|RequestCancel becomes RemovedFromProvider|Adding.
    /// </summary>
    public static void MarkRequestedSubscription(this IResource resource)
    {
      resource.State = (resource.State & 
                        ~SubscriptionState.LogicallyGot &
                        ~SubscriptionState.RequestCancel)
                       | SubscriptionState.Adding;
    }

    /// <summary>
    /// Same as MarkRequestedSubscription but also clears RemovedFromProvider, so the resource no
    /// longer reads as removed from its provider.
    /// </summary>
    public static void MarkRequestedSubscriptionWithPlugin(this IResource resource)
    {
      resource.State = (resource.State & ~SubscriptionState.LogicallyGot
                        & ~SubscriptionState.RequestCancel
                        & ~SubscriptionState.RemovedFromProvider
                        )
                       | SubscriptionState.Adding;
    }

    /// <summary>
    /// Only adds RequestCancel; Adding stays set until a success or failure mark clears it.
    /// </summary>
    public static void MarkRequestedCancel(this IResource resource)
    {
      resource.State |= SubscriptionState.RequestCancel;
    }

    /// <summary>
    /// LogicallyGot is kept while Removing is set, so CanUnsubscribe reads false until
    /// MarkNotSubscribed clears Removing.
    /// </summary>
    public static void MarkRequestedUnsubscription(this IResource resource)
    {
      resource.State = (resource.State | SubscriptionState.Removing) & ~SubscriptionState.RequestCancel;
    }

    /// <summary>
    /// Afterwards CanSubscribe holds unless DisabledProvider or RemovedFromProvider is still set.
    /// </summary>
    public static void MarkNotSubscribed(this IResource resource)
    {
      // The subscribe-related bits and Removing are cleared, so an unsubscribe ends here; update
      // flags and provider flags are kept.
      resource.State &= ~(SubscriptionState.LogicallyGot | SubscriptionState.Adding |
                 SubscriptionState.Removing |
                 SubscriptionState.RequestCancel |
                 SubscriptionState.NoPlugin);
    }

    /// <summary>
    /// With downloadRequired, both update flags are set, so ReadyToUpdate turns true unless a
    /// blocking flag such as NoPlugin remains. Without it, any existing update flags are kept as
    /// they were.
    /// </summary>
    public static void MarkSubscriptionSucceeded(this IResource resource, bool downloadRequired)
    {
      if (downloadRequired)
      {
        resource.State = (resource.State | SubscriptionState.LogicallyGot |
                          SubscriptionState.UpdateAvailable | SubscriptionState.UpdateSelected)
                  & ~SubscriptionState.Adding;
      }
      else
      {
        resource.State = (resource.State | SubscriptionState.LogicallyGot)
                  & ~SubscriptionState.Adding;
      }
    }

    /// <summary>
    /// Sets NoPlugin with LogicallyGot, so IsSubscribedButNoPlugin turns true and LocallyInstalled
    /// reads false.
    /// </summary>
    public static void MarkSubscriptionSucceededWithNoPlugin(this IResource resource)
    {
      resource.State = (resource.State | SubscriptionState.LogicallyGot | SubscriptionState.NoPlugin)
                         & ~SubscriptionState.Adding;
    }

    /// <summary>
    /// RequestCancel is not cleared: Adding|RequestCancel becomes RequestCancel alone.
    /// </summary>
    public static void MarkSubscriptionFailed(this IResource resource)
    {
      resource.State &= ~(SubscriptionState.LogicallyGot | SubscriptionState.Adding);
    }
  }
}
