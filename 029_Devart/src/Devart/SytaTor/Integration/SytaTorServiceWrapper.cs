/*
 * Activates a COM object by CLSID and exposes it as ISytaTorService; Dispose or the finalizer
 * releases the COM reference.
 */
using System;

using Devart.SytaTor.Wcf;
using Devart.Shell;
using System.Runtime.InteropServices;

namespace Devart.SytaTor.Integration
{
  internal class SytaTorServiceWrapper : IDisposable
  {
    private object comObject;

    public ISytaTorService Service { get; private set; }

    public SytaTorServiceWrapper(Guid serviceGuid)
    {
      Type serviceType = Type.GetTypeFromCLSID(serviceGuid, true);

      if (serviceType == null)
        throw new InvalidComObjectException("sytaTor WCF service is not registered.");

      this.comObject = Activator.CreateInstance(serviceType);
      // The cast throws InvalidCastException if the created object does not implement
      // ISytaTorService.
      this.Service = (ISytaTorService)this.comObject;
    }

    public void Dispose()
    {
      Dispose(true);
    }

    private void Dispose(bool disposing)
    {
      if (disposing) System.GC.SuppressFinalize(this);

      if (this.comObject != null)
      {
        try
        {
          // If ReleaseComObject throws, TryDispose is tried instead; the field is cleared either
          // way, so later calls do nothing.
          Marshal.ReleaseComObject(this.comObject);
        }
        catch
        {
          this.comObject.TryDispose();
        }

        this.comObject = null;
      }
    }

    ~SytaTorServiceWrapper()
    {
      Dispose(false);
    }
  }
}
