using System.Runtime.InteropServices;

namespace mshtml
{
    /////////////////////////////////////////////////////////////////////////////////////////////////////////////////
    // Interface: IHTMLDocument
    /////////////////////////////////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Its one member (script) is not called: the first gap of IHTMLDocument2 stands for it.
    /// </summary>
    [TypeIdentifier]
    [Guid("626FC520-A41E-11CF-A731-00A0C9082637")]
    [ComImport]
    public interface IHTMLDocument
    {
    }
}
