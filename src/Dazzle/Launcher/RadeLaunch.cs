/*
 * Starts the configured RADE client either from a locally downloaded package (offline) or from RAD
 * text fetched from a store provider (online), and returns a LaunchResult instead of throwing.
 * Both paths first check that the client executable exists. Each then shows a LaunchProgressUI for
 * the whole attempt and checks its Cancelled flag before starting the process. The offline path
 * writes its own RAD file or falls back to command-line switches, while the online path rewrites
 * the provider's RAD text into a temporary file through LaunchWithRadFile.
 */
using Dazzle.DB;
using System;
using System.IO;
using System.Text;
using Dazzle.Model;
using Dazzle.Streaming;
using System.Diagnostics;
using System.Collections.Generic;

namespace Dazzle.Launcher
{  
    enum LaunchResult
    {
        Success,
        MissingSoftware,
        CouldNotFindStore,
        CouldNotContactStore,
        NoCredentials,
        Error,
        Cancelled,
        NotDownloaded,
        CertificateError,
        // The results of a failed launch remedy (RemedyHandler)
        EC_APP_LAUNCH_FAILED,
        EC_APP_MAINTENANCE_MODE,
        EC_MACHINE_POWER_OP_INPROGRESS,
        EC_MACHINE_POWER_OP_NO_MACHINE,
        EC_APP_GET_CWA_RESTART_FAILED,
        EC_APP_MACHINE_POWER_OP_REMEDIATION_FAILED
    }
    
