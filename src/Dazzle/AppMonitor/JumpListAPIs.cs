/*
 * Resolves icon files for jump list and Start menu entries, and relays CEF download notifications
 * to events. A web icon URL becomes a cached .ico file in the stash: an SVG is downloaded and
 * converted directly, while other images are fetched through the current provider and then
 * converted. A resource's icon is reused from Config.IconDirectory when a file there matches the
 * resource's friendly name; otherwise it is built from the resource's raw icon bytes and written
 * there. A recent file's extension picks one of the bundled .ico files through the nameTypes
 * table. One static image converter serves every GetIcon call until SetImageToIconConverter
 * replaces it.
 */
using Dazzle.AppMonitor.Control;
using Dazzle.BaseClassLibrary.ImageProcessing;
using Dazzle.BaseClassLibrary.Net;
using Dazzle.DeliveryServicesClient;
using Dazzle.Install;
using Dazzle.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;

namespace Dazzle.AppMonitor
{
    /// <summary>
    /// Relays CEF download callbacks to two events so subscribers can watch downloads without
    /// handling CEF callbacks themselves.
    /// </summary>
    internal class CefDownloadHandler : CefSharp.IDownloadHandler
    {
        /// <summary>
        /// Raised before a download starts, with the item CEF reports; it runs before the callback
        /// is disposed.
        /// </summary>
        public event EventHandler<CefSharp.DownloadItem> OnBeforeDownloadFired;
        /// <summary>
        /// Raised on each progress or state update CEF reports for a download.
        /// </summary>
        public event EventHandler<CefSharp.DownloadItem> OnDownloadUpdatedFired;
        public void OnBeforeDownload(CefSharp.IWebBrowser chromiumWebBrowser, CefSharp.IBrowser browser, CefSharp.DownloadItem downloadItem, CefSharp.IBeforeDownloadCallback callback)
        {
            // Subscribers run first, while the callback is still alive.
            OnBeforeDownloadFired?.Invoke(this, downloadItem);
            // The callback is disposed without Continue being called, so no save location is
            // chosen here; the IsDisposed check avoids disposing it twice.
            if (!callback.IsDisposed)
            {
                callback.Dispose();
            }
        }

