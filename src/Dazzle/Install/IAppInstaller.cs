using System.Collections.Generic;
using Dazzle.Model;

namespace Dazzle.Install
{
    /// <summary>
    /// Installs the apps that need a client program of their own (InstallAPI hands it the jobs
    /// that it can install), and knows its apps among the installed programs.
    /// </summary>
    public interface IAppInstaller
    {
        /// <summary>
        /// The client type that the app's keywords imply; null when they imply none.
        /// </summary>
        string ImpliedClientTypeFromKeywords(IEnumerable<string> keywords);

        bool CanInstall(IResource resource, IList<string> clientTypes);

        InstallerJob.Status Install(InstallerJob job);

        /// <summary>
        /// False when the app is none of the installer's, which leaves it to others.
        /// </summary>
        bool Uninstall(IResource resource);

        bool Uninstall(string RID);

        IList<InstalledAppData> GetInstalledAppData();
    }
}
