using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// A named secret of a connection (a password) that the credentials repository keeps.
  /// </summary>
  public interface IConnectionCredential : IDisposable
  {
    string Name { get; }

    string GetValue();
  }
}
