/*
 * Result codes for a rename: zero is Success, and every other value is an error.
 */
namespace Dazzle.AppMonitor.Control
{
    public enum RenameResultCode
    {
        Success = 0,
        Error = 1,
        Error_NullOrEmpty = 2,
        Error_Duplicate = 3,
        Error_InvalidCharacter = 4,
        Error_Reserved = 5,
        Error_DotsAndSpaces = 6,
        Error_TooLong = 7,
        Error_MissingSource = 8,
    }

}
