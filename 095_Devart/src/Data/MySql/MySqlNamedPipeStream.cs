/*
 * Talks to a MySQL server over a Windows named pipe through native calls. OpenPipe builds the
 * \\host\pipe\name path and opens a handle, Receive and Send read and write through it, and
 * ClosePipe releases it. A handle of 0 marks the pipe as closed. Both I/O methods refuse to run
 * when the pipe is closed or the access mode lacks their direction, and they close the pipe when a
 * native call fails.
 */
using System;
using Devart.Common;
using Devart.Security;
using System.IO;

namespace Devart.Data.MySql
{
  internal class MySqlNamedPipeStream : TunnelStreamBase
  {
    private string host;
    private string pipeName;
    private FileAccess access;
    private int handle;
    private const int MaxChunkSize = 65535;
    private const string DefaultPipeName = "MySQL";
    private const string LocalHost = ".";

    public MySqlNamedPipeStream(string host, string pipe_name, FileAccess access)
    {
      this.host = host;
      this.pipeName = pipe_name;
      this.access = access;
    }

    public override bool IsConnected()
    {
      // The stream counts as connected only when the base agrees and a positive handle is held.
      return base.IsConnected() && this.handle > 0;
    }

    protected override void OpenPipe()
    {
      uint num1 = 0;
      // "localhost", in any case, or an empty host becomes ".", so the path is "\\.\pipe\MySQL"
      // for the defaults.
      if (string.Compare(this.host, "localhost", true) == 0 || string.IsNullOrEmpty(this.host))
        this.host = ".";
      // Only an empty name gets the default; a null name is left as it is.
      if (this.pipeName == string.Empty)
        this.pipeName = MySqlNamedPipeStream.DefaultPipeName;
      string str = string.Format("\\\\{0}\\pipe\\{1}", this.host, this.pipeName);
      // Each FileAccess direction adds its own bit to the desired-access mask given to CreateFile.
      if ((this.access & FileAccess.Read) != 0)
        num1 |= 2147483648U;
      if ((this.access & FileAccess.Write) != 0)
        num1 |= 1073741824U;
      this.handle = NativeMethods.CreateFile(str, num1, 0U, null, 3U, 0U, 0U);
      if (this.handle != -1)
        return;
      uint lastError1 = NativeMethods.GetLastError();
      // Any error other than 231 fails at once. With 231, the code waits for the pipe up to
      // GetTimeout() ms and then tries CreateFile once more.
      if (lastError1 != 231)
        throw new NamedPipeException(ErrorMessages.a("NamedPipeOpenError", this.host == "." ? "localhost" : this.host, this.pipeName, lastError1));
      if (!NativeMethods.WaitNamedPipe(str, (uint) this.GetTimeout()))
        throw new NamedPipeException(ErrorMessages.a("NamedPipeWaitError", this.host == "." ? "localhost" : this.host, this.pipeName, lastError1));
      this.handle = NativeMethods.CreateFile(str, num1, 0U, null, 3U, 0U, 0U);
      if (this.handle == -1)
        throw new NamedPipeException(ErrorMessages.a("NamedPipeOpenError", this.host == "." ? "localhost" : this.host, this.pipeName, NativeMethods.GetLastError()));
    }

    protected override void ClosePipe()
    {
      if (this.handle == 0)
        return;
      NativeMethods.CloseHandle(new IntPtr(this.handle));
      this.handle = 0;
    }

    protected override int Receive(byte[] buffer, int offset, int count)
    {
      if ((this.access & FileAccess.Read) == 0)
        throw new NotSupportedException(ErrorMessages.a("StreamNoRead"));
      if (this.handle == 0)
        throw new ObjectDisposedException("Named Pipe Stream", ErrorMessages.a("StreamAlreadyClosed"));
      // The native read goes into a scratch buffer of count bytes, and only the bytes actually
      // read are copied to buffer at offset.
      byte[] buffer1 = new byte[count];
      uint nNumberOfBytesRead;
      if (!NativeMethods.ReadFile(new IntPtr(this.handle), buffer1, (uint) count, out nNumberOfBytesRead, IntPtr.Zero))
      {
        ClosePipe();
        throw new NamedPipeException(ErrorMessages.a("ReadFromStreamFailed"));
      }
      Array.Copy(buffer1, 0L, buffer, offset, nNumberOfBytesRead);
      return (int) nNumberOfBytesRead;
    }

    protected override void Send(byte[] buffer, int offset, int count)
    {
      if ((this.access & FileAccess.Write) == 0)
        throw new NotSupportedException(ErrorMessages.a("StreamNoWrite"));
      if (this.handle == 0)
        throw new ObjectDisposedException("Named Pipe Stream", ErrorMessages.a("StreamAlreadyClosed"));
      uint lpNumberOfBytesWritten = 0;
      int num2 = count;
      bool flag1;
      // A buffer starting at offset 0 and no longer than 65535 bytes is written in a single call.
      if (offset == 0 && count <= MySqlNamedPipeStream.MaxChunkSize)
      {
        flag1 = NativeMethods.WriteFile(new IntPtr(this.handle), buffer, (uint) count, out lpNumberOfBytesWritten, IntPtr.Zero);
      }
      else
      {
        // Otherwise the data goes out in 65535-byte chunks through a scratch buffer. 150000 bytes
        // are sent as 65535, 65535 and 18930, stopping at the first failed chunk.
        byte[] buffer1 = new byte[MySqlNamedPipeStream.MaxChunkSize];
        bool flag2 = true;
        while (count != 0 && flag2)
        {
          int length = Math.Min(count, MySqlNamedPipeStream.MaxChunkSize);
          Array.Copy(buffer, offset, buffer1, 0, length);
          uint lpNumberOfBytesWritten1;
          flag2 = NativeMethods.WriteFile(new IntPtr(this.handle), buffer1, (uint) length, out lpNumberOfBytesWritten1, IntPtr.Zero);
          lpNumberOfBytesWritten += lpNumberOfBytesWritten1;
          count -= length;
          offset += length;
        }
        flag1 = flag2;
      }
      if (!flag1)
      {
        ClosePipe();
        throw new NamedPipeException(ErrorMessages.a("WriteToStreamFailed"));
      }
      // Even when every call succeeds, fewer bytes written than requested raise an IOException.
      if ((long) lpNumberOfBytesWritten < (long) num2)
        throw new IOException("Unable to write entire buffer to stream");
    }
  }
}
