using System;
using System.Runtime.InteropServices;

namespace Devart.Shell.Vs
{
  public static class ComUtils
  {
    /// <summary>
    /// Releases COM object or disposes .NET object implementing IDispose
    /// </summary>
    /// <param name="o">Object to release</param>
    public static void ReleaseObject(object o)
    {
      // COM wrappers have their reference released, and managed objects are disposed. Objects that
      // are neither are left alone.
      if (Marshal.IsComObject(o))
        Marshal.ReleaseComObject(o);
      else
      {
        IDisposable disposable = o as IDisposable;
        if (disposable != null)
          disposable.Dispose();
      }
    }
  }
}
