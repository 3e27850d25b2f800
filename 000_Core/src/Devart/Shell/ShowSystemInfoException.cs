using System;

namespace Devart.Shell
{
  /// <summary>
  /// Not an error: raised to have the error report dialog show the system information of the
  /// product whose version is ProviderVersion (the error handler of that product version makes
  /// the report, with the modules loaded and no stack added).
  /// </summary>
  [Serializable]
  public class ShowSystemInfoException : Exception
  {
    private readonly Version providerVersion;

    public ShowSystemInfoException(Version providerVersion)
      : this(providerVersion, null)
    {
    }

    public ShowSystemInfoException(Version providerVersion, string message)
      : base(message)
    {
      this.providerVersion = providerVersion;
    }

    /// <summary>The version of the product whose information is shown.</summary>
    public Version ProviderVersion
    {
      get { return providerVersion; }
    }
  }
}
