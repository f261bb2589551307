/*
 * Unit tests for resource-provider pieces that need no store server: the ordering keys apps are
 * sorted by, the client-type list, the on-disk icon cache, a local copy of a store app, and the
 * prompt-mode parser. Each test builds its own inputs. Only the icon-cache test shares state with
 * other code: it points the cache folder at a fresh temp directory inside a using block and
 * empties the cache with Flush before and after.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml;
using Dazzle.DB;
using Dazzle.Model;
using Dazzle.ResourceProvider;
using Xunit;

namespace Dazzle.Tests
{
  public class ResourceProviderTests
  {
    [Fact]
    public void OrderMarkersSortAndFitBetweenEachOther()
    {
      // Entry i is Zero advanced by Next i times, so entry 62 is the 62nd successor and 70 steps
      // give 71 markers.
      var markers = new List<OrderMarker> { OrderMarker.Zero };
      for (int i = 0; i < 70; i++)
        markers.Add(markers.Last().Next);
      Assert.Equal("z1", markers[62].Text);
      // Zip pairs each marker with the one after it, so All holds only if every Next is strictly
      // greater than its predecessor.
      Assert.True(markers.Zip(markers.Skip(1), (a, b) => a.CompareTo(b) < 0).All(x => x));
      Assert.True(OrderMarker.Infinity.CompareTo(markers.Last()) > 0);

      // Keep splitting neighbours, as dragging apps into a gap does.
      var rnd = new Random(7);
      // The fixed seed makes a failure reproduce. Next(Count - 1) picks an index below the last
      // one, so at + 1 is always a valid neighbour.
      for (int i = 0; i < 300; i++)
      {
        int at = rnd.Next(markers.Count - 1);
        var between = OrderMarker.Between(markers[at], markers[at + 1]);
        // The message shows the three texts, so a failed ordering names the gap that broke.
        Assert.True(markers[at].CompareTo(between) < 0 && between.CompareTo(markers[at + 1]) < 0,
          markers[at] + " < " + between + " < " + markers[at + 1]);
        // Inserting at at + 1 keeps the list sorted, so later splits can fall into gaps made by
        // earlier ones and push the texts longer.
        markers.Insert(at + 1, between);
      }

      // Infinity follows every marker, so a marker fits between it and the last one.
      var beforeInfinity = OrderMarker.Between(markers.Last(), OrderMarker.Infinity);
      Assert.True(markers.Last().CompareTo(beforeInfinity) < 0 && beforeInfinity.CompareTo(OrderMarker.Infinity) < 0, beforeInfinity.Text);

      // Nothing fits between markers that differ only by trailing zeros; the call still returns.
      Assert.Equal("1", OrderMarker.Between(new OrderMarker("1"), new OrderMarker("10")).Text);
      // Equal bounds give back that same text.
      Assert.Equal("5", OrderMarker.Between(new OrderMarker("5"), new OrderMarker("5")).Text);
      // Against null, CompareTo reports 0 and Equals reports false; neither call throws.
      Assert.Equal(0, new OrderMarker("a").CompareTo(null));
      Assert.False(new OrderMarker("a").Equals(null));
    }

    [Fact]
    public void ClientTypesParseAndConvert()
    {
      // The input has a leading space, an empty entry and a repeated rdp. Parsing trims, drops the
      // blank, keeps only the first rdp and preserves the order of the rest.
      var types = ClientTypes.Parse(" rdp, ,rade,rdp,ica30");
      Assert.Equal(new[] { "rdp", "rade", "ica30" }, types);
      // The extension form is one comma-joined string and writes rade as radeOffline with true.
      // The installer form is a list and writes rade as radeOnline with false.
      Assert.Equal("rdp,radeOffline,ica30", types.ToExtensionClientTypes(true));
      Assert.Equal(new[] { "rdp", "radeOnline", "ica30" }, types.ToInstallerClientTypes(false));
      // Checking types again shows that neither conversion changed the parsed list.
      Assert.Equal(new[] { "rdp", "rade", "ica30" }, types);
      Assert.Equal("rdp,rade,ica30", types.ToString());
      // Equality compares content and order: the same three names in reverse are not equal.
      Assert.Equal(new ClientTypes(new[] { "rdp", "rade", "ica30" }), types);
      Assert.NotEqual(new ClientTypes(new[] { "ica30", "rade", "rdp" }), types);
    }

    [Fact]
    public void IconCachePutsGetsAndFlushes()
    {
      // The GUID-named folder keeps runs and parallel tests from sharing files.
      var dir = Path.Combine(Path.GetTempPath(), "dazzle-icons-" + Guid.NewGuid().ToString("N"));
      using (new Settings().Set("ImageCacheDir", dir))
      {
        Directory.CreateDirectory(dir);
        // Flushing first clears entries left in the cache by earlier use, so Get below sees only
        // this test's entries.
        ImageFileCache.Flush();
        // The same URL must give the same key, because the key names the cached file.
        var key = ImageFileCache.GetKey("http://store/icon?app=Word&size=32");
        Assert.Equal(key, ImageFileCache.GetKey("http://store/icon?app=Word&size=32"));

        // Put writes the bytes unchanged and returns the file's path.
        var png = ImageFileCache.Put(key, new byte[] { 0x89, 0x50, 0x4e, 0x47 });
        Assert.Equal(new byte[] { 0x89, 0x50, 0x4e, 0x47 }, File.ReadAllBytes(png));
        // With null data Put still writes a file, a 1×1 image that loads as a Bitmap, so a missing
        // icon still has a path to show.
        var missing = ImageFileCache.Put("missing", (byte[])null);
        using (var placeholder = new Bitmap(new MemoryStream(File.ReadAllBytes(missing))))
          Assert.Equal(new Size(1, 1), placeholder.Size);
        // Both are files of the cache's folder, where a later start finds them.
        Assert.Equal(new[] { key + ".png", "missing.png" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n));

        string found;
        // The out form reports a hit and the path; the one-argument Get returns null for an
        // unknown key.
        Assert.True(ImageFileCache.Get(key, out found));
        Assert.Equal(png, found);
        Assert.Null(ImageFileCache.Get("unknown"));

        // Flush drops the entries and deletes their files. Directory.Delete without recursion
        // throws on a non-empty folder, so its success also proves the folder is empty.
        ImageFileCache.Flush();
        Assert.False(ImageFileCache.Get(key, out found));
        Assert.Null(found);
        Assert.Empty(Directory.GetFiles(dir));
        Directory.Delete(dir);
      }
    }

    [Fact]
    public void LocalResourceStandsInForAStoreApp()
    {
      // GetTempFileName creates the file. Known text in it lets the copied image be compared byte
      // for byte.
      var image = Path.GetTempFileName();
      File.WriteAllText(image, "icon");
      var local = new LocalResource(null, "Store.Word", "Word", "Editor", image, "5", new[] { @"Work\Word" }, @"Software\Apps\Word");

      // ImageFile32 copies the image to a new path with the same content. ImageFile16 returns the
      // very same string instance, so one copy serves every size.
      var copy = local.ImageFile32;
      Assert.NotEqual(image, copy);
      Assert.Equal("icon", File.ReadAllText(copy));
      Assert.Same(copy, local.ImageFile16);

      // The newer version has a new name, state Null, an empty order and no playlists.
      var newer = new LocalResource(null, "Store.Word", SubscriptionState.Null, "Word 2", "Editor", image, "", new string[0], null);
      // The merge takes the name, the tooltip built from it and the state. It keeps the older
      // order "5" and the already copied image.
      local.MergeFromNewerVersion(newer);
      Assert.Equal("Word 2", local.FriendlyName);
      Assert.Equal("Word 2", local.StoreToolTip);
      Assert.Equal(SubscriptionState.Null, local.State);
      Assert.Equal(new OrderMarker("5"), local.DisplayOrder);
      Assert.Equal(copy, local.ImageFile48);

      var doc = new XmlDocument();
      doc.AppendChild(doc.CreateElement("Dump"));
      // Dumping appends a LocalResource element under the given parent, with the merged name in
      // its FriendlyName child.
      local.DbDumpChild(doc.DocumentElement, "");
      Assert.Equal("Word 2", doc.SelectSingleNode("/Dump/LocalResource/FriendlyName").InnerText);
    }

    [Fact]
    public void PromptModeParses()
    {
      var trace = new TraceModule("Test");
      // FreeTrial is picked from a list that also holds Corporate. An unknown word yields null,
      // and so does a null list even with no trace module.
      Assert.Equal(ObrotroOnlinePromptMode.FreeTrial, ObrotroOnlinePromptModeParser.ParseFromDescriptionFieldProperty(new[] { "FreeTrial", "Corporate" }, trace));
      Assert.Null(ObrotroOnlinePromptModeParser.ParseFromDescriptionFieldProperty(new[] { "Sometimes" }, trace));
      Assert.Null(ObrotroOnlinePromptModeParser.ParseFromDescriptionFieldProperty(null, null));
    }
  }
}
