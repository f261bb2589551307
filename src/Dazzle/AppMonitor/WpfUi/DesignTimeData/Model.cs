using Dazzle.AppMonitor;
using Dazzle.AppMonitor.WpfUi.ViewModels;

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
