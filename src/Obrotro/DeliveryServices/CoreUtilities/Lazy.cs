/*
 * Builds a value on the first read of Value and caches it. Double-checked locking runs the creator
 * once under concurrent reads, and the creator is released afterward.
 */
using System;
using System.Threading;

namespace Obrotro.DeliveryServices.CoreUtilities
{
	public class Lazy<T> where T : class
	{
		private readonly object lockObject = new object();

		private T cachedValue;
		private Func<T> creator;

		/// <summary>
		/// True if the value has been created
		/// </summary>
		private long created;

		public Lazy(Func<T> creator)
		{
			Creator = creator;
		}

		public T Value
		{
			get
			{
				if (!Created)
				{
					lock (lockObject)
					{
						if (!Created)
						{
							// If the creator throws, Created stays false and the creator is kept,
							// so the next read tries again.
							CachedValue = Creator();

							Created = true;

							// no need any more
							Creator = null;
						}
					}
				}

				return CachedValue;
			}
		}

		private bool Created
		{
			get { return created != 0; }
			set { Interlocked.Exchange(ref created, value ? 1 : 0); }
		}

		private Func<T> Creator
		{
			get { return creator; }
			set { Interlocked.Exchange(ref creator, value); }
		}

		private T CachedValue
		{
			get { return cachedValue; }
			set { Interlocked.Exchange(ref cachedValue, value); }
		}
	}
}
