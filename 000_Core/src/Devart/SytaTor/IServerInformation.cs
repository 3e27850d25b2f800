using System;
using Devart.SytaTor.Data;

namespace Devart.SytaTor
{
  /// <summary>
  /// What a connection tells of its server: its version, and named properties (delimiter, quoting, login...)
  /// that the provider reads on Refresh and that may take arguments.
  /// </summary>
  public interface IServerInformation
  {
    string ServerVersion { get; }

    /// <summary>The version as one number: major * 1000000 + minor * 100000 + build (10.50.1600 is 10501600).</summary>
    int ServerVersionNumber { get; }

    /// <summary>The number of a version text, as <see cref="ServerVersionNumber"/> gives it.</summary>
    int GetServerVersionNumber(string serverVersion);

    /// <summary>Reads the server's properties again through the open <paramref name="connection"/>.</summary>
    void Refresh(IDbConnectionExtension connection);

    bool IsPropertySupported(string propertyName);

    object GetProperty(string propertyName);

    object GetProperty(string propertyName, params object[] args);

    void SetProperty(string propertyName, object value);
  }
}
