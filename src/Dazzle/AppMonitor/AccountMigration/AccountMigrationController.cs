using System;
using System.Collections.Generic;
using System.Linq;
using Dazzle.Logger;
using Dazzle.Model;
using Dazzle.AppMonitor.Control;
using Dazzle.AppMonitor.Views;
namespace Dazzle.AppMonitor.AccountMigration
{
    /// <summary>
    /// Decides per store whether to offer a move to a new workspace or to delete it once its
    /// admin-set end date has passed.
    /// </summary>
    public class AccountMigrationController : IAccountMigrationController
    {
        /// <summary>
        /// Checks if the user has to be redirected to a new workspace site or not.
        /// </summary>
        /// <param name="p">provider</param>
        /// <param name="url">URL</param>
        /// <returns></returns>
        public bool IsWSMigrationRequired(IProvider p, string url)
        {
            // Compares the host case-insensitively and requires no migration state yet, so a store
            // already offered or handled is not offered again.
            if (String.Compare(p.GetStoreURL().Host, url, true) == 0 &&
                p.WSMigrationStatus == WSMigrationState.None)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the migration status of the provider. Status helps in making decisions.
        /// </summary>
        /// <param name="p">provider</param>
        /// <param name="state">State</param>
        public void SetWSMigrationStatus(IProvider p, WSMigrationState state)
        {
            p.WSMigrationStatus = state;
        }

        /// <summary>
        /// This function check if Migration is applicable to this provider and returns new URL
        /// </summary>
        /// <param name="p">provider</param>
        /// <returns></returns>
        public string CheckAndReturnNewWorkspaceUrl(IProvider p)
        {
            bool? isCloudAccount = p.IsCloudAccount();
                    
            // A null result (account type unknown) is treated like a cloud account and skips
            // migration; only an explicit false continues.
            if(isCloudAccount == false)
            {
                string storeAddress = p.GetStoreURL().Host;
                if (IsWSMigrationRequired(p, storeAddress))
                {
                    // The workspace address comes from configuration keyed by the store host; an
                    // empty or blank value means no migration for this store.
                    string newWorkspaceUrl = ConfigUtils.GetWSMigrationUrl(storeAddress);
                    if (!string.IsNullOrWhiteSpace(newWorkspaceUrl))
                    {
                        return newWorkspaceUrl;
                    }
                }
            }
            // Empty string, never null, is the "no migration" result that callers test with
            // IsNullOrWhiteSpace.
            return string.Empty;
        }

        /// <summary>
        /// This function check is the Store is Valid
        /// </summary>
        /// <param name="date">Date on which the store is expired</param>
        /// <returns></returns>
        public bool IsStoreValid(string date, ref double noOfDaysValid)
        {
            DateTime expireDate;
            bool isValidFormat = DateTime.TryParse(date,out expireDate);
            // An unparseable or missing date leaves noOfDaysValid untouched and counts the store
            // as valid, so stores without an end date are never deleted.
            if ( isValidFormat )
            {
                // Measured from today's midnight: an end date of today gives 0 days and counts as
                // expired; tomorrow gives 1 and stays valid.
                noOfDaysValid = (expireDate - DateTime.Today).TotalDays;
                if (noOfDaysValid <= 0)
                {
                    return false;
                }
            }
            return true;
        }

        private bool IsStoreValid(IProvider p, ref double noOfDaysValid)
        {
            // Reset so a store with no parseable date reports 0 days rather than the caller's
            // value.
            noOfDaysValid = 0;
            string expireDate = ConfigUtils.GetStoreValidity(p.GetStoreURL().Host);
            return IsStoreValid(expireDate, ref noOfDaysValid);
        }
        

        /// <summary>
        /// This function returns the first provider from the list whose store host matches the new workspace URL.
        /// </summary>
        /// <param name="providers">List of providers</param>
        /// <returns></returns>
        public IProvider GetProviderToSwitch(IList<IProvider> providers, string newWSUrl)
        {
            // Throws UriFormatException if newWSUrl is not an absolute URI; callers pass only
            // non-blank configured addresses.
            Uri newWSUri = new Uri(newWSUrl);
            string hostName = newWSUri.Host;
            return providers.FirstOrDefault(p => p.GetStoreURL().Host.Equals(hostName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// This function checks the store gets expired and deletes the store.
        /// </summary>
        /// <param name="p">provider</param>
        /// <returns></returns>
        public bool CheckValidityAndDeleteOldStore(IProvider p)
        {
            double noOfDaysValid = -1;
            // Only stores that have already entered a migration state are deleted, so a store is
            // offered the new workspace before it can be removed.
            if (p.WSMigrationStatus > WSMigrationState.None && !IsStoreValid(p, ref noOfDaysValid))
            {
                string storeAddress = p.GetStoreURL().Host;
                string newWorkspaceUrl = ConfigUtils.GetWSMigrationUrl(storeAddress);
                Tracer.Controller.Trace("The store needs to be deleted as per admin settings");
                IProvider providerToSwitch = null;
                // A replacement is looked up only when the expiring store is the active one and a
                // workspace address is configured; otherwise deletion happens with no switch.
                if (p.ConfigURL == Controller.getCurrentProvider()?.ConfigURL && !string.IsNullOrWhiteSpace(newWorkspaceUrl))
                {
                    Tracer.Controller.Trace("The store that needs to be deleted is current active store. Switching store needs to be done");
                    // The provider list is copied before searching so the search does not run over
                    // the live collection that deletion changes.
                    IList<IProvider> providers = new List<IProvider>(Controller.State.Providers);
                    providerToSwitch = GetProviderToSwitch(providers, newWorkspaceUrl);
                }
                // Deletion runs on the WPF dispatcher; this method returns true once the work is
                // queued, not when it finishes.
                Controller.SafeWpfDispatcherInvoke(() =>
                {
                    Tracer.Controller.Trace("Deleting the store - {0}", p.GetStoreURL());

                    // The switch happens in the delete callback, after the old store is gone; if
                    // no store matches the new host, no switch is made.
                    Controller.DeleteProvider(p, () =>
                    {
                        if (providerToSwitch != null )
                        {
                            Tracer.Controller.Trace("Switching to store - {0}", providerToSwitch.GetStoreURL());
                            Controller.switchProvider(providerToSwitch.ServiceRecordId);
                        }
                    });
                });
                return true;
            }
            return false;
        }

        /// <summary>
        /// It start the account migration from storefront to workspace.
        /// New URl at which user needs to be directed to workspace is obtained from the configuration. 
        /// </summary>
        /// <param name="p">provider which needs to be considered</param>
        /// <returns>true if work flow is started; otherwise false.</returns>
        public bool StartSFToWSMigration(IProvider p)
        {
            string newWorkspaceUrl = this.CheckAndReturnNewWorkspaceUrl(p);

            if (!string.IsNullOrWhiteSpace(newWorkspaceUrl))
            {
                Tracer.Controller.Trace("Found a migration WS URL - " + newWorkspaceUrl);
                // The window is shown through the dispatcher because this may be called off the UI
                // thread.
                Controller.SafeWpfDispatcherInvoke(() =>
                {
                    Controller.ShowWSNewExperienceWindow(p, newWorkspaceUrl);
                });
                return true;
            }
            return false;
        }

        public void StartAccountMigrationWorkFlow(IList<IProvider> providers)
        {
            foreach (IProvider p in providers)
            {
                // At most one action per run: the first store that is offered migration or deleted
                // ends the loop, leaving the rest for a later run.
                if (StartSFToWSMigration(p)) break;
                if (CheckValidityAndDeleteOldStore(p)) break;
            }
        }
    }
}
