using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.DeliveryServices.CoreUtilities
{
	/// <summary>
	/// Null-preserving clone helpers: a null input always yields null, never an empty collection.
	/// </summary>
	public static class CopyUtilities
	{
		/// <summary>
		/// Clones a ICloneable object.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="value"></param>
		/// <returns></returns>
		public static T Clone<T>(T value) where T : ICloneable
		{
			if (value != null)
			{
				// The copy is only as deep as the item's own Clone implementation.
				return (T) value.Clone();
			}

			return default(T);
		}

		/// <summary>
		/// Performs a deep copy of a list that can clone each item.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="values"></param>
		/// <returns></returns>
		public static List<T> CloneList<T>(this IEnumerable<T> values) where T : ICloneable
		{
			// Each item goes through Clone, so null items stay null instead of throwing.
			return CloneList(values, Clone);
		}

		/// <summary>
		/// Performs a deep copy of a value type list.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="values"></param>
		/// <returns></returns>
		public static List<T> CloneValueTypeList<T>(IEnumerable<T> values) where T : struct
		{
			// Copying a struct by value is enough only when the struct holds no references.
			return CloneList(values, (val) => val);
		}

		/// <summary>
		/// Performs a deep copy of a list that can clone each item.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="values"></param>
		/// <param name="elementClone">should have a signature like: T Clone(T value);</param>
		/// <returns></returns>
		public static List<T> CloneList<T>(IEnumerable<T> values, Func<T, T> elementClone)
		{
			if (values != null)
			{
				// ToList runs the element clone at once, so clone failures surface here rather
				// than later.
				return values.Select(elementClone).ToList();
			}

			return null;
		}

		/// <summary>
		/// Performs a deep copy of a list that can clone each item.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="values"></param>
		/// <returns></returns>
		public static T[] CloneArray<T>(IEnumerable<T> values) where T : ICloneable
		{
			return CloneArray(values, Clone);
		}

		/// <summary>
		/// Performs a deep copy of a list that can clone each item.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="values"></param>
		/// <param name="elementClone">should have a signature like: T Clone(T value);</param>
		/// <returns></returns>
		public static T[] CloneArray<T>(IEnumerable<T> values, Func<T, T> elementClone)
		{
			if (values != null)
			{
				return values.Select(elementClone).ToArray();
			}

			return null;
		}
	}
}
