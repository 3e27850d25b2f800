/*
 * Wraps an OCI session pool. The constructor allocates a pool handle, creates the pool from the
 * encoded data source, user and password with the given session counts, sets the timeout and wait
 * mode, and reads the pool name back. A failure after the allocation frees the handle and
 * rethrows. Dispose destroys the pool and then frees its handle.
 */
using Devart.Data.Oracle;
using System;

namespace Devart.Data.Oracle
{
  internal class SessionPool : IDisposable
  {
    private OciEnvironment environment;
    private System.Runtime.InteropServices.HandleRef poolHandle;
    private string poolName;

    public SessionPool(OciEnvironment environment, string dataSource, string userId, string password, int minSessions, int maxSessions, int increment, int timeout, bool wait)
    {
      this.environment = environment;
      IntPtr handle;
      this.environment.Check(this.environment.Api().OCIHandleAlloc(this.environment.EnvHandle(), out handle, 27U, 0U, 0U));
      this.poolHandle = new System.Runtime.InteropServices.HandleRef((object) this, handle);
      try
      {
      System.Text.Encoding encoding = environment.GetEncoding();
      int dataSourceLength;
      // Each string is encoded with the environment's encoding; its length comes back separately
      // and is passed to OCI as an unsigned count.
      byte[] dataSourceBytes = Devart.Common.IntParser.GetBytes(encoding, dataSource, out dataSourceLength);
      int userIdLength;
      byte[] userIdBytes = Devart.Common.IntParser.GetBytes(encoding, userId, out userIdLength);
      int passwordLength;
      byte[] passwordBytes = Devart.Common.IntParser.GetBytes(encoding, password, out passwordLength);
      IntPtr namePointer;
      int nameLength;
      this.environment.Check(this.environment.Api().OCISessionPoolCreate(this.environment.EnvHandle(), this.environment.ErrorHandle(), this.poolHandle, out namePointer, out nameLength, dataSourceBytes, (uint) dataSourceLength, (uint) minSessions, (uint) maxSessions, (uint) increment, userIdBytes, (uint) userIdLength, passwordBytes, (uint) passwordLength, 0U));
      // The timeout is sent only when positive; zero or a negative value leaves the pool's own
      // setting in place.
      if (timeout > 0)
        this.environment.Check(this.environment.Api().OCIAttrSet(this.poolHandle, 27, ref timeout, 0, 308, this.environment.ErrorHandle()));
      // wait true sends 0, and false sends 1.
      int getMode = wait ? 0 : 1;
      this.environment.Check(this.environment.Api().OCIAttrSet(this.poolHandle, 27, ref getMode, 0, 309, this.environment.ErrorHandle()));
      // The name is decoded from the pointer and length that OCI returned, using the same
      // encoding.
      this.poolName = OracleIdentifierUtils.PtrToString(namePointer, nameLength, this.environment.GetEncoding());
      }
      catch
      {
        this.environment.Api().OCIHandleFree(this.poolHandle, 27U);
        throw;
      }
    }

    public void Dispose()
    {
      this.environment.Check(this.environment.Api().OCISessionPoolDestroy(this.poolHandle, this.environment.ErrorHandle(), 0U));
      this.environment.Check(this.environment.Api().OCIHandleFree(this.poolHandle, 27U));
    }

    public string PoolName
    {
      get
      {
        return this.poolName;
      }
    }
  }
}
