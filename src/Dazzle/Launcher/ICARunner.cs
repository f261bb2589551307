using System;
using System.Linq;
using System.IO;
using System.Diagnostics;


namespace Dazzle.Launcher
{
  #region Usings

  using System.Threading;

  using Dazzle.Install;
  using Dazzle.LaunchUtils;
  using Dazzle.Model;

  #endregion

  static class ICARunner
  {
    #region Constants

    /// <summary>
    /// Once launched, the progress notice stays up this long before closing, instead of the default
    /// 1.5 seconds.
    /// </summary>
    private static readonly TimeSpan LAUNCH_DIALOG_DELAY = TimeSpan.FromSeconds(4);

    /// <summary>
    /// With 2-second waits, at most four retries for ResourceUnavailable, about 8 seconds of
    /// waiting before the first error is rethrown.
    /// </summary>
    private const int RESOURCE_UNAVAILABLE_MAX_ATTEMPTS = 5;
    private const int RESOURCE_UNAVAILABLE_RETRY_WAIT_SECONDS = 2;
    #endregion

    #region Methods

    /// <summary>
    /// Launches an ICA file
    /// </summary>
    /// <param name="store">IStore that the resource belongs to, must support IICAStore</param>
    /// <param name="resourceId">The store's resourceId for the resource. This is a base 64 id</param>
    /// <param name="obrotroId">The "alternative" format id, looks like "MyHostedStore.Uk//notepad"</param>
    /// <param name="cmdline">Additional cmdline arguments to send, surround with quotes where required</param>
    internal static LaunchResult Launch(IProvider store, string resourceId, string obrotroId, string cmdline, Program.ReconnectAction icaReconnectAction)
    {
      const string icaClientNotAvailable = "ICAClient not avaiable";

      // check we have a valid launch method
      if (Config.ICALaunchMethod == ICALaunchMethod.None || !File.Exists(Config.ObrotroICAPath))
      {
        DB.Tracer.Launch.CallCompletedWithError(icaClientNotAvailable);
        return LaunchResult.MissingSoftware;
      }

      // Query the store that the resource comes from for the resource's
      IICAProvider icastore = store as IICAProvider;
      if (icastore == null)
      {
        DB.Tracer.Launch.CallCompletedWithError("Provider is not an ICA Provider");
        return LaunchResult.Error;
      }

      // ask system to check the connection before starting
      if (icaReconnectAction != null)
      {
        var result = icaReconnectAction(true);
        if (result == ReconnectStatus.InteractiveError)
        {
          DB.Tracer.Launch.Trace("Reconnect triggered abort");
          return LaunchResult.Error;
        }
        else if (result == ReconnectStatus.Cancel)
        {
          DB.Tracer.Launch.Trace("Reconnect triggered abort");
          return LaunchResult.Cancelled;
        }
      }

      // Disposal calls HideDelayed, so every return path below closes the notice. Construction
      // throws unless exactly one installed app matches obrotroId.
      using (var launchProgressUI = new LaunchProgressUI(obrotroId))
      {
        launchProgressUI.Show();

        string filedata, url;
        DB.Tracer.Launch.Trace(DB.TraceKind.Verbose, "Get ica file for '{0}'", obrotroId);
        try
        {
          filedata = GetICAFileRetryLoop(icastore, resourceId, launchProgressUI, out url);
        }
        catch (CommsError e)
        {
          DB.Tracer.Launch.CallCompletedWithError(e, "Got Comms Error");
          // Cancellation is checked first, so a cancel or a timeout (which is raised as cancelled)
          // is never reported as a certificate or contact error.
          if (launchProgressUI.Cancelled || e.WasCancelled)
          {
            DB.Tracer.Launch.Trace("Launch cancelled by user");
            return LaunchResult.Cancelled;
          }
          if (e.WasCertificateError)
          {
            return LaunchResult.CertificateError;
          }

          if (e.ShowAsCouldNotContactStore)
          {
            return LaunchResult.CouldNotContactStore;
          }

          return LaunchResult.Error;
        }
        catch (Exception e)
        {
          DB.Tracer.Launch.CallCompletedWithError(e, "Failed to get ICA file");
          return LaunchResult.Error;
        }

        if (launchProgressUI.Cancelled)
        {
          DB.Tracer.Launch.CallCompletedWithError("Launch cancelled by user");
          return LaunchResult.Cancelled;
        }

        // Cancellation is checked both before and after generating the file so that a cancel made
        // during either step stops the launch before the client starts.
        cmdline = ICALaunchUtils.GenerateLaunchFile(filedata, cmdline, out var icafile);

        if (launchProgressUI.Cancelled)
        {
          DB.Tracer.Launch.CallCompletedWithError("Launch cancelled by user");
          return LaunchResult.Cancelled;
        }

        // Run it
        try
        {
          ICALaunchUtils.LaunchViaFile(icafile, cmdline, url);
        }
        catch (Exception e)
        {
          DB.Tracer.Launch.CallCompletedWithError(e, "Error launching the ICA file");
          return LaunchResult.Error;
        }

        launchProgressUI.Delay = LAUNCH_DIALOG_DELAY;
        return LaunchResult.Success;
      }
    }

