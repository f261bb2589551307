using System.Collections.Generic;
using System.Linq;
using Dazzle.Model;

namespace Dazzle.AppMonitor.AccountMigration
{
    /// <summary>
    /// Controls moving stores to a new workspace and removing stores past their configured end
    /// date.
    /// </summary>
    public interface IAccountMigrationController
    {
        /// <summary>
        /// Checks if the user has to be redirected to a new workspace site or not.
        /// </summary>
        /// <param name="p">provider</param>
        /// <param name="url">URL</param>
        /// <returns></returns>
        bool IsWSMigrationRequired(IProvider p, string url);

        /// <summary>
        /// Sets the migration status of the provider. Status helps in making decisions.
        /// </summary>
        /// <param name="p">provider</param>
        /// <param name="state">State</param>
        void SetWSMigrationStatus(IProvider p, WSMigrationState state);

        /// <summary>
        /// This function check if migration is required and return the migration URL.
        /// </summary>
        /// <param name="p">provider</param>
        /// <returns></returns>
        string CheckAndReturnNewWorkspaceUrl(IProvider p);

        /// <summary>
        /// This function check is the Store is Valid
        /// </summary>
        /// <param name="date">Date on which the store is expired</param>
        /// <returns></returns>
        bool IsStoreValid(string date, ref double noOfDaysValid);

        /// <summary>
        /// This function returns the first provider from the list whose store host matches the new workspace URL.
        /// </summary>
        /// <param name="providers">List of providers</param>
        /// <returns></returns>
        IProvider GetProviderToSwitch(IList<IProvider> providers, string newWSUrl);

        /// <summary>
        /// This function checks the store gets expired and deletes the store.
        /// </summary>
        /// <param name="p">provider</param>
        /// <returns></returns>
        bool CheckValidityAndDeleteOldStore(IProvider p);

        /// <summary>
        /// It start the account migration from storefront to workspace.
        /// New URl at which user needs to be directed to workspace is obtained from the configuration. 
        /// </summary>
        /// <param name="p">provider which needs to be considered</param>
        /// <returns>true if work flow is started; otherwise false.</returns>
        bool StartSFToWSMigration(IProvider p);

        /// <summary>
        /// Goes through providers in order and stops after the first one that is either offered
        /// migration or deleted.
        /// </summary>
        void StartAccountMigrationWorkFlow(IList<IProvider> providers);
    }

}
