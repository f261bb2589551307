/*
 * Completion callbacks keyed by a requestId that report a launch status, a file URL, an enumerated
 * resource list or a resource update.
 */
using System;
using System.Collections.Generic;

using Dazzle.Model;

namespace Dazzle.AppMonitor.WpfUi.Web
{
    public interface ICebWSUIResponseGenerator
    {
        void ctxs_launchResource_complete(string requestId, string callbackId, string status);
        void getFileUri_complete(string requestId, string fileURL);
        void enumerateResource_complete(string requestId, IList<IResource> resources);
        void UpdateResources_complete(EventArgs eventArgs);
    }
}
