/*
 * Design-time view model that gives the designer a new MainState to bind against.
 */
using Dazzle.AppMonitor;

namespace Dazzle.AppMonitor.WpfUi.DesignTimeData
{
    public class Model : BaseViewModel
    {
        public Model()
        {
            MainState = new MainState();
        }
    }
}
