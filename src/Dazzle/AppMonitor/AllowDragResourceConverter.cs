using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Dazzle.Model;

namespace Dazzle.AppMonitor
{
  /// <summary>
  /// Provides a binding between a list of properties (on a resource)
  /// and a boolean that determines whether or not the resource represented
  /// by the properties is moveable.
  /// </summary>
  public class AllowDragResourceConverter : System.Windows.Markup.MarkupExtension, IMultiValueConverter
  {
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      // Every markup use returns the one shared instance. The converter holds no state, so sharing
      // it is harmless.
      return instance;
    }

    #region IMultiValueConverter Members

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      // values[0] must be the local SubscriptionState and values[1] the ServerSubscriptionState,
      // in that order. The casts throw if a binding supplies other types, such as an unset value,
      // or supplies fewer than two values.
      return IsMoveable((SubscriptionState)values[0], (ServerSubscriptionState)values[1]);
    }
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      // Conversion is one-way only; two-way bindings through this converter fail.
      throw new NotSupportedException();
    }

    #endregion

    /// <summary>
    /// Determines whether the resource associated with a given state is moveable 
    /// (i.e. draggable in the Delivery Services Console) or not 
    /// </summary>
    /// <param name="resource">Resource.</param>
    /// <returns>True if the Resource is draggable in the Delivery Services Console; otherwise, False.</returns>
    public static bool IsMoveable(IResource resource)
    {
      // A null resource is reported as not draggable instead of throwing.
      return resource != null && IsMoveable(resource.State, resource.ServerState);
    }

    /// <summary>
    /// Determines whether the resource associated with a given state is moveable 
    /// (i.e. draggable in the Delivery Services Console) or not 
    /// </summary>
    /// <param name="localState">Local subscription state of the resource.</param>
    /// <param name="serverState">Server subscription state of the resource.</param>
    /// <returns>True if the Resource is draggable in the Delivery Services Console; otherwise, False.</returns>
    public static bool IsMoveable(SubscriptionState localState, ServerSubscriptionState serverState)
    {
      // Draggable when the item is logically subscribed, or when it is not and the server state
      // still counts as subscribable. The result matches "subscribed or subscribable"; the local
      // subscription check decides first.
      return (!SubscriptionStateUtils.IsLogicallySubscribed(localState) && //Unsubscribed local applications
                ServerSubscriptionStateUtils.IsSubscribable(serverState) == true) || //Must also be subscribable from before
                SubscriptionStateUtils.IsLogicallySubscribed(localState); //Any of the subscribed apps
    }

    readonly static AllowDragResourceConverter instance = new AllowDragResourceConverter();

  }
}
