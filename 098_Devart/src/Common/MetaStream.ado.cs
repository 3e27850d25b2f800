/*
 * Template for a copy stream. Open, Close, Read and Write wrap the abstract *Core methods, track
 * the open state, and pass any exception to a method of the ErrorSink from ErrorHandler instead of
 * letting it escape directly. Read and Write refuse to run until Open has succeeded. The finalizer
 * closes a stream left open and swallows any error.
 */
namespace Devart.Common
{
  using System;
  using System.IO;

  internal abstract class CopyStreamBase
  {
    private ErrorSink FFormer;
    private bool FIsOpen;
    private string FStreamName;

    protected abstract void OpenCore();
    protected abstract void CloseCore();

    protected abstract int ReadCore(byte[] buffer, int offset, int count);
    protected abstract void WriteCore(byte[] buffer, int offset, int count);

    public abstract int BufferSize { get; set; }

    ~CopyStreamBase()
    {
      try
      {
        if(IsOpen)
          Close();
      }
      catch {}
    }

    public void Open()
    {
      try
      {
        OpenCore();
        // The flag is set only after OpenCore returns, so a failed open leaves IsOpen false.
        FIsOpen = true;
      }
      catch (Exception E)
      {
        ErrorHandler.lr(E);
      }
    }

    public void Close()
    {
      try
      {
        CloseCore();
        // If CloseCore throws, IsOpen stays true.
        FIsOpen = false;
      }
      catch (Exception E)
      {
        ErrorHandler.lq(E);
      }
    }

    public int Read(byte[] buffer, int offset, int count)
    {
      try
      {
        // The not-open exception is thrown inside the try, so it too goes through ErrorHandler.ls.
        if(!IsOpen)
          throw new StreamNotOpenException();
        return ReadCore(buffer, offset, count);
      }
      catch (Exception E)
      {
        ErrorHandler.ls(E);
      }

      // Reached only when ErrorHandler.ls returns without throwing; Read then reports 0 bytes.
      return 0;
    }

    public void Write(byte[] buffer, int offset, int count)
    {
      try
      {
        if(!IsOpen)
          throw new StreamNotOpenException();
        WriteCore(buffer, offset, count);
      }
      catch (Exception E)
      {
        ErrorHandler.lt(E);
      }
    }

    public Stream AsStream()
    {
      return new CopyStreamAdapter(this);
    }

    protected virtual bool ShouldSuppress(Exception e)
    {
      return false;
    }

    public virtual ErrorSink ErrorHandler
    {
      get
      {
        // Falls back to ErrorSink.a whenever no sink was assigned, including after null is set.
        if (FFormer == null)
          FFormer = ErrorSink.a;
        return FFormer;
      }

      set
      {
        FFormer = value;
      }
    }

    public virtual bool IsOpen
    {
      get
      {
        return FIsOpen;
      }
    }

    internal string StreamName
    {
      get
      {
        return FStreamName;
      }

      set
      {
        FStreamName = value;
      }
    }
  }
}
