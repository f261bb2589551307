/*
 * Treats a playlist as a backslash-separated path string whose last part is the display name and
 * whose front is its directory, with root being a lone separator or a blank string. Helpers build
 * and split these strings, compare and format sets of them, test whether one directory holds
 * another, and pick a single playlist when there is one or when two conflict.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.IO;

using Dazzle.BaseClassLibrary;
using Dazzle.BaseClassLibrary.Collections.Generic;

using Dazzle.DB;

namespace Dazzle.Model
{
  public static class Playlist
  {
    public static readonly string SubscriptionDataKey = @"dazzle:playlists";

    public static string GetDirectory(string playlist)
    {
      // For a top-level name such as "Apps" this gives an empty string, which DirectoryIsRoot
      // counts as root.
      return Path.GetDirectoryName(playlist);
    }

    public static string GetName(string playlst)
    {
      return Path.GetFileName(playlst);
    }

    public static string Create(string displayName)
    {
      return Create(null, displayName);
    }

    public static string Create(string directory, string displayName)
    {
      // A null or root directory gives the bare name, so ("Work", "Apps") becomes "Work\Apps" on
      // Windows while ("\", "Apps") stays "Apps".
      if (directory != null && !DirectoryIsRoot(directory))
        return Path.Combine(directory, displayName);

      return displayName;
    }

    public static bool DirectoryIsRoot(string playlistDirectory)
    {
      if (playlistDirectory == null) throw new ArgumentNullException("playlistDirectory");

      if (playlistDirectory == Path.DirectorySeparatorChar.ToString() || playlistDirectory == Path.AltDirectorySeparatorChar.ToString())
        return true;

      // Empty or whitespace-only text also counts as root.
      return playlistDirectory.Trim() == "";
    }

    public static bool EqualsUnordered(
      IEnumerable<string> playlists1,
      IEnumerable<string> playlists2)
    {
      if (playlists1 == null && playlists2 == null)
        return true;

      if (playlists1 == null || playlists2 == null)
        return false;

      // Sorting both sides ordinally makes order irrelevant but keeps duplicates, so {a, a, b} and
      // {a, b, b} differ.
      var sortedPlaylists1 = playlists1.OrderBy(x => x, StringComparer.Ordinal);
      var sortedPlaylists2 = playlists2.OrderBy(x => x, StringComparer.Ordinal);

      return sortedPlaylists1.SequenceEqual(sortedPlaylists2, StringComparer.Ordinal);
    }

    public static string Format(IEnumerable<string> playlists)
    {
      // For example, {A, B} gives "[A, B]", and null or empty gives "[<empty>]".
      string content = playlists != null && playlists.Any() ? String.Join(@", ", playlists.ToArray()) : "<empty>";
      return "[" + content + "]";
    }

    public static bool DirectoryContainsAtAnyLevel(
      string playlistDirectory, string playlistOrPlaylistDirectory)
    {
      if (playlistDirectory == null) throw new ArgumentNullException("playlistDirectory");
      if (playlistOrPlaylistDirectory == null) throw new ArgumentNullException("playlistOrPlaylistDirectory");

      if (DirectoryIsRoot(playlistOrPlaylistDirectory))
        return false;

      if (DirectoryIsRoot(playlistDirectory))
        return true;

      // The trailing backslash stops "Work" from matching "Workshop". "Work" contains "Work\Apps"
      // and "Work\A\B" but not itself.
      var dir = playlistDirectory.EndsWith(@"\") ? playlistDirectory : playlistDirectory + @"\";
      return playlistOrPlaylistDirectory.StartsWith(dir);
    }

    public static bool DirectoryContainsImmediateChild(
      string playlistDirectory, string playlistOrPlaylistDirectory)
    {
      if (playlistDirectory == null) throw new ArgumentNullException("playlistDirectory");
      if (playlistOrPlaylistDirectory == null) throw new ArgumentNullException("playlistOrPlaylistDirectory");

      if (DirectoryIsRoot(playlistOrPlaylistDirectory))
        return false;

      if (playlistDirectory == playlistOrPlaylistDirectory)
        return false;

      if (!playlistOrPlaylistDirectory.StartsWith(playlistDirectory) ||
          !DirectoryContainsAtAnyLevel(playlistDirectory, playlistOrPlaylistDirectory))
        return false;

      // For "Work" and "Work\A\B" the remainder is "A\B", whose inner backslash marks a
      // grandchild, so the result is false.
      var restOfString = playlistOrPlaylistDirectory.SubstringAfter(playlistDirectory);
      var remainder = restOfString.Trim('\\');

      return !remainder.Contains(@"\");
    }

    public static void AssertOnlyOnePlaylist(IEnumerable<string> collection)
    {
      AssertOnlyOnePlaylist(new List<string>(collection));
    }

    public static void AssertOnlyOnePlaylist(ICollection<string> collection)
    {
      // Zero playlists fail this check, as do two or more.
      if (collection.Count != 1)
        Tracer.Misc.AssertFailed("Expected single playlist. Got {0}", Utils.DumpList(collection));
    }

    public static string ChoosePreferredPlaylist(string playlistA, string playlistB)
    {
      // Whichever sorts first by CompareTo wins, so the pick does not depend on argument order.
      // ("Beta", "Alpha") gives "Alpha", and equal strings give B.
      if (playlistA.CompareTo(playlistB) < 0)
      {
        Tracer.Misc.Trace("Warning ignoring {0}", playlistB);
        return playlistA;
      }
      else
      {
        Tracer.Misc.Trace("Warning ignoring {0}", playlistA);
        return playlistB;
      }
    }

    public static string GetEffectivePlaylist(IResource resource)
    {
      // Any other count is reported and null is returned, so callers must handle null.
      if (resource.Playlists.Count == 1)
        return resource.Playlists[0];

      AssertOnlyOnePlaylist(resource.Playlists);
      return null;
    }
  }
}
