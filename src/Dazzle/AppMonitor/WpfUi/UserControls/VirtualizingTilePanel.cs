using System.Windows;
using System.Windows.Controls;
using Dazzle.AppMonitor.WpfUi.WpfUtils;

namespace Dazzle.AppMonitor.WpfUi.UserControls
{
    /// <summary>
    /// Lays the tiles of a list out in rows, left to right, and scrolls its scroll viewer to the
    /// row of a tile.
    /// </summary>
    public class VirtualizingTilePanel : WrapPanel
    {
        /// <summary>
        /// Scrolls the row of the item's tile to the top of the view; the first row when item is
        /// null.
        /// </summary>
        public void ScrollToTopOfView(object item)
        {
            ScrollViewer scroller = XAMLUtils.GetAncestor(this, typeof(ScrollViewer)) as ScrollViewer;
            if (scroller != null)
                scroller.ScrollToVerticalOffset(item == null ? 0.0 : GetActualPosition(item).Y);
        }

        /// <summary>
        /// Where the item's tile is in the panel; the panel's corner when no tile shows it.
        /// </summary>
        public Point GetActualPosition(object item)
        {
            foreach (UIElement child in Children)
            {
                FrameworkElement tile = child as FrameworkElement;
                if (tile != null && tile.DataContext == item)
                    return tile.TranslatePoint(new Point(), this);
            }
            return new Point();
        }
    }
}
