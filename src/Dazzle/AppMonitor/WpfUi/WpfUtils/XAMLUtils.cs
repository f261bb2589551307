using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Dazzle.AppMonitor.WpfUi.WpfUtils
{
    /// <summary>
    /// Finds elements in the visual tree of a view.
    /// </summary>
    internal static class XAMLUtils
    {
        /// <summary>
        /// The elements of the type below root, the nearest levels first.
        /// </summary>
        internal static IEnumerable<DependencyObject> GetChildrenByType(DependencyObject root, Type type)
        {
            var level = new Queue<DependencyObject>();
            level.Enqueue(root);
            while (level.Count > 0)
            {
                DependencyObject parent = level.Dequeue();
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                    if (type.IsInstanceOfType(child))
                        yield return child;
                    level.Enqueue(child);
                }
            }
        }

        /// <summary>
        /// The nearest element of the type above element, looking no higher than stopAt; null when
        /// there is none.
        /// </summary>
        internal static DependencyObject GetAncestor(DependencyObject element, Type type, DependencyObject stopAt = null)
        {
            for (DependencyObject parent = VisualTreeHelper.GetParent(element); parent != null && parent != stopAt; parent = VisualTreeHelper.GetParent(parent))
            {
                if (type.IsInstanceOfType(parent))
                    return parent;
            }
            return null;
        }

        /// <summary>
        /// The elements below root that give the property a value other than its default, such as a
        /// name.
        /// </summary>
        internal static IEnumerable<FrameworkElement> FindChildrenWithProperty(DependencyObject root, DependencyProperty property)
        {
            foreach (DependencyObject child in GetChildrenByType(root, typeof(FrameworkElement)))
            {
                if (!Equals(child.GetValue(property), property.DefaultMetadata.DefaultValue))
                    yield return (FrameworkElement)child;
            }
        }
    }
}