    /// <summary>
    /// Attempts to retrieve an ICA file. Will honour and action reties if requested
    /// </summary>
    private static string GetICAFileRetryLoop(IICAProvider icastore, string resourceId, LaunchProgressUI launchProgressUI, out string url)
    {
      var timeoutAt = DateTime.Now + Config.LaunchTimeout;
      int resourceUnavailableAttempts = 1;
      // A zero span makes the first attempt immediate, and a null key means the request is not a
      // retry.
      var retryException = new RetryException { retryKey = null, retrySpan = new TimeSpan() };
      // The loop stops when the next wait would pass the deadline, not after it, so no sleep ever
      // overruns Config.LaunchTimeout.
      while (DateTime.Now + retryException.retrySpan < timeoutAt)
      {
        // Cancellation is only seen after the sleep, so a cancel can take up to one retry span to
        // take effect.
        Thread.Sleep(retryException.retrySpan);
        if (launchProgressUI.Cancelled)
        {
          throw new CommsError(icastore, "Launch cancelled");
        }

        // attempt to get a new file
        try
        {
          return icastore.GetICAFile(resourceId, retryException.retryKey, true, out url);
        }
        // we are handling a retry
        catch (RetryException retry)
        {
          // The provider chooses both the delay and the key for the next request. These retries do
          // not count toward the ResourceUnavailable limit.
          retryException = retry;
        }
        // Remote system returned an error, handle resource unavailable retry which can occur if you launch a resource to soon after registering with CAG
        catch (CommsError e)
        {
          // The counter starts at 1, so the fifth ResourceUnavailable error is rethrown: one first
          // attempt plus four retries.
          if (e.ErrorId != "ResourceUnavailable" || resourceUnavailableAttempts>= RESOURCE_UNAVAILABLE_MAX_ATTEMPTS)
          {
            if (resourceUnavailableAttempts >= RESOURCE_UNAVAILABLE_MAX_ATTEMPTS)
              Log.Write(EventLogEntryType.Error, "Application launch failed due ResourceUnavailable error. Exceeded max attempts. Application id: {0}", resourceId );
            throw;
          }

          // This could happen when reconnecting back to the CAG so the CAG needs some time to setup the registry sub key, keep trying, most likely scenario, max 5
          resourceUnavailableAttempts++;
          DB.Tracer.Launch.Trace(DB.TraceKind.Verbose, "GetICAFileRetryLoop: retrying due to possible bogus ResourceUnavailable error");
          Log.Write(EventLogEntryType.Warning, "Retrying application launch due to possible transient ResourceUnavailable error. Attempt {0} of {1}. Application id: {2}", resourceUnavailableAttempts, RESOURCE_UNAVAILABLE_MAX_ATTEMPTS, resourceId);
          // The key is reset to null, so a ResourceUnavailable retry starts a fresh request rather
          // than continuing a provider retry.
          retryException = new RetryException { retrySpan = TimeSpan.FromSeconds(RESOURCE_UNAVAILABLE_RETRY_WAIT_SECONDS)  };
        }

        DB.Tracer.Launch.Trace(DB.TraceKind.Verbose, "GetICAFileRetryLoop: retrying in {0}", retryException.retrySpan);
      }

      DB.Tracer.Launch.Trace(DB.TraceKind.Verbose, "GetICAFileRetryLoop timed out after {0}", Config.LaunchTimeout);

      // Marked as cancelled so that Launch returns Cancelled rather than Error when the timeout is
      // reached.
      throw new CommsError(icastore, "Timed out", CredentialsFailure.None, 
        null,  // innerException
        wasCancelled: true);
    }
    #endregion
  }

}
