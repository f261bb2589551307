/*
 * Tests whether a resource's local state or playlists disagree with the server's, using
 * SyncLogic's two-argument rules.
 */
using System.Linq;

namespace Dazzle.Model
{
	public static class IResourceExtensions
	{
    public static bool IsStateOutOfSync(this IResource resource)
		{
      var sync = SyncLogic.ResolveRequiredSync(resource.State, resource.ServerState);
			return sync != SyncAction.NoChange;
		}

		public static bool ArePlaylistsOutOfSync(this IResource resource)
		{
			// A difference in either direction counts, and Any stops at the first item found.
			return
				SyncLogic.GetItemsToAddLocally(resource.Playlists, resource.ServerPlaylists).Any() ||
				SyncLogic.GetItemsToRemoveLocally(resource.Playlists, resource.ServerPlaylists).Any();
		}
	}
}
