using System;

namespace Devart.Security.Ssh
{
  /// <summary>What an SSH channel tells the one who listens to it (its opening, data, end of stream, failures).</summary>
  internal interface ISshChannelListener
  {
    void OnOpened();
    void OnData(byte[] data);
    void OnEndOfStream();
    void OnFailure(Exception exception, string message);
  }
}