        public void OnDownloadUpdated(CefSharp.IWebBrowser chromiumWebBrowser, CefSharp.IBrowser browser, CefSharp.DownloadItem downloadItem, CefSharp.IDownloadItemCallback callback)
        {
            // The update callback is neither used nor disposed; subscribers only get the item.
            OnDownloadUpdatedFired?.Invoke(this, downloadItem);
        }
    }
    /// <summary>
    /// Static helpers that return paths to .ico files for jump list and Start menu entries; an
    /// empty string means no icon path could be produced.
    /// </summary>
    public class JumplistStartmenuIcons
    {
        /// <summary>
        /// Maps an icon name to the extensions that use it. Lookups include the leading dot and are
        /// made in lower case, so ".PDF" finds "pdf". ".xml" appears under both "code_file" and
        /// "text", and ".rtf" under both "text" and "word"; the last matching entry in enumeration
        /// order wins.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, bool>> nameTypes = new Dictionary<string, Dictionary<string, bool>>()
        {
            { "mdb", new Dictionary<string, bool>()
                           {
                                  {".mdb", true}
                           }
            },
            { "air", new Dictionary<string, bool>()
                           {
                                  {".air", true}
                           }
            },
            { "audio", new Dictionary<string, bool>()
                           {
                                  {".aa", true},
                                  {".aac", true},
                                  {".aax", true},
                                  {".aif", true},
                                  {".aiff", true},
                                  {".alac", true},
                                  {".au", true},
                                  {".flac", true},
                                  {".iff", true},
                                  {".m3u", true},
                                  {".m4a", true},
                                  {".m4p", true},
                                  {".mid", true},
                                  {".mogg", true},
                                  {".mp2", true},
                                  {".mp3", true},
                                  {".mpa", true},
                                  {".oga", true},
                                  {".ogg", true},
                                  {".ra", true},
                                  {".wav", true},
                                  {".wma", true}
                           }
            },
            { "dwg", new Dictionary<string, bool>()
                           {
                                  {".dwg", true}
                           }
            },
            { "code_file", new Dictionary<string, bool>()
                           {
                                  {".aspx", true},
                                  {".bat", true},
                                  {".c", true},
                                  {".class", true},
                                  {".cpp", true},
                                  {".cs", true},
                                  {".css", true},
                                  {".cxx", true},
                                  {".exe", true},
                                  {".h", true},
                                  {".htm", true},
                                  {".html", true},
                                  {".hxx", true},
                                  {".java", true},
                                  {".js", true},
                                  {".jsx", true},
                                  {".ts", true},
                                  {".tsx", true},
                                  {".py", true},
                                  {".xml", true}
                           }
            },
            { "dcm", new Dictionary<string, bool>()
                           {
                                  {".dcm", true}
                           }
            },
            { "email", new Dictionary<string, bool>()
                           {
                                  {".eml", true},
                                  {".emlx", true},
                                  {".msg", true}
                           }
            },
            { "eps", new Dictionary<string, bool>()
                           {
                                  {".eps", true},
                                  {".epsf", true},
                                  {".epsi", true}
                           }
            },
            { "excel", new Dictionary<string, bool>()
                           {
                                  {".csv", true},
                                  {".excel", true},
                                  {".xls", true},
                                  {".xlsb", true},
                                  {".xlsm", true},
                                  {".xlsx", true},
                                  {".xlt", true},
                                  {".xltm", true},
                                  {".xltx", true},
                                  {".xlw", true}
                           }
            },
            { "flash", new Dictionary<string, bool>()
                           {
                                  {".as", true},
                                  {".asc", true},
                                  {".fla", true},
                                  {".flash", true},
                                  {".jsfl", true},
                                  {".swf", true}
                           }
            },
            { "illustrator", new Dictionary<string, bool>()
                           {
                                  {".ai", true}
                           }
            },
            { "images", new Dictionary<string, bool>()
                           {
                                  {".bmp", true},
                                  {".exif", true},
                                  {".gif", true},
                                  {".jpeg", true},
                                  {".jpg", true},
                                  {".pdn", true},
                                  {".png", true},
                                  {".raw", true},
                                  {".svg", true},
                                  {".tif", true},
                                  {".tiff", true}
                           }
            },
            { "indesign", new Dictionary<string, bool>()
                           {
                                  {".indb", true},
                                  {".indd", true},
                                  {".indl", true},
                                  {".indt", true},
                                  {".inx", true}
                           }
            },
            { "keynote", new Dictionary<string, bool>()
                           {
                                  {".key", true}
                           }
            },
            { "rivet", new Dictionary<string, bool>()
                           {
                                  {".rvt", true}
                           }
            },
            { "nwd", new Dictionary<string, bool>()
                           {
                                  {".nwd", true}
                           }
            },
            { "nwf", new Dictionary<string, bool>()
                           {
                                  {".nwf", true}
                           }
            },
            { "nwc", new Dictionary<string, bool>()
                           {
                                  {".nwc", true},
                                  {".nwctxt", true}
                           }
            },
            { "numbers", new Dictionary<string, bool>()
                           {
                                  {".numbers", true}
                           }
            },
            { "one", new Dictionary<string, bool>()
                           {
                                  {".one", true},
                                  {".onea", true},
                                  {".onetoc", true},
                                  {".onetoc2", true},
                                  {".onetmp", true},
                                  {".onepkg", true}
                           }
            },
            { "pages", new Dictionary<string, bool>()
                           {
                                  {".pages", true}
                           }
            },
            { "pdf", new Dictionary<string, bool>()
                           {
                                  {".pdf", true}
                           }
            },
            { "photoshop", new Dictionary<string, bool>()
                           {
                                  {".psd", true},
                                  {".ps", true}
                           }
            },
            { "powerpoint", new Dictionary<string, bool>()
                           {
                                  {".pot", true},
                                  {".potm", true},
                                  {".ppam", true},
                                  {".pps", true},
                                  {".ppsx", true},
                                  {".ppt", true},
                                  {".pptm", true},
                                  {".pptx", true},
                                  {".sldm", true},
                                  {".sldx", true}
                           }
            },
            { "mpp", new Dictionary<string, bool>()
                           {
                                  {".mpd", true},
                                  {".mpp", true},
                                  {".mpt", true},
                                  {".mpx", true}
                           }
            },
            { "pub", new Dictionary<string, bool>()
                           {
                                  {".pub", true}
                           }
            },
            { "qbb", new Dictionary<string, bool>()
                           {
                                  {".qbb", true}
                           }
            },
            { "qbw", new Dictionary<string, bool>()
                           {
                                  {".qbw", true}
                           }
            },
            { "sketch", new Dictionary<string, bool>()
                           {
                                  {".sketch", true}
                           }
            },
            { "text", new Dictionary<string, bool>()
                           {
                                  {".log", true},
                                  {".rtf", true},
                                  {".text", true},
                                  {".txt", true},
                                  {".xml", true}
                           }
            },
            { "video", new Dictionary<string, bool>()
                           {
                                  {".mov", true},
                                  {".mp4", true},
                                  {".m4v", true},
                                  {".wmv", true},
                                  {".mkv", true},
                                  {".avi", true},
                                  {".flv", true},
                                  {".3gp", true},
                                  {".3g2", true},
                                  {".mpg", true}
                           }
            },
            { "vsd", new Dictionary<string, bool>()
                           {
                                  {".vdx", true},
                                  {".vsdm", true},
                                  {".vsdx", true},
                                  {".vsd", true},
                                  {".vss", true},
                                  {".vst", true},
                                  {".vsx", true},
                                  {".vtx", true}
                           }
            },
            { "word", new Dictionary<string, bool>()
                           {
                                  {".doc", true},
                                  {".docm", true},
                                  {".docx", true},
                                  {".dot", true},
                                  {".dotm", true},
                                  {".dotx", true},
                                  {".rtf", true}
                           }
            },
            { "zip", new Dictionary<string, bool>()
                           {
                                  {".7z", true},
                                  {".bz2", true},
                                  {".gz", true},
                                  {".rar", true},
                                  {".zip", true},
                                  {".zipx", true}
                           }
            }
        };

