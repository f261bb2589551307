// Stand-in for the Windows shell library of the Windows API Code Pack
// (Microsoft.WindowsAPICodePack.Shell), which no package registry here serves. JumpListAPIs.cs
// opens its namespace and calls none of its members, so it declares nothing.
namespace Microsoft.WindowsAPICodePack.Shell
{
}
