using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Obrotro.DeliveryServices.CoreUtilities
{
	/// <summary>
	/// Extension helpers for comparing, null-or-empty testing, formatting and converting
	/// collections.
	/// </summary>
	public static class CollectionUtils
	{
		/// <summary>
		/// Order-sensitive comparison: equal only when both sequences hold equal items in the same
		/// positions. A null comparer falls back to the default equality for T.
		/// </summary>
		public static bool IsEqualTo<T>(this IEnumerable<T> current, IEnumerable<T> compareWith, IEqualityComparer<T> comparer)
		{
			// Catches the same instance and both null, so the null checks below only see one null
			// side.
			if (current == compareWith)
				return true;

			if (current == null || compareWith == null)
				return false;

			// Count() may enumerate each sequence once before the item loop enumerates it again,
			// so lazy or single-pass sources are walked twice.
			if (current.Count() != compareWith.Count())
				return false;

			if (comparer == null)
				comparer = EqualityComparer<T>.Default;

			using (var leftEnumerator = current.GetEnumerator())
			using (var rightEnumerator = compareWith.GetEnumerator())
			{
				// Both sequences have the same count here, so the loop ends on both together.
				while (leftEnumerator.MoveNext() && rightEnumerator.MoveNext())
				{
					if (!comparer.Equals(leftEnumerator.Current, rightEnumerator.Current))
						return false;
				}
				return true;
			}
		}

		public static bool IsEqualTo<T>(this IEnumerable<T> current, IEnumerable<T> compareWith)
		{
			return current.IsEqualTo(compareWith, null);
		}

		/// <summary>
		/// Non-generic overload; OfType&lt;object&gt; drops null items, so [a, null] equals [a].
		/// </summary>
		public static bool IsEqualTo(this IEnumerable value, IEnumerable compareList)
		{
			return IsEqualTo(
					value.OfType<object>(),
					compareList.OfType<object>());
		}

		/// <summary>
		/// Checks if an array is null or empty.
		/// </summary>
		public static bool IsNullOrEmpty<T>(T[] array)
		{
			return array == null || array.Length == 0;
		}

		public static bool IsNullOrEmpty<T>(IList<T> list)
		{
			return list == null || list.Count == 0;
		}

		/// <summary>
		/// Count() walks the whole sequence to test for emptiness.
		/// </summary>
		public static bool IsNullOrEmpty<T>(IEnumerable<T> values)
		{
			return values == null || values.Count() == 0;
		}

		/// <summary>
		/// Formats the specified objects as an array string with each item separated by a comma and surrouned by a bracket.
		/// This is not the same as the .Net implementation of array ToString() where all you get back is the name of the Type.
		/// We use <see cref="string.Join"/> internally so the formatting of this string is expected to be same across different .Net versions.
		/// </summary>
		/// <param name="items">The items to format as a string.</param>
		/// <returns></returns>
		public static string ToArrayString<T>(IEnumerable<T> items)
		{
			// Null items print as empty text, so [1, null, 3] gives "[1,,3]". A null collection
			// gives "" rather than "[]".
			return items == null ? "" : ("[" + String.Join(",", items.Select(item => item == null ? "" : item.ToString()).ToArray()) + "]");
		}

		/// <summary>
		/// Converts an array to another array using the specified convert function.
		/// </summary>
		/// <typeparam name="TSource">The array type to convert from.</typeparam>
		/// <typeparam name="TResult">The type to convert to.</typeparam>
		/// <param name="source">The source array or null.</param>
		/// <param name="converter">The conversion function.</param>
		/// <returns><c>null</c> if the array is <c>null</c> or a list of items converted to another type otherwise.</returns>
		public static TResult[] ConvertArray<TSource, TResult>(TSource[] source, Func<TSource, TResult> converter)
		{
			if (converter == null)
				throw new ArgumentNullException("converter");

			if (source == null)
				return null;

			var sourceLength = source.Length;
			var result = new TResult[sourceLength];
			for (var i = 0; i < sourceLength; ++i)
			{
				result[i] = converter(source[i]);
			}
			return result;
		}

		/// <summary>
		/// Converts an enumeration to an array using the specified convert function.
		/// </summary>
		/// <typeparam name="TSource">The array type to convert from.</typeparam>
		/// <typeparam name="TResult">The type to convert to.</typeparam>
		/// <param name="source">The source collection or null.</param>
		/// <param name="converter">The conversion function.</param>
		/// <returns><c>null</c> if the source is <c>null</c> or an array with items converted to another type otherwise.</returns>
		public static TResult[] ConvertArray<TSource, TResult>(IEnumerable<TSource> source, Func<TSource, TResult> converter)
		{
			if (converter == null)
				throw new ArgumentNullException("converter");

			if (source == null)
				return null;

			// The size is taken from Count() before the foreach. A source that yields a different
			// number of items the second time fails or leaves default slots.
			var sourceLength = source.Count();
			var result = new TResult[sourceLength];
			var index = 0;
			foreach (var item in source)
			{
				result[index++] = converter(item);
			}
			return result;
		}
	}
}
