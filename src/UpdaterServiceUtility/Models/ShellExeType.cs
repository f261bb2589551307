/*
 * Defines three shell executable kinds, valued zero to two in declared order.
 */
namespace UpdaterServiceUtility.Models
{
    public enum ShellExeType
    {
        Explorer,
        SelfService,
        Other
    }
}
