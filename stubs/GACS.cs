// Stand-in for the administrators' store registry (GACS), which is not available here: it knows
// no store, so it gives no handle, and there is nothing of a store to delete.
using System;

namespace AccountConfig.GACS
{
  public static class GacsHandleRegistry
  {
    public static IntPtr GetGacsHandle(string storeUrl)
    {
      return IntPtr.Zero;
    }

    public static void DeleteStore(IntPtr handle, string storeUrl)
    {
    }
  }
}
