namespace Dazzle.BaseClassLibrary
{
    /// <summary>
    /// The view that the store page shows; no view is named in this program.
    /// </summary>
    public enum View
    {
    }
}
