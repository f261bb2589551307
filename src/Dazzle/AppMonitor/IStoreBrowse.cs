/*
 * Parses store-browse command-line arguments; the ref parameters let it change the list and the
 * index.
 */
using System.Collections.Generic;

namespace Dazzle.AppMonitor
{
    public interface IStoreBrowse
    {
        CommandLine ProcessStoreBrowseCommandLine(ref IList<string> args, ref int i);
    }
}
