/*
 * Contract to read back and write a timestamp held as a string.
 */
namespace Dazzle.AppMonitor.Helper
{
    internal interface ILasTelemetryTimestampStore
    {
        string Read();
        void Write(string isoTimestamp);
    }
}
