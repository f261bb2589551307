using System;
using System.Diagnostics;
using System.Threading;

namespace Obrotro.DeliveryServices.CoreUtilities.LockingHelpers
{
	/// <summary>
	/// Releases an upgradeable read lock on Dispose, but only if EnterUpgradeableReadLock was
	/// called.
	/// </summary>
	public class UpgradeableReadLocker : IDisposable
	{
		private readonly ReaderWriterLockSlim readerWriterLock;
		private bool needsUnlocking;

		public UpgradeableReadLocker(ReaderWriterLockSlim readerWriterLock)
		{
			this.readerWriterLock = readerWriterLock;
		}

		public void EnterUpgradeableReadLock()
		{
			// Set before entering, so if entering throws, Dispose still attempts the exit and its
			// failure is logged.
			needsUnlocking = true;
			readerWriterLock.EnterUpgradeableReadLock();
		}

		public void Dispose()
		{
			if (needsUnlocking)
			{
				try
				{
					readerWriterLock.ExitUpgradeableReadLock();
				}

				// If we get get a SynchronizationLockException for can't exit lock since thread didn't remove enter request, ignore it.
				catch (SynchronizationLockException synchEx)
				{
					Trace.TraceWarning("Failed to exit read lock cleanly (ignoring): {0}", synchEx);
				}

				needsUnlocking = false;
			}
		}
	}
}
