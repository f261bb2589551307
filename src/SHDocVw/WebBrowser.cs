using System.Runtime.InteropServices;

namespace SHDocVw
{
    /// <summary>
    /// The IE control's automation object (IWebBrowser2), as the WPF web browser holds it. No member
    /// of it is called, so none is declared.
    /// </summary>
    [ComImport]
    [Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E")]
    [TypeIdentifier("eab22ac0-30c1-11cf-a7eb-0000c05bae0b", "SHDocVw.WebBrowser")]
    public interface WebBrowser
    {
    }
}