    internal static class RadeLaunch
    {
        /// <summary>
        /// cmdline may be null, in which case the RAD file gets an empty CommandLine and the
        /// fallback arguments omit /cmdline.
        /// </summary>
        internal static LaunchResult LaunchOffline(string offlineid, string cmdline)
        {
            using (Tracer.Launch.Block("LaunchOffine {0} {1}", offlineid, cmdline  ))
            {
                // A null path and a missing file are both reported as MissingSoftware before any
                // UI is shown.
                if (Config.ObrotroRadeProg == null || !File.Exists(Config.ObrotroRadeProg))
                {
                    Tracer.Launch.Error("RADE client not avaiable");
                    return LaunchResult.MissingSoftware;
                }

                // Only a package in the GotLocalPackage state may be launched; any other status is reported
                // as NotDownloaded.
                if (RadeDeployDownloader.Instance
                    .GetPackageStatusForLaunch(offlineid) != PackageStatus.GotLocalPackage)
                {
                    Tracer.Launch.Error("App not downloaded");
                    return LaunchResult.NotDownloaded;
                }

                // The using block disposes the progress UI on every return path, including
                // cancellation and launch failure.
                using (LaunchProgressUI ui = new LaunchProgressUI(offlineid))
                {
                    ui.Show();
                    
                    string arg = null;

                    // Any failure while building the RAD file leaves arg null, and so does a false
                    // result from GetOfflineAppData. In either case the switch-based fallback
                    // below is used instead.
                    if (Config.LaunchRadeViaRadFile)
                    {
                        string packagerloc = null, initialapp = null, publishername = null;

                        try
                        {
                            string remoteloc = RadeUtils.GetRemotePackageLocation(offlineid);
                            if (string.IsNullOrEmpty(remoteloc))
                            {
                                throw new Exception("do not know remote location");
                            }



                            // The package location, initial app and publisher name are filled in
                            // only here, and they become the PackageLocation, InitialApp and
                            // FriendlyName keys.
                            if (RadeUtils.GetOfflineAppData(offlineid, out packagerloc, out initialapp, out publishername))
                            {
                                string content = string.Format
                                    (
                                    "[RADE]\nBrowserName={0}\r\nCommandLine={1}\r\nInitialApp={2}\r\nPackageLocation={3}\r\nRemoveRadFile={4}\r\nFriendlyName={5}\r\nLicenseType=Offline\r\nPackageRemoteLocation={6}\r\n",
                                     offlineid,
                                     cmdline??"",
                                     initialapp,
                                     packagerloc,
                                     Config.RemoveRadFileOnLaunch ? "yes" : "no",
                                     publishername,
                                     remoteloc);


                                // A GUID file name keeps concurrent launches from overwriting each
                                // other's RAD file, and the RemoveRadFile value written above
                                // follows Config.RemoveRadFileOnLaunch.
                                string tmp = Path.Combine(Config.TempDirectory, Guid.NewGuid() + ".rad");

                                // Encoding.Unicode writes UTF-16 little-endian with a byte-order
                                // mark, the same encoding LaunchWithRadFile uses.
                                File.WriteAllText(tmp, content, Encoding.Unicode);

                                arg = Utils.ToArgList(
                                    new List<string>(
                                        new string[] { tmp }));
                            }
                        }
                        catch (Exception ex)
                        {
                            Tracer.Launch.Error(ex, "Unable to create .rad file for launch");
                        }
                    }

                    if (arg == null)
                    {
                        arg = "/Offline:\"" + offlineid + "\"";

                        if (cmdline != null)
                        {
                            // A cmdline already wrapped in quotes is passed unchanged, and
                            // anything else is wrapped. For example, a b becomes /cmdline:"a b"
                            // while "a b" stays as it is. A two-character "" fails the length test
                            // and gets wrapped again.
                            if (cmdline.Length > 2 &&
                                cmdline[0] == '"' &&
                                cmdline[cmdline.Length - 1] == '"')
                            {
                                arg += " /cmdline:" + cmdline;
                            }
                            else
                            {
                                arg += " /cmdline:\"" + cmdline + "\"";
                            }
                        }
                    }

                    // Cancellation is checked after the arguments are prepared but before the
                    // process starts, so a cancel during RAD file creation still stops the launch.
                    if (ui.Cancelled)
                    {                        
                        Tracer.Launch.Trace("Launch cancelled by user");
                        return LaunchResult.Cancelled;
                    }

                    Tracer.Launch.Trace("Start Rade using {0}", arg);

                    try
                    {
                        // Process.Start can return null, and the handle is disposed at once
                        // because nothing here waits for the client.
                        Process.Start(Config.ObrotroRadeProg, arg)?.Dispose();
                    }
                    catch(Exception ex)
                    {
                        Tracer.Launch.Error(ex, "Failed to launch"); 
                        return LaunchResult.Error;
                    }

                    return LaunchResult.Success;
                }
            }
        }

        
        
