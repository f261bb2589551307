/*
 * Shows and closes a receiver progress notification for one app launch, and lets other code cancel
 * that launch by notification id. The constructor looks up the app's display name. Show opens the
 * notification and records the instance in a static map keyed by the returned id. Dispose closes
 * it after Delay, which is how ICARunner.Launch ends each launch inside a using block. Static
 * Cancel and HideAll reach live instances through that map, and an id of 0 means no notification
 * is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dazzle.Install;


namespace Dazzle.Launcher
{
  /// <summary>
  /// Handles UI that appears while launching a ICA session
  /// 
  /// Static methods handle lookups of active uis from passed in launchBoxId
  /// 
  /// </summary>
  public class LaunchProgressUI : IDisposable
  {
    #region Fields

    private static Dictionary<uint, LaunchProgressUI> launchUIMap = new Dictionary<uint, LaunchProgressUI>();

    private string displayName;
    private string displayIcon;

    private uint launchBoxId;
    #endregion

    #region Properties

    public bool Cancelled { get; set; }
    public TimeSpan Delay { get; set; }
    #endregion

    #region Constructors

    public LaunchProgressUI(string obrotroId)
    {
      //Get display name
      Delay = TimeSpan.FromSeconds(1.5);
      var installedApps = from app in Env.Installer.InstalledApps
                          where app.ObrotroId == obrotroId
                          select app;
      // Exactly one installed app must match. With zero or duplicate matches the constructor
      // throws, so an ambiguous id never gets a notification.
      if (installedApps.Count()  == 1)
      {
        var app = installedApps.First();
        displayName = app.DisplayName;
        displayIcon = app.DisplayIcon;
      }
      else
      {
        string message = string.Format("App with obrotroId {0} had {1} entries in the uninstall area of the registry", obrotroId, installedApps.Count());
        DB.Tracer.Launch.Error(message);
        throw new Exception(message);
      }
    }
    #endregion

    #region Methods

    public void Show()
    {
      lock (launchUIMap)
      {
        // Opens at most one notification per instance. None opens once Cancelled is set, so a
        // Cancel that arrives before Show suppresses it.
        if (launchBoxId == 0 && !Cancelled)
        {
          try
          {
            launchBoxId = AppMonitor.Helper.AppReceiverDLL.ShowProgressNotification(CommonResource.LaunchProgressUI_Show_Contacting_store, string.Format(CommonResource.LaunchBoxMoreInfo, displayName));
          }
          catch (Exception e)
          {
            DB.Tracer.Launch.Error(e, "AppReceiverDLL.ShowLaunchBox exception");
          }

          if (launchBoxId != 0)
          {
            launchUIMap[launchBoxId] = this;
          }
        }
      }
    }

    public void HideDelayed()
    {
      // Below one second the notification closes at once. HideNow zeroes the id, so the block
      // below then does nothing.
      if (Delay.TotalSeconds < 1)
      {
        HideNow();
      }

      lock (launchUIMap)
      {
        if (launchBoxId != 0)
        {
          Action action = () =>
          {
            System.Threading.Thread.Sleep(Delay);
            try
            {
              AppMonitor.Helper.AppReceiverDLL.CloseProgressNotification(launchBoxId);
              launchBoxId = 0;
            }
            catch (Exception e)
            {
              DB.Tracer.Launch.Error(e, "AppReceiverDLL.CloseLaunchBox exception");
            }
          };
          // The close runs on a background thread after Delay, but the map entry is dropped now,
          // so Cancel and HideAll no longer reach this instance.
          action.BeginInvoke(action.EndInvoke, null);
          launchUIMap.Remove(launchBoxId);
        }
      }
    }

    public void HideNow()
    {
      lock (launchUIMap)
      {
        if (launchBoxId != 0)
        {
          try
          {
            AppMonitor.Helper.AppReceiverDLL.CloseProgressNotification(launchBoxId);
          }
          catch (Exception e)
          {
            DB.Tracer.Launch.Error(e, "AppReceiverDLL.CloseLaunchBox exception");
          }

          launchUIMap.Remove(launchBoxId);
          launchBoxId = 0;
        }
      }
    }

    public static void Cancel(uint launchBoxId)
    {
      lock (launchUIMap)
      {
        if (launchUIMap.ContainsKey(launchBoxId))
        {
          var launch = launchUIMap[launchBoxId];
          // Set before closing, because the launch code checks Cancelled between its steps and
          // then returns Cancelled.
          launch.Cancelled = true;
          launch.HideNow();
        }
      }
    }

    public static void HideAll()
    {
      using (DB.Tracer.UI.Block("LaunchProgressUI HideAll"))
      lock (launchUIMap)
      {
        // Copies the values first because HideNow removes entries, which would break a live
        // enumeration. The lock is reentrant, so HideNow's own lock does not block here.
        var uis = new List<LaunchProgressUI>(launchUIMap.Values);
        foreach (var launchui in uis)
        {
          launchui.HideNow();
        }
      }
    }

    /// <summary>
    /// Shows the error on the receiver's notice of the launch with the transaction id.
    /// </summary>
    public static void NotifyLaunchError(string transactionId, string errorMessage)
    {
      try
      {
        AppMonitor.Helper.AppReceiverDLL.NotifyLaunchError(transactionId, errorMessage);
      }
      catch (Exception e)
      {
        DB.Tracer.Launch.Error(e, "AppReceiverDLL.NotifyLaunchError exception");
      }
    }

    /// <summary>
    /// Used for the 'using' paradigm to allow this ui to be destroyed when done
    /// </summary>
    public void Dispose()
    {
      HideDelayed();
    }

    #endregion
  }
}
