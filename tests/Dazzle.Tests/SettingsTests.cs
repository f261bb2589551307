/*
 * Tests of the settings side of the named pipe and of the store rules the settings screens use.
 * SettingsIpcServer takes one JSON line per request and answers with one JSON line. Requests reach
 * it either through a real pipe client or straight through ProcessRequest, and the Operations
 * class gives it answers the test controls. Another test runs the disable and enable steps for a
 * store's apps inside a StoreFixture. The policy tests override settings for the length of a using
 * block. A TextWriterTraceListener catches trace output wherever a test checks logged messages.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Dazzle.AppMonitor.Control;
using Dazzle.AppMonitor.Helper;
using Dazzle.AppMonitor.WpfUi.Windows.EditFarms;
using Dazzle.Install;
using Dazzle.Model;
using Dazzle.PNAgent;
using Microsoft.Win32;
using Newtonsoft.Json;
using Shared.Settings;
using Xunit;

namespace Dazzle.Tests
{
  public class SettingsTests
  {
    /// <summary>
    /// The settings program's side: answers as the test sets them.
    /// </summary>
    class Operations : IStoreOperations
    {
      /// <summary>
      /// UpdateStore returns whatever the test puts here; until then it holds the enum's default
      /// value.
      /// </summary>
      public StoreUpdateResult UpdateResult;
      public IReadOnlyList<StoreInfo> GetStores() => new[] { new StoreInfo { Id = "Sales", Name = "Sales" } };
      public void AddStore() { }
      public void RemoveStore(string storeId) { }
      public StoreUpdateResult UpdateStore(StoreInfo editedStoreInfo) => UpdateResult;
      public IReadOnlyList<ResourceInfo> GetSubscribedResources(string storeId) => new ResourceInfo[0];
      public void SetStoreEnabled(string storeId, bool enabled) { }
      /// <summary>
      /// Answers false, so no store may be added through this class.
      /// </summary>
      public bool CanAddStore() => false;
    }

    [Fact]
    public void ThePipeAnswersRequests()
    {
      // The first server owns the pipe and answers the client below.
      var server = new SettingsIpcServer(new Operations());
      server.Start();
      // A second server of the pipe (a second UI start) cannot make it, and tries again after a pause.
      var second = new SettingsIpcServer(new Operations());
      var trace = new StringWriter();
      // The listener is added before the second Start, so that server's failed attempts to take
      // the pipe are caught.
      var listener = new TextWriterTraceListener(trace);
      Trace.Listeners.Add(listener);
      second.Start();
      try
      {
        // InOut lets one stream carry both the request and the reply.
        using (var pipe = new NamedPipeClientStream(".", "SspToSettingsNamedPipe-3F7A2B1C-8D4E-4F90-A5B6-C7D8E9F01234", PipeDirection.InOut))
        {
          pipe.Connect(5000);
          // AutoFlush sends each line at once. Without it the request could sit in the writer's
          // buffer while ReadLine waits for a reply.
          var writer = new StreamWriter(pipe) { AutoFlush = true };
          writer.WriteLine("{\"Command\":\"GetStores\"}");
          // Data holds the result as a JSON string of its own, so it is deserialized a second
          // time.
          var response = JsonConvert.DeserializeObject<SettingsResponse>(new StreamReader(pipe).ReadLine());
          Assert.True(response.Success);
          Assert.Equal("Sales", JsonConvert.DeserializeObject<List<StoreInfo>>(response.Data)[0].Name);
        }
        // The pause gives the second server time to fail and try again while the listener still
        // records.
        Thread.Sleep(1500);
      }
      finally
      {
        // The second server stops before the listener goes, so its last failure is still traced;
        // then the first server stops.
        second.Stop();
        Trace.Listeners.Remove(listener);
        server.Stop();
      }
      // The range allows one to three traced failures, since how many retries fit in the pause
      // depends on timing.
      Assert.InRange(Regex.Matches(trace.ToString(), "connection failed").Count, 1, 3);
    }

    [Fact]
    public void BadRequestsAndFailedUpdatesAreRefused()
    {
      var operations = new Operations();
      var server = new SettingsIpcServer(operations);

      // Truncated JSON is refused with a parse-error message.
      Assert.StartsWith("Invalid settings IPC request JSON", server.ProcessRequest("{\"Command\":").ErrorMessage);
      // A numeric Command that names no command is refused, and the number is echoed in the
      // message.
      Assert.Equal("Unknown settings IPC command: 99.", server.ProcessRequest("{\"Command\":99}").ErrorMessage);
      // UpdateStore with no Payload cannot succeed.
      Assert.False(server.ProcessRequest("{\"Command\":\"UpdateStore\"}").Success);

      // Payload is a JSON string that holds a StoreInfo, so its quotes are escaped twice, once for
      // JSON and once for C#.
      var update = "{\"Command\":\"UpdateStore\",\"Payload\":\"{\\\"Id\\\":\\\"Sales\\\",\\\"Name\\\":\\\"Sales\\\"}\"}";
      // A result other than Success becomes an error message naming that result.
      operations.UpdateResult = StoreUpdateResult.DuplicateName;
      Assert.Equal("UpdateStore failed: DuplicateName", server.ProcessRequest(update).ErrorMessage);
      operations.UpdateResult = StoreUpdateResult.Success;
      Assert.True(server.ProcessRequest(update).Success);
    }

    /// <summary>
    /// The pipe's EnableStore runs in StoreOperations, which holds Controller.State (Windows only);
    /// here run its steps for each subscribed app: disabling (flag, Start-menu entries, local
    /// unsubscribe), then enabling (flag, Start-menu entries from the installed-program entry).
    /// </summary>
    [Fact]
    public void AppsOfADisabledStoreComeBackWhenItIsEnabled()
    {
      using (var store = new StoreFixture())
      {
        var state = store.Start(addStore: true);
        // Refresh loads the store's apps, so Word and Sheets exist to subscribe.
        StoreFixture.Refresh(state, state.Providers.Single());
        var apps = state.Resources.Where(r => r.FriendlyName == "Word" || r.FriendlyName == "Sheets").Cast<PNAResource>().ToList();
        foreach (var app in apps)
        {
          // Install records the pending playlist, as StoreTests also checks.
          app.PendingPlaylist = @"Office\" + app.FriendlyName;
          app.Install(true, false);
          // These are the disabling steps: the flag first, then file associations off, then the
          // local unsubscribe.
          app.SetFlag(SubscriptionState.LocallyUnsubscribed);
          InstallAPI.DisableFTA(app);
          SubscriptionsController.UnsubscribeLocallyInBackground(app);
          // Even after the local unsubscribe, the flag leaves the app logically subscribed and not
          // unsubscribing.
          Assert.True(app.State.IsLogicallySubscribed() && !app.State.IsUnSubscribing());
        }
        // The trace covers only the enabling steps, so the matches below come from them.
        var trace = new StringWriter();
        var listener = new TextWriterTraceListener(trace);
        Trace.Listeners.Add(listener);
        foreach (var app in apps)
        {
          // The enabling steps clear the flag, then EnableFTA recreates the Start-menu entries.
          app.ClearFlag(SubscriptionState.LocallyUnsubscribed);
          InstallAPI.EnableFTA(app);
        }
        Trace.Listeners.Remove(listener);
        // Here no shell makes the entries, so each is traced.
        foreach (var app in apps)
          Assert.Matches(app.FriendlyName + @"\.lnk to .* -launch .* -ObrotroID " + app.RID + " not made", trace.ToString());

        // RemoveStore disables the store first: its apps go, even one still flagged by a disabling.
        var first = apps[0];
        // The key path is saved before removal so the check afterwards can see that it is gone.
        var entry = first.LocalRegistryKey;
        first.SetFlag(SubscriptionState.LocallyUnsubscribed);
        // With the store disabled and the flag still set, this background unsubscribe removes the
        // app.
        first.Provider.EnabledUserOverride = false;
        SubscriptionsController.UnsubscribeLocallyInBackground(first);
        // The unsubscribe runs in the background, so the test polls up to 100 times at 50 ms,
        // about five seconds in all.
        for (int i = 0; i < 100 && first.State.IsLogicallySubscribed(); i++)
          Thread.Sleep(50);
        Assert.False(first.State.IsLogicallySubscribed());
        // OpenSubKey returns null once the key is deleted.
        Assert.Null(Registry.CurrentUser.OpenSubKey(entry));
      }
    }

    /// <summary>
    /// Builds a policy-test store from a fresh client whose ConfiguredByAdministator holds the
    /// given text; isPrimary marks it as the primary store.
    /// </summary>
    static ConfigUiStore Store(string configuredBy, bool isPrimary = false)
    {
      var provider = new PNAgentClient(new GlobalState(), null) { ConfiguredByAdministator = configuredBy };
      return new ConfigUiStore(provider, isPrimary);
    }

    [Fact]
    public void StorePoliciesFollowTheSettings()
    {
      // False is deletable; adm and MS are not; True is deletable only as the primary here.
      Assert.True(StorePolicyRules.IsDeletable(Store("False")));
      Assert.False(StorePolicyRules.IsDeletable(Store("adm")));
      Assert.False(StorePolicyRules.IsDeletable(Store("MS")));
      Assert.True(StorePolicyRules.IsDeletable(Store("True", isPrimary: true)));
      // With ConfiguredByMerchandisingServer at 1, even the primary True store cannot be deleted.
      using (new Settings().Set("ConfiguredByMerchandisingServer", 1))
        Assert.False(StorePolicyRules.IsDeletable(Store("True", isPrimary: true)));
      const string canAddStore = "{\"Command\":\"CanAddStore\"}";
      // StoreOperations answers CanAddStore from the AllowAddStore setting, with Data as the JSON
      // text false or true.
      var server = new SettingsIpcServer(new StoreOperations(new ConfigUtilsStub()));
      using (new Settings().Set("AllowAddStore", "none"))
      {
        // The setting none both blocks adding stores and makes a user-added store undeletable.
        Assert.False(StorePolicyRules.IsDeletable(Store("False")));
        Assert.Equal("false", server.ProcessRequest(canAddStore).Data);
      }
      // A value that names no setting means enabled.
      using (new Settings().Set("AllowAddStore", "Sometimes"))
      {
        Assert.True(StorePolicyRules.IsDeletable(Store("False")));
        Assert.Equal("true", server.ProcessRequest(canAddStore).Data);
      }

      var enforced = Store("False");
      // A name enforced by the admin makes the name read-only but leaves the description editable.
      enforced.NameEnforcedByAdmin = "true";
      Assert.True(StorePolicyRules.IsNameReadOnly(enforced) && !StorePolicyRules.IsDescriptionReadOnly(enforced));
      Assert.False(StorePolicyRules.IsNameReadOnly(Store("ADM")));
      using (new Settings().Set("SelfServiceFlags", 1))
      {
        // With SelfServiceFlags at 1, ADM locks both fields while adm locks neither, so the text
        // is matched case-sensitively.
        Assert.True(StorePolicyRules.IsNameReadOnly(Store("ADM")) && StorePolicyRules.IsDescriptionReadOnly(Store("ADM")));
        Assert.False(StorePolicyRules.IsDescriptionReadOnly(Store("adm")));
      }
    }
  }
}
