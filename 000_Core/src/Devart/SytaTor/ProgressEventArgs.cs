using System;

namespace Devart.SytaTor
{
  public class ProgressEventArgs : EventArgs
  {
    public ProgressEventArgs(long progress)
    {
      Progress = progress;
    }

    public ProgressEventArgs(long progress, object data) : this(progress) { Data = data; }

    public long Progress { get; }

    /// <summary>What the step reports beside its progress (its message), or null.</summary>
    public object Data { get; }
  }
}
