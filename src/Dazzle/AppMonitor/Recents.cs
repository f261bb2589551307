namespace Dazzle.AppMonitor
{
    /// <summary>
    /// The base of the recently used entries of the Start menu, such as the workspace actions.
    /// </summary>
    public class Recents
    {
    }
}
