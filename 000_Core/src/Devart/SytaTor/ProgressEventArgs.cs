using System;

namespace Devart.SytaTor
{
  public class ProgressEventArgs : EventArgs
  {
    public ProgressEventArgs(long progress)
    {
      Progress = progress;
    }

    public long Progress { get; }
  }
}
