// Files of 006 open these namespaces; the program has no type of its own in them.
namespace Dazzle.Helper
{
}

namespace Dazzle.AppMonitor.WpfUi.ViewModels
{
}

namespace Dazzle.BaseClassLibrary.IO
{
}

namespace Dazzle.Sharefile
{
}

namespace Dazzle.AppMonitor.WpfUi.Windows.G2M
{
}
