using Dazzle.DB;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;

namespace Dazzle.AppMonitor.WpfUi.Web
{
    public class UrlHelper
    {
        /// <summary>
        /// Scheme categories; the IsUrlAllowed methods map each one to what may be opened or
        /// navigated.
        /// </summary>
        public enum SchemeReturnValues
        {
            SCHEME_HTTP = 0,
            SCHEME_ABOUT = 1,
            SCHEME_WHITELISTED = 2,
            SCHEME_WHITELISTEDFILE = 3,
            SCHEME_DENIED = 4
        };
        #region Private Members

        /// <summary>
        /// Compared with List.Contains, which is case-sensitive; Uri.Scheme is already lowercase,
        /// so entries must be lowercase too.
        /// </summary>
        private static List<string> WhitelistedSchemes = new List<string>()
            {
                "mailto"
            };

        /// <summary>
        /// Read once, when the class is first used; later changes to these settings are not seen.
        /// </summary>
        private static List<string> WhitelistedFilePath = new List<string>()
            {
                Config.AnthemLocalStoreDirectory,
                Config.AnthemInstallDirectory
            };

        #endregion

        /// <summary>
        /// Checks if a URI scheme is whitelisted for our usage
        /// </summary>
        /// <param name="uriScheme">Scheme of an Uri</param>
        /// <returns>true if it is whitelisted</returns>
        private static bool IsSchemeWhitelisted(String uriScheme)
        {
            return WhitelistedSchemes.Contains(uriScheme);
        }

        /// <summary>
        /// Checks if a URL of the given scheme category may be opened outside the browser
        /// </summary>
        /// <param name="sv">Scheme category of the URL</param>
        /// <returns>true if it may be opened</returns>
        public static bool IsUrlAllowedForPopUp(SchemeReturnValues sv)
        {
            // Pop-ups may hand http/https and whitelisted schemes to the shell; file and about
            // URLs cannot.
            return sv == SchemeReturnValues.SCHEME_WHITELISTED || sv == SchemeReturnValues.SCHEME_HTTP;
        }

        /// <summary>
        /// Checks if a URL of the given scheme category may be navigated to inside the browser
        /// </summary>
        /// <param name="sv">Scheme category of the URL</param>
        /// <returns>true if navigation is allowed</returns>
        public static bool IsUrlAllowedForNavigation(SchemeReturnValues sv)
        {
            // In-browser navigation allows http/https, about and whitelisted file paths, but not
            // mailto-style schemes.
            return sv == SchemeReturnValues.SCHEME_HTTP ||
                   sv == SchemeReturnValues.SCHEME_WHITELISTEDFILE ||
                   sv == SchemeReturnValues.SCHEME_ABOUT;
        }

        public static SchemeReturnValues ValidateUrlScheme(string url)
        {
            Uri parsedUri;

            
            // Throws NullReferenceException on a null url. Relative and unparsable URLs fall
            // through to DENIED.
            bool parseResult = Uri.TryCreate(url.Trim(), UriKind.Absolute, out parsedUri);

            if (parseResult)
            {
                if (parsedUri.Scheme == "http" || parsedUri.Scheme == "https")
                    return SchemeReturnValues.SCHEME_HTTP;

                /* about urls for Chrome are used to thing like about:blank or about:plugins, so let that pass for now */
                if (parsedUri.Scheme == "about")
                    return SchemeReturnValues.SCHEME_ABOUT;

                // Unescaped and turned into backslashes so "%20" and "/" forms match the
                // directories. A separator is added so a path such as "C:\AppX\..." does not match
                // a "C:\App" prefix. StartsWith is ordinal and case-sensitive, so drive-letter
                // case must match.
                if (parsedUri.IsFile &&
                    WhitelistedFilePath.Any(wfp => Uri.UnescapeDataString(parsedUri.AbsolutePath).Replace("/", "\\").StartsWith(wfp + (wfp.EndsWith("\\") ? string.Empty : "\\"))))
                {

                    return SchemeReturnValues.SCHEME_WHITELISTEDFILE;
                }

                // Checked last, so a scheme such as mailto only counts after the http, about and
                // file checks.
                if (IsSchemeWhitelisted(parsedUri.Scheme))
                    return SchemeReturnValues.SCHEME_WHITELISTED;
            }

            Tracer.Web.Trace("ValidateUrlScheme:Blocking URL from opening as it is either invalid or unsafe.");
            return SchemeReturnValues.SCHEME_DENIED;
        }

        public static bool OpenUrlUsingProcessStart(string url)
        {
            if (IsUrlAllowedForPopUp(ValidateUrlScheme(url)))
            {
                // UseShellExecute hands the URL to the system default handler, such as the mail
                // client or default browser.
                var psi = new ProcessStartInfo(url) { UseShellExecute = true };
                Process.Start(psi);
                return true;
            }
            return false;
        }
    }
}
