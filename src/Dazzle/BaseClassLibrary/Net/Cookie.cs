namespace Dazzle.BaseClassLibrary.Net
{
    /// <summary>
    /// A cookie that the host of the store page sends with a navigation; nothing of it is read in
    /// this program.
    /// </summary>
    public class Cookie
    {
    }
}
