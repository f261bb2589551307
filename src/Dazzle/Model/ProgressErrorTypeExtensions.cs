/*
 * Every ProgressErrorType other than None counts as an error.
 */
namespace Dazzle.Model
{
	public static class ProgressErrorTypeExtensions
	{
    public static bool IsError(this ProgressErrorType type)
		{
			return type != ProgressErrorType.None;
		}
	}
}
