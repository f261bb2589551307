namespace Dazzle.AppMonitor.WpfUi
{
    /// <summary>
    /// The converter of the action cell of the icon view; CategoryLineItemSelector registers its
    /// template properties under it.
    /// </summary>
    internal class IconViewActionCellConverter
    {
    }
}
