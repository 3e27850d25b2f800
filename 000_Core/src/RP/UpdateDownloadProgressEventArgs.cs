using System;

namespace RP
{
  /// <summary>
  /// Progress of an update download: bytes read of the total and the percentage done.
  /// </summary>
  internal sealed class UpdateDownloadProgressEventArgs : EventArgs
  {
    private readonly long? totalBytes;
    private readonly long bytesRead;
    private readonly int progressPercentage;

    public UpdateDownloadProgressEventArgs(long? totalBytes, long bytesRead, int progressPercentage)
    {
      this.totalBytes = totalBytes;
      this.bytesRead = bytesRead;
      this.progressPercentage = progressPercentage;
    }

    /// <summary>
    /// The size of the file, if the server told it.
    /// </summary>
    public long? Ftz()
    {
      return totalBytes;
    }

    /// <summary>
    /// The bytes read so far.
    /// </summary>
    public long z4E()
    {
      return bytesRead;
    }

    /// <summary>
    /// The percentage done, 0 to 100.
    /// </summary>
    public int W4x()
    {
      return progressPercentage;
    }
  }
}
