using System.Runtime.InteropServices;

namespace SHDocVw
{
    /// <summary>
    /// FileDownloadEvent must have same signature as .NET FileDownloadEventHandler
    /// </summary>
    [TypeIdentifier("eab22ac0-30c1-11cf-a7eb-0000c05bae0b", "SHDocVw.DWebBrowserEvents2_FileDownloadEventHandler")]
    public delegate void DWebBrowserEvents2_FileDownloadEventHandler([In] bool ActiveDocument, [In][Out] ref bool Cancel);

    /// <summary>
    /// WindowClosingEvent must have same signature as .NET WindowClosingEventHandler
    /// </summary>
    [TypeIdentifier("eab22ac0-30c1-11cf-a7eb-0000c05bae0b", "SHDocVw.DWebBrowserEvents2_WindowClosingEventHandler")]
    public delegate void DWebBrowserEvents2_WindowClosingEventHandler([In] bool IsChildWindow, [In][Out] ref bool Cancel);
}
