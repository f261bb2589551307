/*
 * Base WPF control that keeps a view model in a dependency property and copies it into
 * DataContext, so child bindings resolve against it. Design-mode detection is computed once and
 * cached statically, and ClearDesignTimeData uses it to leave designer data in place.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Dazzle.AppMonitor.WpfUi.UserControls
{
  public class DazzleUserControl : UserControl, IDisposable
  {
    protected static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof (BaseViewModel), typeof (DazzleUserControl));
    /// <summary>
    /// Null until the first read, then shared by all instances.
    /// </summary>
    private static bool? isInDesignMode;

    protected void ClearDesignTimeData()
    {
      if (DazzleUserControl.IsInDesignMode)
        return;
      // A binding with a null path makes DataContext follow the inherited one again, dropping any
      // local design-time data.
      this.SetBinding(FrameworkElement.DataContextProperty, (string) null);
    }

    private static bool IsInDesignMode
    {
      get
      {
        if (!DazzleUserControl.isInDesignMode.HasValue)
        {
          DazzleUserControl.isInDesignMode = new bool?((bool) DependencyPropertyDescriptor.FromProperty(DesignerProperties.IsInDesignModeProperty, typeof (FrameworkElement)).Metadata.DefaultValue);
        }
        return DazzleUserControl.isInDesignMode.Value;
      }
    }

    public BaseViewModel ViewModel
    {
      get
      {
        return (BaseViewModel) this.GetValue(DazzleUserControl.ViewModelProperty);
      }
      set
      {
        this.SetValue(DazzleUserControl.ViewModelProperty, value);
        this.SetValue(FrameworkElement.DataContextProperty, value);
      }
    }

    public virtual void Dispose()
    {
    }
  }
}