        /// <summary>
        /// obrotroId is used only for tracing and the progress UI, while internalResourceId selects
        /// the RAD file from a store that must implement IRADProvider.
        /// </summary>
        internal static LaunchResult LaunchOnline(IProvider store, string internalResourceId, string obrotroId, string cmdline)
        {
            using (Tracer.Launch.Block("LaunchOnline {0} {1}", obrotroId, cmdline))
            {

                if (Config.ObrotroRadeProg == null || !File.Exists(Config.ObrotroRadeProg))
                {
                    Tracer.Launch.CallCompletedWithError("Rade client not installed");
                    return LaunchResult.MissingSoftware;
                }

                IRADProvider prov = store as IRADProvider;
                if (prov == null)
                {
                    Tracer.Launch.Error("Provider not able to deal with RADE apps");
                    return LaunchResult.Error;
                }
                
                using (LaunchProgressUI ui = new LaunchProgressUI(obrotroId))
                {                    
                    ui.Show();

                    string radfile;

                    // CommsError is caught before the general handler so that its cancelled and
                    // certificate flags map to Cancelled and CertificateError. Any other failure
                    // becomes Error.
                    try
                    {
                        radfile = prov.GetRadFile(internalResourceId, true);
                    }
                    catch (CommsError ex)
                    {
                        Tracer.Launch.Error(ex, "Failed to get RAD file");
                        if (ex.WasCancelled)
                        {
                            return LaunchResult.Cancelled;
                        }
                        if (ex.WasCertificateError)
                        {
                            return LaunchResult.CertificateError;
                        }
                        return LaunchResult.Error;
                    }
                    catch (Exception ex)
                    {
                        Tracer.Launch.Error(ex, "Failed to get RAD file");
                        return LaunchResult.Error;
                    }

                    // This check runs after the fetch, so a cancel made while the RAD file
                    // downloads stops the launch before anything is written or started.
                    if (ui.Cancelled)
                    {
                        Tracer.Launch.Trace("Launch cancelled by user");
                        return LaunchResult.Cancelled;
                    }


                    // The fetched RAD text is checked for an available package before any temp
                    // file is created.
                    if (!RadeDeployDownloader.Instance
                        .CheckPackageAvailableForOnlineLaunch(radfile))
                    {
                        Tracer.Launch.CallCompletedWithError("No package available for online Rade launch");
                        return LaunchResult.Error;
                    }

                    try
                    {
                        LaunchWithRadFile(radfile, cmdline);
                    }
                    catch(Exception ex)
                    {
                        Tracer.Launch.Error(ex, "Failed to launch rad file");
                        return LaunchResult.Error;
                    }
                    return LaunchResult.Success;
                }
            }
        }

        /// <summary>
        /// Copies RAD text line by line into a new temp file, rewriting RemoveRadFile and
        /// ExtraCmdLine on the way, then starts the client on that file. Exceptions propagate to
        /// LaunchOnline, which maps them to Error.
        /// </summary>
        private static void LaunchWithRadFile(string content, string cmdline)
        {
            // GetTempPath returns a path ending in a separator, so plain concatenation gives a
            // valid file name.
            string tmp = Path.GetTempPath() + Guid.NewGuid() + ".rad";

            if (File.Exists(tmp))
            {
                File.Delete(tmp);
            }

            Tracer.Launch.Trace("Launcing with RAD file. Temp RAD file:{0}", tmp);

            using (TextReader reader = new StringReader(content))
            using (TextWriter writer = new StreamWriter(tmp, false, Encoding.Unicode))
            {
                string line;
                
                while ((line = reader.ReadLine()) != null)
                {
                    // An existing RemoveRadFile line is replaced with yes, but if the provider
                    // sent none, none is added.
                    if (line.StartsWith("RemoveRadFile="))
                    {
                        line = "RemoveRadFile=yes";
                    }
                    else if (line.StartsWith("ExtraCmdLine=") && cmdline != null)
                    {
                        string end;
                        // Example: with ExtraCmdLine=/a %* /b and cmdline x y, the text after %*
                        // (" /b") is held back and the line is cut to ExtraCmdLine=/a followed by
                        // a space. The quoted argument and then the held-back text are appended,
                        // giving ExtraCmdLine=/a  "x y" /b. Without %* the argument goes at the
                        // end of the line.
                        int idx = line.IndexOf("%*");

                        if (idx == -1)
                        {
                            end = "";
                        }
                        else
                        {
                            end = line.Substring(idx + 2);
                            line = line.Substring(0, idx);
                        }

                        // A cmdline containing any double quote is appended as it is, while one
                        // without quotes is wrapped in quotes.
                        if (cmdline.IndexOf('"') == -1)
                        {
                            line = line + " \"" + cmdline + "\"";
                        }
                        else
                        {
                            line = line + " " + cmdline;
                        }
                        

                        line += end;
                        
                        
                    }

                    
                    writer.WriteLine(line);
                }
            }

            // This runs after the using block has flushed and closed the writer, so the client
            // sees the complete file. The path is quoted in case the temp directory contains
            // spaces.
            Process.Start(Config.ObrotroRadeProg, "\"" + tmp + "\"")?.Dispose();            
        }
    }
}
