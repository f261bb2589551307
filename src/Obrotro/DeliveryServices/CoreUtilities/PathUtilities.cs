/*
 * Declares an empty class with only a public parameterless constructor.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Obrotro.DeliveryServices.CoreUtilities
{
	public class PathUtilities
	{
		public PathUtilities()
		{
		}
	}
}
