/*
 * Picks the ControlTemplate for a category row from a multi-binding, choosing between the top and
 * folder templates by the item's subcategories and its parent's state. Convert also marks items as
 * folders on the item itself, so a row's result can depend on its parent having been converted
 * first.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Dazzle.AppMonitor.WpfUi;

internal class CategoryLineItemSelector : FrameworkElement, IMultiValueConverter
{
    public ControlTemplate CategoryTopTemplate
    {
        get => (ControlTemplate)GetValue(CategoryTopTemplateProperty);
        set => SetValue(CategoryTopTemplateProperty, value);
    }

    public ControlTemplate CategoryFolderTemplate
    {
        get => (ControlTemplate)GetValue(CategoryFolderTemplateProperty);
        set => SetValue(CategoryFolderTemplateProperty, value);
    }

    public ControlTemplate CategorySubCatTemplate
    {
        get => (ControlTemplate)GetValue(CategorySubCatTemplateProperty);
        set => SetValue(CategorySubCatTemplateProperty, value);
    }

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // Binding order is item, then view model; any other value, such as the unset placeholder
        // of a binding not yet resolved, gives null.
        var item = values[0] as StoreTreeCategory;
        var viewModel = values[1] as RuntimeViewModel;

        if (item != null)
        {
            // An item with subcategories is flagged as a folder even when it keeps the top
            // template: a first-level item with children, whose parent has no Parent and no folder
            // flag, falls through to the top template, yet its own children then take the folder
            // branch below.
            if (item.Categories.Count > 0)
            {
                item.folderCat = true;
                if (item.Parent.Parent != null || item.Parent.folderCat)
                    return CategoryFolderTemplate;
            }
            // Folder status passes down, so any child of a flagged item is flagged too and gets
            // the folder template, whatever its own subcategories.
            if (item.Parent.folderCat)
            {
                item.folderCat = true;
                return CategoryFolderTemplate;
            }

            return CategoryTopTemplate;
        }

        return CategoryTopTemplate;
    }


    /// <summary>
    /// Template choice is one-way, and a binding that tries to write back gets an exception.
    /// </summary>
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// These are dependency properties, which the FrameworkElement base allows, so templates can be
    /// assigned as resources or through bindings in XAML.
    /// </summary>
    private static readonly DependencyProperty CategoryTopTemplateProperty =
        DependencyProperty.Register("CategoryTopTemplate",
            typeof(ControlTemplate), typeof(CategoryLineItemSelector),
            new UIPropertyMetadata());

    private static readonly DependencyProperty CategoryFolderTemplateProperty =
        DependencyProperty.Register("CategoryFolderTemplate",
            typeof(ControlTemplate), typeof(CategoryLineItemSelector),
            new UIPropertyMetadata());

    private static readonly DependencyProperty CategorySubCatTemplateProperty =
        DependencyProperty.Register("CategorySubCatTemplate",
            typeof(ControlTemplate), typeof(CategoryLineItemSelector),
            new UIPropertyMetadata());
}
