/*
 * Presents several package downloaders as one. Refresh, registration and database dumps are
 * forwarded to each downloader in list order, and launch status comes from the first downloader
 * that reports one.
 */
using System.Collections.Generic;

using Dazzle.Model;


using System.Xml;

namespace Dazzle
{
    class PackageDownloaderAggregator : IPackageDownloader
    {
        private readonly IList<IPackageDownloader> list;

        /// <summary>
        /// The list reference is kept as given, so later changes the caller makes to it change
        /// which downloaders receive calls.
        /// </summary>
        internal PackageDownloaderAggregator(IList<IPackageDownloader> list)
        {
            this.list = list;
        }

        public void Refresh(RefreshMode mode, bool foreground, IList<IProvider> providersToRefresh)
        {
            foreach (IPackageDownloader pd in list)
            {
                pd.Refresh(mode, foreground, providersToRefresh);
            }
        }

        public void Register(IGlobalState state)
        {
            foreach (IPackageDownloader pd in list)
            {
                pd.Register(state);
            }
        }

        public void DbDump(XmlElement e, string options)
        {
            foreach (IPackageDownloader pd in list)
            {
                pd.DbDump(e, options);
            }
        }

        /// <summary>
        /// Downloaders are asked in list order and the first non-None status wins. For example, if
        /// the first returns None and the second returns any other status, that second status is
        /// returned and later downloaders are not asked. An empty list gives None.
        /// </summary>
        public PackageStatus GetPackageStatusForLaunch(IResource resource)
        {
            foreach (IPackageDownloader downloader in list)
            {
                var result = downloader.GetPackageStatusForLaunch(resource);
                if (result != PackageStatus.None)
                {
                    return result;
                }
            }
            return PackageStatus.None;
        }
    }
}
