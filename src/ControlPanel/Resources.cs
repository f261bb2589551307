/*
 * Reads the product name from a native library and converts the returned UTF-16 pointer to a
 * string on each access.
 */
using System;
using System.Runtime.InteropServices;

namespace ControlPanel
{
	internal class Resources
	{
		public static string ObrotroProductName
		{
			get
			{
				return Marshal.PtrToStringUni(Resources.GetProductNameW());
			}
		}

		[DllImport("ResourceKeeper.dll", CharSet = CharSet.Unicode)]
		private static extern IntPtr GetProductNameW();
	}
}
