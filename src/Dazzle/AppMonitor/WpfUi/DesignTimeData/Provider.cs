/*
 * Gives the designer a stub provider: the wrapped provider is null, and enabling or disposing does
 * nothing.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Dazzle.Model;

namespace Dazzle.AppMonitor.WpfUi.DesignTimeData
{
    public class Provider : ResourceCategory, IUiProvider
    {
        /// <summary>
        /// Because `new` hides the base Name, code holding a ResourceCategory reference reads the
        /// base property instead.
        /// </summary>
        public new string Name { get; set; }

        #region Implementation

        IProvider IUiProvider.Provider => null;

        public new void Dispose()
        {
            
        }

        #endregion

        public void SelectivelyEnable(IEnumerable<string> categories, bool defaultValue)
        {

        }

        public event PropertyChangedEventHandler ProviderPropertyChanged;
    }
}