        /// <summary>
        /// Shared by every GetIcon call; SetImageToIconConverter swaps it for all later calls.
        /// </summary>
        private static IImageToIconConverter imageToIconConverter = new ImageToIconConverter();
        /// <summary>
        /// Returns a path to an .ico for iconUrl, downloading and converting the image only when no
        /// cached .ico with the same base name exists yet.
        /// </summary>
        public static string GetIcon(string iconUrl, string fileExtension)
        {
            // Either argument being null, empty or whitespace yields string.Empty with no network
            // traffic.
            if (string.IsNullOrWhiteSpace(iconUrl) || string.IsNullOrWhiteSpace(fileExtension))
                return string.Empty;

            // The query string is cut off, so "img/app?s=32" gives the base name "app"; two URLs
            // with the same base name share one cached icon.
            var baseFileNameFromIconUrl = Path.GetFileNameWithoutExtension(iconUrl).Split('?')[0];
            // The cached icon lives in the stash under the base name with an .ico extension, which
            // is the path returned on later calls.
            var discoverIcoCachedFileName = WpfUi.Web.ScriptHostHelper.ToStashedFileName(baseFileNameFromIconUrl, ".ico");
            if (File.Exists(discoverIcoCachedFileName))
                return discoverIcoCachedFileName;

            // The comparison is exact and case-sensitive, so ".SVG" takes the provider path below
            // instead.
            if (fileExtension == ".svg")
            {
                // The SVG is streamed over HTTP and converted straight into the cached .ico path,
                // so no intermediate file is written in this branch.
                using (var stream = HTTPFetch.SendSimpleRequestWithStreamResponse(iconUrl))
                    imageToIconConverter.Convert(stream, ImageType.Svg, discoverIcoCachedFileName);
                return discoverIcoCachedFileName;
            }

            var isKasadaCheckVisible = false;
            // A relative iconUrl is resolved against the provider's store URL; an absolute one
            // replaces it.
            var icoUri = new Uri(Controller.State.CurrentProvider.GetStoreURL(), iconUrl);
            // The headers ask for JSON or text responses and carry a fresh lower-case GUID as the
            // transaction id, so every request gets a new id.
            var receiveDict = WpfUi.Web.ScriptHostHelper.ModifyHeaders($"Accept:application/json, text/plain, */*\nX-Obrotro-IsUsingHTTPS:Yes\nX-Requested-With:XMLHttpRequest\nObrotro-TransactionId:{Guid.NewGuid().ToString().ToLower()}", icoUri, "", ref isKasadaCheckVisible);
            // Running the async send on a pool thread and blocking with Wait makes this method
            // synchronous; its continuations do not need the calling thread, which is blocked
            // until the download finishes.
            Task.Run(() => Controller.State.CurrentProvider.SendAndReceiveAsync(true, icoUri, receiveDict, "", "GET", baseFileNameFromIconUrl)).Wait();
            // The converter reads the file stashed under the same base name with the original
            // extension, and its return value becomes the result.
            return imageToIconConverter.Convert(WpfUi.Web.ScriptHostHelper.ToStashedFileName(baseFileNameFromIconUrl, fileExtension));
        }
        /// <summary>
        /// Returns the path of an icon for the resource, reusing a file already in
        /// Config.IconDirectory when possible, or string.Empty when the resource supplies no icon
        /// bytes.
        /// </summary>
        public static string GetIconNew(IResource resource, bool allowCredUi)
        {
            // All whitespace is removed and the result lower-cased, so "My App" gives "myapp".
            var iconNamePrefix = Regex.Replace(resource.FriendlyName, @"\s", "").ToLower();

            // Before the first icon there is no icon directory to look in; it is created further
            // down.
            foreach (var tempFile in Directory.Exists(Config.IconDirectory) ? Directory.GetFiles(Config.IconDirectory) : new string[0])
            {
                // Only the part of the file name before the first underscore counts,
                // case-insensitively, so "MyApp_1234.ico" matches "myapp"; the first match in
                // directory listing order is returned.
                if (Path.GetFileNameWithoutExtension(tempFile).Split('_')[0].ToLower().Equals(iconNamePrefix))
                {
                    return tempFile;
                }
            }
            // No cached file matched, so the icon bytes are requested from the resource, passing
            // allowCredUi through.
            byte[] iconBytes = (resource as Resource).GetIcon(allowCredUi);

            IIcon icon;
            // Null or zero-length bytes leave icon null, which yields string.Empty below.
            if (iconBytes != null && iconBytes.Length > 0)
            {
                icon = new IconFromRawBytes(iconBytes, resource.FriendlyName);
                // Only an icon whose Filename is still null is written to disk; the directory is
                // created first because writing needs it to exist.
                if (icon.Filename == null)
                {
                    if (!Env.Directory.Exists(Config.IconDirectory))
                    {
                        Env.Directory.CreateDirectory(Config.IconDirectory);
                    }
                    icon.WriteToFile(Config.IconDirectory);
                }
            }
            else
            {
                icon = null;
            }

            // The result is the icon's Filename as it stands after any write.
            return icon == null ? string.Empty : icon.Filename;
        }
        /// <summary>
        /// Maps a file name to a bundled icon under the install directory: a known extension gives
        /// its icon, an unknown one "unknown.ico", and no extension "folder.ico".
        /// </summary>
        public static string IconPathForRecentFiles(string fileName)
        {
            try
            {
                // Constructing FileInfo throws for malformed names, and the catch below turns that
                // into string.Empty.
                var fileInfo = new FileInfo(fileName);
                // Lower-casing lets "Report.XLSX" look up ".xlsx", which is stored in lower case.
                var fileExtension = Path.GetExtension(fileName).ToLowerInvariant();
                if (!string.IsNullOrWhiteSpace(fileExtension))
                {
                    var iconNameUsed = string.Empty;
                    // The loop does not stop at the first hit, so an extension listed under
                    // several icon names ends with the last one enumerated; every entry in the
                    // table is true, so the ContainsValue check passes for any matching entry.
                    foreach (var extensionIconPair in nameTypes)
                    {
                        if (extensionIconPair.Value.ContainsKey(fileExtension) && extensionIconPair.Value.ContainsValue(true))
                        {
                            iconNameUsed = extensionIconPair.Key;
                        }
                    }

                    // An extension in no list, such as ".abc", falls back to "unknown.ico".
                    if (string.IsNullOrWhiteSpace(iconNameUsed))
                        iconNameUsed = "unknown";

                    // "Report.XLSX" gives <install directory>\JumplistFilesIcons\excel.ico; the
                    // file's existence is not checked.
                    return Path.Combine(Config.AnthemInstallDirectory, "JumplistFilesIcons", iconNameUsed + ".ico");
                }
                else
                {
                    // A name with no extension, such as a folder path or "notes.", gets the folder
                    // icon.
                    var iconNameUsed = "folder";
                    return Path.Combine(Config.AnthemInstallDirectory, "JumplistFilesIcons", iconNameUsed + ".ico");
                }
            }
            catch
            {
                // Any exception from parsing the name or building the path yields string.Empty.
                return string.Empty;
            }
        }
        /// <summary>
        /// Replaces the shared converter for all later GetIcon calls.
        /// </summary>
        internal static void SetImageToIconConverter(IImageToIconConverter converter)
        {
            imageToIconConverter = converter;
        }
    }
}
