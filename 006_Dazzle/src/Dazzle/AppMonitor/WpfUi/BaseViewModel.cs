namespace Dazzle.AppMonitor.WpfUi
{
    /// <summary>
    /// What the views bind to: the state of the UI, at run time or at design time, raising
    /// PropertyChanged when a member is set.
    /// </summary>
    public abstract class BaseViewModel : ObservableBase
    {
        private IWritableGlobalState mainState;

        public IWritableGlobalState MainState
        {
            get { return mainState; }
            set
            {
                mainState = value;
                NotifyPropertyChanged();
            }
        }
    }
}
