using System.Collections.Generic;

namespace Dazzle.Model {
    public enum PackageStatus {
        NotApplicable, NoLocalPackage, GotLocalPackage, Pending, Error,

        // The names that the GoToMeeting downloader and the aggregator of downloaders give the
        // same statuses.
        None = NotApplicable, Nothing = NotApplicable,
        Available = GotLocalPackage, NotAvailable = NoLocalPackage, Downloading = Pending,
    }

    /// <summary>
    /// Gets and tracks local packages for resources. Register must be called with the global state
    /// before any other call.
    /// </summary>
    public interface IPackageDownloader {
        void Refresh(RefreshMode mode, bool foreground, IList<IProvider> providersToRefresh);
        void Register(IGlobalState state);
        /// <summary>
        /// Pending means a package is still on its way, so a launch would have to wait.
        /// </summary>
        PackageStatus GetPackageStatusForLaunch(IResource resource);
        void DbDump(System.Xml.XmlElement e, string options);
    }

}
