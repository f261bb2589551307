/*
 * Gives Windows registry access-right masks names as integer enum values.
 */
namespace UpdaterServiceUtility.Models
{
    /// <summary>
    /// https://docs.microsoft.com/en-us/windows/win32/sysinfo/registry-key-security-and-access-rights
    /// </summary>
    public enum RegistrySecurity
    {
        KEY_ALL_ACCESS = 983103,
        KEY_CREATE_LINK = 32,
        KEY_CREATE_SUB_KEY = 4,
        KEY_ENUMERATE_SUB_KEYS = 8,
        KEY_EXECUTE = 131097,
        KEY_NOTIFY = 16,
        KEY_QUERY_VALUE = 1,
        /// <summary>
        /// Equal to KEY_EXECUTE, so the two names are aliases and formatting this value may print
        /// either one.
        /// </summary>
        KEY_READ = 131097,
        KEY_SET_VALUE = 2,
        KEY_WOW64_32KEY = 512,
        KEY_WOW64_64KEY = 256,
        KEY_WRITE = 131078
    }
}
