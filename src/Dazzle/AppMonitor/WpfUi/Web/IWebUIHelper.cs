/*
 * Declares resource launch with parameters. Both overloads report back through callBackFunction,
 * whose two strings match the (callbackId, status) shape of the ctxs launch replies.
 */
using Dazzle.Model;

namespace Dazzle.AppMonitor.WpfUi.Web
{
    public interface IWebUIHelper
    {
        void launchAppWithParamImpl(CurrentStoreInfo info, string strlaunchParams, string callbackid,
                System.Action<string, string> callBackFunction, IWebControl web = null);
        /// <summary>
        /// Adds to the first overload a rid with a JSON parameter string, an optional fallback
        /// resource and an optional icon URL.
        /// </summary>
        void launchAppWithParamImpl(CurrentStoreInfo info, string rid, string strJasonParam, string callbackid,
            System.Action<string, string> callBackFunction, IResource fallbackResource = null, string iconurl = null, IWebControl web = null);
        void SaveResourceLaunchStarttime();


    }
}
