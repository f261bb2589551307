/*
 * Polls the store's network location until it resolves to something other than Unknown, then
 * returns it. An exception stops polling and returns the value stored so far.
 */
using System;
using System.Threading;
using Dazzle.BaseClassLibrary.Shims;
using Dazzle.Logger;
using TraceKind = Dazzle.DB.TraceKind;

namespace Dazzle.AppMonitor.Helper
{
    /// <summary>
    /// Gets the NL status of the current store.
    /// </summary>
    public class NetworkLocationHandler
    {
        public static NetworkLocation GetNetworkLocationStatus(string storeUrl)
        {
            // The pre-decrement makes the loop run 20 times, with the counter going from 19 down
            // to 0. An unresolved store therefore blocks for about 40 seconds, including a sleep
            // after the last attempt.
            var retryTimes = 20;

            var secureClientLocation = NetworkLocation.Unknown;
            while (--retryTimes >= 0)
            {
                try
                {
                    uint nwLocation = 0;
                    // A false return leaves the earlier value in place. That value can only be
                    // Unknown here, because any other value ends the loop.
                    if (AppReceiver.GetNetworkLocationForStore(storeUrl, ref nwLocation))
                    {
                        secureClientLocation = (NetworkLocation)nwLocation;
                    }
                    if (secureClientLocation == NetworkLocation.Unknown)
                    {
                        Tracer.Controller.Trace(TraceKind.AppMonitor, "Network location deciding. retry ({0} togo)", retryTimes);
                        Thread.Sleep(2000);
                    }
                    else
                    {
                        Tracer.Controller.Trace(TraceKind.AppMonitor, "GetNetworkLocationStatus: Current Network detected as {0}", secureClientLocation);
                        break;
                    }
                }
                catch (Exception ex)
                {
                    Tracer.Controller.Trace(TraceKind.AppMonitor, "GetNetworkLocationStatus: GetNetworkLocationForStore exception");
                    Tracer.Controller.Error(ex, "GetNetworkLocationStatuse: GetNetworkLocationForStore exception");
                    // The first exception ends polling at once instead of using up the remaining
                    // retries.
                    break;
                }
            }
            return secureClientLocation;
        }
    }
}
