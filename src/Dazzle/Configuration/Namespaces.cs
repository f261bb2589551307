// Dazzle.Launcher.cs opens these namespaces; the program has no type of its own in them.
namespace Dazzle.Configuration
{
}

namespace Dazzle.Setup
{
}

namespace Dazzle.Model.MozAxListener
{
}

namespace Dazzle.Exchange
{
}
