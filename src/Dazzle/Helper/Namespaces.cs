// Files of 006 open these namespaces; the program has no type of its own in them.
namespace Dazzle.Helper
{
}

namespace Dazzle.AppMonitor.WpfUi.ViewModels
{
}

namespace designer_mode
{
}

namespace ConfigMgrCommunication
{
}

namespace LaunchUtils
{
}

namespace PNAClient
{
}

namespace SelfService.Popup
{
}

namespace Dazzle.AppMonitor.Helpers
{
}

namespace Dazzle.AppMonitor.WpfUi.Model
{
}

namespace Dazzle.AppMonitor.WpfUi.Popup
{
}

namespace Dazzle.AppMonitor.WpfUi.Utility
{
}

namespace Dazzle.Browsers
{
}

namespace Dazzle.LaunchHandler
{
}

namespace Dazzle.Launcher.Model
{
}

namespace Dazzle.ServiceModel.RPC
{
}

namespace Dazzle.Sharefile.Model
{
}

namespace Dazzle.Sharefile
{
}

namespace Dazzle.Resources
{
}
