using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using Dazzle.AppMonitor.Control;
using Dazzle.Model;

namespace Dazzle.AppMonitor.WpfUi
{
    /// <summary>
    /// This class aggregate the Categories of all the providers and exposes a static collection called "Categories" 
    /// According to the providers added/removed.
    /// The aggregate categories are unique i.e does not contain duplicate categories
    /// When providers are added/removed / and categories are added/removed from the providers, the Categories collection
    /// will be recalculated 
    /// </summary>
    public class SourceCategoryAggregation : INotifyCollectionChanged, IDisposable
    {
        #region Providers

        private ObservableCollection<IProvider> providersToWatch = null;

        /// <summary>
        /// Recalculate the Category according to provider lists  
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void providersToWatch_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Move raises nothing here. A cleared list (Reset) names no old providers, so consumers
            // are told to read the categories again.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    OnProvidersAdded(e.NewItems);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    OnProvidersRemoved(e.OldItems);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    // The old providers are unhooked and announced as removed before the new ones
                    // are hooked and announced.
                    OnProvidersRemoved(e.OldItems); //Removed old 
                    OnProvidersAdded(e.NewItems); //Add new 
                    break;
                case NotifyCollectionChangedAction.Reset:
                    if (CollectionChanged != null)
                        CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                    break;
            }
        }

        private void OnProvidersRemoved(System.Collections.IList iList)
        {
            var list = iList.Cast<IProvider>();

            foreach (var provider in list)
            {
                // Unhook first so a removed provider's later category edits no longer reach this
                // object, and its collection stops holding a reference to it.
                provider.Categories.CollectionChanged -= Categories_CollectionChanged;
            }

            var remaining = providersToWatch.SelectMany(p => p.Categories, (p, c) => c).Distinct();
            var removed = list.SelectMany(p => p.Categories, (p, c) => c).Distinct();
            // ToList turns the lazy query into the IList the event args need. Only categories that
            // no remaining provider lists go: removing {"A","B"} while {"B"} stays removes "A".
            this.OnCategoriesRemoved(removed.Except(remaining).ToList());
        }

        private void OnProvidersAdded(System.Collections.IList iList)
        {
            var list = iList.Cast<IProvider>();

            foreach (var provider in list)
            {
                // Each added provider is hooked so its later category edits are forwarded through
                // Categories_CollectionChanged.
                provider.Categories.CollectionChanged += Categories_CollectionChanged;
            }

            var others = providersToWatch.Except(list).SelectMany(p => p.Categories, (p, c) => c).Distinct();
            var added = list.SelectMany(p => p.Categories, (p, c) => c).Distinct();
            // Only categories that no other provider lists are new: adding {"A","C"} to {"A"} adds
            // "C".
            this.OnCategoriesAdded(added.Except(others).ToList());
        }

        /// <summary>
        /// Define a CollectionChangedEvent purely because CollectionViewSource doesnt work on SelectMany without it
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        private void OnCategoriesAdded(System.Collections.IList items)
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, items));
            }
        }

        private void OnCategoriesRemoved(System.Collections.IList items)
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, items));
            }
        }

        #endregion Providers

        #region Categories

        /// <summary>
        /// These are the aggregate categories from all the IProiders 
        /// This is a computed properties based on provider object therfore it doesnt notify anything and its not setable 
        /// Its a readonly property 
        /// </summary>
        public IEnumerable<string> Categories
        {
            get
            {
                // Recomputed on every enumeration, so it reflects the current providers. Distinct
                // uses ordinal string equality, so "Apps" and "apps" both appear.
                var categories = providersToWatch.SelectMany(p => p.Categories, (p, c) => c).Distinct();
                return categories;
            }
        }

        /// <summary>
        /// Handle events from any provider category collection 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Categories_CollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            // A provider no longer watched (its list was cleared) is unhooked, not forwarded.
            if (!providersToWatch.Any(p => Object.ReferenceEquals(p.Categories, sender)))
            {
                ((INotifyCollectionChanged)sender).CollectionChanged -= Categories_CollectionChanged;
                return;
            }

            // Add, Remove and Replace each drop the categories another provider still lists.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    OnCategoriesAdded(WhereCategoryNotInOtherProviders(sender, e.NewItems));
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // If one provider drops "Office" while another still has it, the Remove event
                    // is raised with an empty list.
                    var remove = WhereCategoryNotInOtherProviders(sender, e.OldItems);
                    OnCategoriesRemoved(remove);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    var replace = WhereCategoryNotInOtherProviders(sender, e.OldItems);
                    OnCategoriesRemoved(replace);
                    OnCategoriesAdded(WhereCategoryNotInOtherProviders(sender, e.NewItems));
                    break;
            }
        }

        /// <summary>
        /// Return the items in parameter categories which no other provider uses except the provider in parameter 
        /// the items are uncommon categories 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="iList"></param>
        /// <returns></returns>
        private System.Collections.IList WhereCategoryNotInOtherProviders(Object sender, System.Collections.IList iList)
        {
            //Find categories in the other providers (sender is a provider's category list)
            var otherCategories = providersToWatch.Where(p => !Object.ReferenceEquals(p.Categories, sender)).SelectMany(p => p.Categories, (p, c) => c);

            // otherCategories is a deferred query, so every Contains below rescans the other
            // providers.
            var result = new List<Object>();
            foreach (var item in iList)
            {
                //Check the catgory is not in the other provider catgories 
                //Add the category to the result if it's a new category that is not in the old provider catgories
                if (!otherCategories.Contains(item as string))
                    result.Add(item);
            }
            // May be empty; callers still raise the event with it.
            return result;
        }
        #endregion Categories

        public SourceCategoryAggregation(ObservableCollection<IProvider> providersToWatch)
        {
            // With a null list nothing is hooked, and Dispose only sets its flag.
            if (providersToWatch == null)
                return;

            this.providersToWatch = providersToWatch;
            // Providers already in the list raise no Add event; only later changes are announced.
            providersToWatch.CollectionChanged += providersToWatch_CollectionChanged;

            //add change watch to categories in existing providers collections 
            foreach (var p in providersToWatch)
                p.Categories.CollectionChanged += Categories_CollectionChanged;
        }

        #region IDisposeable Members

        /// <summary>
        /// Dispose this object which removes all the event listing from the parameter collection
        /// </summary>
        public void Dispose()
        {
            // Repeated calls do nothing.
            if (disposed)
                return;

            if (providersToWatch != null)
            {
                foreach (var p in providersToWatch)
                {
                    p.Categories.CollectionChanged -= Categories_CollectionChanged;
                }
                providersToWatch.CollectionChanged -= providersToWatch_CollectionChanged;
            }

            // Dropping the reference after unhooking releases the providers list from this object.
            providersToWatch = null;

            disposed = true;
        }

        private bool disposed = false;

        #endregion IDisposeable Members
    }
}
