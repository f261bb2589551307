using Dazzle.AppMonitor.Control;

namespace Dazzle.AppMonitor.WpfUi
{
    /// <summary>
    /// The view model of the running program: the views see the state that Controller holds.
    /// </summary>
    public class RuntimeViewModel : BaseViewModel
    {
        public RuntimeViewModel()
        {
            MainState = Controller.State;
        }
    }
}
