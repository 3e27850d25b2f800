/*
 * Creates a temporary LOB for a command and streams data through the base LOB stream, tracking
 * whether anything has been written or read yet. While the LOB is still untouched, Flush does
 * nothing, IsLobOpen reports true and PendingBytes reports 0.
 */
using System;
using System.Security.Permissions;

namespace Devart.Data.Oracle
{
  internal sealed class TemporaryLobStream : LobStreamBase
  {
    private bool isEmpty;

    /// <summary>
    /// The buffer size is set before the LOB is created. NClob uses charset form 2 and id 1000, and
    /// every mode except Blob gets id 1000 when the environment is UTF-16 or ForceUtf16 is set. An
    /// NClob is created by binding the locator into a PL/SQL createtemporary call; the other modes
    /// go through OCILobCreateTemporary with the mode byte and the cache flag.
    /// </summary>
    public TemporaryLobStream(OciCommand command, LobCreateMode mode, bool cache)
      : base(command)
    {
      this.SetBufferSize(50);
      if (mode == LobCreateMode.NClob)
      {
        this.CharsetForm = 2;
        this.CharsetId = 1000;
      }
      if ((command.Environment().IsUtf16() || OracleIdentifierUtils.ForceUtf16) && mode != LobCreateMode.Blob)
        this.CharsetId = 1000;
      if (mode == LobCreateMode.NClob)
      {
        using (IOciStatement statement = new OciStatement(command, false))
        {
          statement.Prepare("begin sys.dbms_lob.createtemporary(:1, false); end;");
          ColumnInfo2[] parameters = new ColumnInfo2[1];
          parameters[0].Name = "1";
          parameters[0].DataType = (byte) 112;
          parameters[0].Direction = (byte) 2;
          parameters[0].Flags = (byte) 0;
          parameters[0].Offset = 2;
          parameters[0].Size = IntPtr.Size;
          // Two bytes come before the pointer, matching the parameter's Offset of 2, and the
          // locator is written at that offset.
          byte[] buffer = new byte[2 + IntPtr.Size];
          Devart.Common.NativeBuffer.WriteIntPtr(buffer, parameters[0].Offset, this.Locator);
          statement.Bind(parameters, buffer, null);
          statement.Execute(1, BindTarget.Default);
        }
      }
      else
        this.Check(LobNative.OCILobCreateTemporary(this.ServiceContext, this.ErrorHandle, this.Locator, this.CharsetId, this.CharsetForm, (byte) mode, cache, 10));
      this.isEmpty = true;
    }

    public override void BeginWrite(ConvertedValue value)
    {
      this.isEmpty = false;
      base.BeginWrite(value);
    }

    public override int Write(int offset, byte[] buffer, int index, int count)
    {
      this.isEmpty = false;
      return base.Write(offset, buffer, index, count);
    }

    public override long WriteFrom(ConvertedValue value, int offset, int index, int count)
    {
      this.isEmpty = false;
      return base.WriteFrom(value, offset, index, count);
    }

    /// <summary>
    /// Reading into a value also counts as use, so later Flush calls reach the base stream.
    /// </summary>
    public override long ReadInto(ConvertedValue value, int offset, int index, int count)
    {
      this.isEmpty = false;
      return base.ReadInto(value, offset, index, count);
    }

    public override void Flush(int count)
    {
      if (this.isEmpty)
        return;
      base.Flush(count);
    }

    public override int ReadBuffer(int offset, int count)
    {
      return base.ReadBuffer(offset, count);
    }

    public override bool CanWriteLob
    {
      get
      {
        return true;
      }
    }

    public override bool IsLobOpen
    {
      get
      {
        if (this.isEmpty)
          return true;
        return base.IsLobOpen;
      }
    }

    public override int PendingBytes
    {
      get
      {
        if (this.isEmpty)
          return 0;
        return base.PendingBytes;
      }
    }
  }
}
