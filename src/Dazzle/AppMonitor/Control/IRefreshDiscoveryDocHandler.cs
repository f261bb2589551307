/*
 * Declares a string-returning refresh event, plus a method for raising it that returns a string
 * result.
 */
using System;

namespace Dazzle.AppMonitor.Control
{
    public delegate string RefreshDiscoveryDocEventHandler(object sender, EventArgs args);

    public interface IRefreshDiscoveryDocHandler
    {
        event RefreshDiscoveryDocEventHandler StartRefreshOfDiscoveryDoc;
        string InvokeRefreshDiscoveryDocEventHandler(object sender, EventArgs args);
    }

}
