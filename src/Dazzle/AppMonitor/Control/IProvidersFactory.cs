/*
 * Contract that hands back the current provider as an IProvider.
 */
using Dazzle.Model;

namespace Dazzle.AppMonitor.Control
{
    public interface IProvidersFactory
    {
        IProvider GetCurrentProvider();
    }
}
