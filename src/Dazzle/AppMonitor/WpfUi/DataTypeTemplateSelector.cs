using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Dazzle.AppMonitor.WpfUi
{
    /// <summary>
    /// Simple way of selecting a template based on data type
    /// </summary>
    /// <remarks>	
    /// <Window.Resources>
    ///      <DataTemplate DataType="{x:Type dz:FavoritesViewModel}">
    ///            <dz:FavoritesView DataContext="{Binding}" />
    ///       </DataTemplate>
    ///		<dz:DataTypeTemplateSelector x:Key="dataTypeTemplateSelector">
    ///			<dz:DataTypeTemplatePair Type="{x:Type dz:IconTemplateViewModel}" DataTemplate="{StaticResource IconTemplateView}" />
    ///			<dz:DataTypeTemplatePair Type="{x:Type dz:CategoryViewModel}" DataTemplate="{StaticResource CategoryTemplateView} "/>
    ///		</dz:DataTypeTemplateSelector> 
    ///	</Window.Resources>
    /// <TabControl Name="theTabCtrl" ItemsSource="{Binding}" ItemTemplateSelector="{StaticResource dataTypeTemplateSelector}" />
    /// </remarks>	
    [ContentProperty("TemplatePairs")]
    public class DataTypeTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public DataTypeTemplateSelector()
        {
            // Starts empty so pairs declared as XAML content (see ContentProperty) are added to an
            // existing list.
            this.TemplatePairs = new List<DataTypeTemplatePair>();
        }

        /// <summary>
        /// Collection of templates
        /// </summary>
        public List<DataTypeTemplatePair> TemplatePairs
        {
            get;
            set;
        }

        /// <summary>
        /// Selects a template from the collection based on item.GetType()
        /// </summary>
        /// <param name="item"></param>
        /// <param name="container"></param>
        /// <returns></returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A null item gets no template.
            if (item == null)
                return null;

            // The match is on the exact runtime type, so a pair for a base class or interface
            // never matches a derived item. The first matching pair in list order wins, and no
            // match returns null.
            Type type = item.GetType();


            //Find a match where Type property matches
            var template = this.TemplatePairs.Where(pair => pair.Type == type).
                Select(pair => pair.DataTemplate).FirstOrDefault();

            return template;
        }
    }

    /// <summary>
    /// A pair containing a type and template
    /// </summary>
    public class DataTypeTemplatePair
    {
        /// <summary>
        /// Gets the Type of DataTemplate to return
        /// </summary>
        public Type Type { get; set; }

        /// <summary>
        /// Gets the DataTemplate to return
        /// </summary>
        public DataTemplate DataTemplate { get; set; }
    }
}
