using System;
using System.Collections.Generic;
using System.Linq;
using Dazzle.BaseClassLibrary.Collections.Generic;

namespace Dazzle.Model
{
  public static class SyncActionExtensions
  {
    public static bool IsServerChange(this SyncAction action)
    {
      return action == SyncAction.AddToServer
             || action == SyncAction.RemoveFromServer;
    }

    public static bool IsLocalChange(this SyncAction action)
    {
      return action == SyncAction.AddToHost
             || action == SyncAction.RemoveFromHost;
    }
  }

  /// <summary>
  /// Decides which side changes when local and server subscription state disagree, using the
  /// last-known backup to tell which side moved.
  /// </summary>
  public class SyncLogic
  {
    public static SyncAction ResolveRequiredSync(SubscriptionState localState, ServerSubscriptionState serverState, SubscriptionState backupState)
    {
      if (localState.IsATranssitionState())
      {
        // Won't know which state is the cause so cannot work out a solution.  Error on the side of wait.
        return SyncAction.NoChange;
      }
      else if (backupState.IsATranssitionState())
      {
        // Must assume the last backup state was the cause and treat it as an error case.
        return ResolveRequiredSync(localState, serverState);
      }
      else
      {
        bool localSubscribed = localState.IsLogicallySubscribed();
        bool serverSubscribed = serverState.IsSubscribed();
        bool lastKnownLocalSubscribedState = backupState.IsLogicallySubscribed();
        bool lastKnownHasNoPlugin = backupState.IsSubscribedButNoPlugin();

        // Only Subscribed counts on the server, so Pending against not-subscribed locally is
        // treated as agreement.
        if (localSubscribed == serverSubscribed)
        {
          // Everything is fine.
          return SyncAction.NoChange;
        }
        else if (serverState == ServerSubscriptionState.Revoked)
        {
          // Wait until server launches and it does a sync.
          return SyncAction.NoChange;
        }
        else if (serverSubscribed == lastKnownLocalSubscribedState)
        {
          // A backup that was subscribed without a plugin means the local side lost the app for
          // want of a plugin, not by the user, so it follows the server, which still has it.
          if (lastKnownHasNoPlugin)
		  {
            return MatchServerState(serverState);
		  }
          else
		  {
            return MatchLocalState(localState);
		  }
        }
        else
        {
          return MatchServerState(serverState);
        }
      }
    }

    public static SyncAction ResolveRequiredSync(SubscriptionState localState, ServerSubscriptionState serverState)
    {
      if (localState.IsATranssitionState())
      {
        // Won't know which state is the cause so cannot work out a solution.  Error on the side of wait.
        return SyncAction.NoChange;
      }
      else
      {
        bool localSubscribed = localState.IsLogicallySubscribed();
        bool serverSubscribed = serverState.IsSubscribed();

        if (localSubscribed == serverSubscribed)
        {
          // Everything is fine.
          return SyncAction.NoChange;
        }
        else if (serverState == ServerSubscriptionState.Revoked)
        {
          // Wait until server launches and it does a sync.
          return SyncAction.NoChange;
        }
        else
        {
          return MatchServerState(serverState);
        }
      }
    }

    static SyncAction MatchLocalState(SubscriptionState localState)
    {
      bool localSubscribed = localState.IsLogicallySubscribed();

      if (!localSubscribed)
      {
        return SyncAction.RemoveFromServer;
      }
      else
      {
        return SyncAction.AddToServer;
      }
    }

    static SyncAction MatchServerState(ServerSubscriptionState serverState)
    {
      bool serverSubscribed = serverState.IsSubscribed();

      if (!serverSubscribed)
      {
        return SyncAction.RemoveFromHost;
      }
      else
      {
        return SyncAction.AddToHost;
      }
    }

    /// <summary>
    /// Local items that are new on both the server and the backup are added; items in the backup
    /// were deliberately removed on the server.
    /// </summary>
    public static IEnumerable<T> GetItemsToAddToServer<T>(IEnumerable<T> localList,
      IEnumerable<T> serverList, IEnumerable<T> backupList) where T : IEquatable<T>
    {
      return localList.Where(item => !serverList.Contains(item)).Where(item => !backupList.Contains(item));
    }

    public static IEnumerable<T> GetItemsToRemoveFromServer<T>(IEnumerable<T> localList,
      IEnumerable<T> serverList, IEnumerable<T> backupList) where T : IEquatable<T>
    {
      // Server items that are missing locally but were in the backup are items the user removed,
      // so they are removed from the server.
      return serverList.Where(item => !localList.Contains(item)).Where(item => backupList.Contains(item));
    }

    public static IEnumerable<T> GetItemsToAddLocally<T>(IEnumerable<T> localList,
      IEnumerable<T> serverList) where T : IEquatable<T>
    {
      return serverList.Where(item => !localList.Contains(item));
    }

    public static IEnumerable<T> GetItemsToRemoveLocally<T>(IEnumerable<T> localList,
      IEnumerable<T> serverList) where T : IEquatable<T>
    {
      return localList.Where(item => !serverList.Contains(item));
    }

    /// <summary>
    /// Keeps items on both sides plus new items on either side; an item missing from one side but
    /// in lastKnown was deleted there, so it is dropped. Example: local {A,B}, server {A,C},
    /// lastKnown {A,B} gives {A,C}.
    /// </summary>
    public static IEnumerable<string> ResolvePlaylists(IEnumerable<string> local, IEnumerable<string> server, IEnumerable<string> lastKnown)
    {
      var inBoth = server.Intersect(local);
      var onlyLocal = local.Except(server).Except(lastKnown);
      var onlyServer = server.Except(local).Except(lastKnown);
      return inBoth.Concat(onlyLocal).Concat(onlyServer).ToArray();
    }

    /// <summary>
    /// Without a last-known list the server wins outright; a null server gives an empty list.
    /// </summary>
    public static IEnumerable<string> ResolvePlaylists(IEnumerable<string> local, IEnumerable<string> server)
    {
      if (server == null)
        return Enumerable.Empty<string>();
      return server.CopyShallow();
    }
  }
}
