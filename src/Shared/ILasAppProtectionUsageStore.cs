/*
 * Persistence contract for one long value. Read returns a long?, which leaves room to report a
 * missing value.
 */
namespace Shared
{
    internal interface ILasAppProtectionUsageStore
    {
        long? Read();
        void Write(long value);
    }
}
