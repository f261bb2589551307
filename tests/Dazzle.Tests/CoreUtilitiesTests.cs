/*
 * Tests the CoreUtilities helpers for comparing, formatting and converting collections, cloning
 * lists, dictionary and compound-key access, a locked dictionary, set-once caching, a retrying
 * Lazy, lock scopes, a type-name factory and host/port parsing. Each fact stands alone and shares
 * no state. Item is a minimal ICloneable used to tell copies from originals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.CoreUtilities.LockingHelpers;
using Xunit;

namespace Dazzle.Tests
{
  public class CoreUtilitiesTests
  {
    /// <summary>
    /// Clone returns a new Item with the same Name, so reference checks show whether a helper
    /// really copied.
    /// </summary>
    class Item : ICloneable
    {
      public string Name;
      public object Clone() { return new Item { Name = Name }; }
    }

    [Fact]
    public void CollectionsCompareFormatAndConvert()
    {
      Assert.True(new[] { 1, 2, 3 }.IsEqualTo(new List<int> { 1, 2, 3 }));
      // Order counts: the same numbers reversed are not equal.
      Assert.False(new[] { 1, 2, 3 }.IsEqualTo(new[] { 3, 2, 1 }));
      // A null argument gives false rather than throwing.
      Assert.False(new[] { 1, 2 }.IsEqualTo(null));
      Assert.True(new[] { "a", "B" }.IsEqualTo(new[] { "A", "b" }, StringComparer.OrdinalIgnoreCase));
      Assert.True(CollectionUtils.IsNullOrEmpty(new int[0]) && !CollectionUtils.IsNullOrEmpty(new[] { 1 }));

      // A null element becomes an empty slot between commas, and a null array gives an empty
      // string with no brackets.
      Assert.Equal("[1,,3]", CollectionUtils.ToArrayString(new object[] { 1, null, 3 }));
      Assert.Equal("", CollectionUtils.ToArrayString<int>(null));
      Assert.Equal(new[] { "1", "2" }, CollectionUtils.ConvertArray(new[] { 1, 2 }, i => i.ToString()));
      // Any enumerable source is accepted, not only arrays.
      Assert.Equal(new[] { 2, 4 }, CollectionUtils.ConvertArray(new List<int> { 1, 2 }.Select(i => i), i => i * 2));
      // A null source gives null, while a null converter throws.
      Assert.Null(CollectionUtils.ConvertArray<int, int>((int[])null, i => i));
      Assert.Throws<ArgumentNullException>(() => CollectionUtils.ConvertArray<int, int>(new[] { 1 }, null));
    }

    [Fact]
    public void ListsCloneEachItem()
    {
      var items = new List<Item> { new Item { Name = "a" }, null, new Item { Name = "b" } };
      var copy = CopyUtilities.CloneList(items);

      // Null entries stay null in the copy; the ?. keeps the projection from throwing on them.
      Assert.Equal(new[] { "a", null, "b" }, copy.Select(i => i?.Name));
      Assert.NotSame(items[0], copy[0]);
      Assert.Equal(new[] { 1, 2 }, CopyUtilities.CloneValueTypeList(new[] { 1, 2 }));
      Assert.Equal(2, CopyUtilities.CloneArray(new[] { new Item(), new Item() }).Length);
      Assert.Null(CopyUtilities.CloneList<Item>(null));
    }

    [Fact]
    public void DictionaryAndCompoundKeyHelpers()
    {
      var d = new Dictionary<string, int> { { "a", 1 } };
      Assert.Equal(1, d.GetOrDefault("a"));
      // A missing key gives default(int), which is 0, and adds nothing.
      Assert.Equal(0, d.GetOrDefault("missing"));
      Assert.Equal(5, d.GetOrCreate("b", () => 5));
      // The stored 5 comes back and the second factory is never used.
      Assert.Equal(5, d.GetOrCreate("b", () => 9));
      // AddAll overwrites an existing key (a becomes 7), adds new ones, and ignores a null
      // argument.
      d.AddAll(new Dictionary<string, int> { { "a", 7 }, { "c", 3 } });
      d.AddAll(null);
      Assert.Equal(new[] { 7, 5, 3 }, new[] { d["a"], d["b"], d["c"] });

      var c = new Dictionary<string, Dictionary<int, string>>();
      c.SetValueForCompoundKey("x", 1, "one");
      Assert.True(c.AddValueForCompoundKey("x", 2, "two"));
      // Add refuses an inner key that already exists and leaves "two" in place.
      Assert.False(c.AddValueForCompoundKey("x", 2, "again"));
      string value;
      Assert.True(c.TryGetValueForCompoundKey("x", 2, out value));
      Assert.Equal("two", value);
      Assert.False(c.TryGetValueForCompoundKey("y", 1, out value));
      c.RemoveValueForCompoundKey("x", 1);
      Assert.True(c.ContainsKey("x"));
      // Removing the last inner key also removes the outer key "x".
      c.RemoveValueForCompoundKey("x", 2);
      Assert.False(c.ContainsKey("x"));
    }

    [Fact]
    public void LockedDictionaryTakesWritesFromManyThreads()
    {
      var d = new MultiReadWriteDictionary<int, int>();
      // 200 concurrent adds must all land, which is what the count of 200 checks.
      Parallel.For(0, 200, i => d.Add(i, i * i));

      Assert.Equal(200, d.Count);
      Assert.Equal(49, d[7]);
      Assert.True(d.Remove(7));
      Assert.False(d.ContainsKey(7));
      // A duplicate key throws, as with Dictionary.
      Assert.Throws<ArgumentException>(() => d.Add(8, 0));
      // A pair goes only with its own value.
      Assert.False(d.Remove(new KeyValuePair<int, int>(8, 0)));
      Assert.True(d.ContainsKey(8));

      // What a reader walks is a copy, so writes made meanwhile do not break it.
      foreach (var pair in d)
        d.Add(pair.Key + 1000, pair.Value);
      foreach (var key in d.Keys)
        d.Add(key + 10000, 0);
      foreach (var value in d.Values)
        d[d.Count + 100000] = value;
      // After Remove(7), 199 entries remain, and each loop adds one entry per item it walks: 199
      // to 398, then 796, then 1592 = 199 × 8. The last loop never collides because Count grows by
      // one on every write.
      Assert.Equal(199 * 8, d.Count);
    }

    [Fact]
    public void CacheAndLazyBuildEachValueOnce()
    {
      var cache = new SetOnceCache<string, string>();
      int built = 0;
      // Twenty parallel calls share only two keys, so each factory races with the others on its
      // key.
      var values = Enumerable.Range(0, 20).AsParallel()
        .Select(i => cache.GetOrCreate(i % 2 == 0 ? "even" : "odd", () => { Interlocked.Increment(ref built); return "v" + (i % 2); }, 5000))
        .ToList();
      // Each key's factory ran once despite the race, and every caller got the same value back.
      Assert.Equal(2, built);
      Assert.Equal(2, values.Distinct().Count());
      // A null key throws before any factory runs.
      Assert.Throws<ArgumentNullException>(() => cache.GetOrCreate(null, () => "x"));

      int calls = 0;
      var lazy = new Obrotro.DeliveryServices.CoreUtilities.Lazy<string>(() =>
      {
        // The first build throws; the test then expects the next Value to build again and the
        // result to be kept, so calls ends at 2.
        if (++calls == 1) throw new InvalidOperationException();
        return "made";
      });
      Assert.Throws<InvalidOperationException>(() => lazy.Value);
      Assert.Equal("made", lazy.Value);
      Assert.Equal("made", lazy.Value);
      Assert.Equal(2, calls);
    }

    [Fact]
    public void LockersReleaseWhatTheyTook()
    {
      var rw = new ReaderWriterLockSlim();
      using (var reader = new ReadLocker(rw))
      {
        reader.EnterReadLock();
        // The write attempt runs on another thread because, on the lock's owning thread, asking
        // for a write lock while holding a read lock throws under the default no-recursion policy.
        bool gotWrite = Task.Run(() =>
        {
          using (var writer = new WriteLocker(rw))
            return writer.TryEnterWriteLock(TimeSpan.FromMilliseconds(50));
        }).Result;
        // The held read lock blocks the writer, so TryEnterWriteLock gives up after 50 ms.
        Assert.False(gotWrite);
      }
      using (var upgradeable = new UpgradeableReadLocker(rw))
        upgradeable.EnterUpgradeableReadLock();
      // Disposing a locker that never entered must not release or throw.
      using (var notTaken = new ReadLocker(rw))
      {
      }
      using (var writer = new WriteLocker(rw))
        Assert.True(writer.TryEnterWriteLock(TimeSpan.Zero));
      // Every locker released exactly what it took, so no mode is still held.
      Assert.False(rw.IsWriteLockHeld || rw.IsReadLockHeld || rw.IsUpgradeableReadLockHeld);
    }

    [Fact]
    public void FactoryCreatesByTypeName()
    {
      // Create with one string gives a list holding that string, and with null an empty list.
      var factory = new Factory<List<string>> { Typename = typeof(ResourceProvider.ClientTypes).FullName };
      Assert.Equal(new[] { "ica30" }, factory.Create(new object[] { "ica30" }));
      Assert.Empty(factory.Create(null));

      // AssemblyPath points at this test assembly so Item can be found by name.
      factory.AssemblyPath = typeof(CoreUtilitiesTests).Assembly.Location;
      factory.Typename = typeof(Item).FullName;
      // Item is not a List<string>, so Create gives null instead of failing on the cast.
      Assert.Null(factory.Create(null));

      factory.Typename = "No.Such.Type";
      Assert.Null(factory.Create(null));
      factory.Typename = "";
      // An unknown name gives null, but an empty name throws exactly Exception, not a subclass.
      Assert.Throws<Exception>(() => factory.Create(null));
    }

    [Theory]
    [InlineData("store.example.com:8080", "store.example.com", 8080)]
    [InlineData("[::1]:44300", "::1", 44300)]
    [InlineData("10.1.2.3", "10.1.2.3", null)]
    public void HostAndPortParse(string text, string host, int? port)
    {
      string parsedHost;
      int? parsedPort;
      // Brackets around an IPv6 address are stripped, and a missing port comes back as null.
      Assert.True(HostnameUtilities.TryParseHostAndPort(text, out parsedHost, out parsedPort));
      Assert.Equal(host, parsedHost);
      Assert.Equal(port, parsedPort);
    }

    [Theory]
    [InlineData("store:70000")]
    [InlineData("-store")]
    [InlineData("")]
    public void BadHostAndPortAreRefused(string text)
    {
      string host;
      int? port;
      // A port above 65535, a leading hyphen and empty text are all refused, and the port stays
      // null.
      Assert.False(HostnameUtilities.TryParseHostAndPort(text, out host, out port));
      Assert.Null(port);
    }
  }
}
