using System.Collections.Generic;

namespace Dazzle.Model {
    public enum PackageStatus {
        NotApplicable, NoLocalPackage, GotLocalPackage, Pending, Error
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
