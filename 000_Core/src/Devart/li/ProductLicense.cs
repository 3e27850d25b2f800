using System;
using System.IO;
using Devart.Licensing;
using Devart.SSIS.Common;

namespace Devart.li
{
  /// <summary>
  /// The licence state of one provider's Integration Services components, looked up in the SSIS
  /// licence folder that the installer names in the registry (LicenseChecker.GetLicenseFolder). The
  /// tree holds no reader for the signed key files, so a key file found there is not taken as valid:
  /// the state is NotInstalled, and the connection managers refuse to connect (the check stays in
  /// force; no key is made or assumed).
  /// </summary>
  internal sealed class ProductLicense
  {
    private readonly ProductState state;
    private readonly DateTime? expirationDate;

    private ProductLicense(ProductState state, DateTime? expirationDate)
    {
      this.state = state;
      this.expirationDate = expirationDate;
    }

    /// <summary>The key file that would hold the provider's licence, e.g. SSISMySQL.lic.</summary>
    internal static string GetKeyFile(ComponentHelperBase helper)
    {
      return Path.Combine(LicenseChecker.GetLicenseFolder(), helper.GetDtsTag() + ".lic");
    }

    internal static ProductLicense Create(ComponentHelperBase helper)
    {
      if (helper == null)
        throw new ArgumentNullException("helper");
      return new ProductLicense(ProductState.NotInstalled, null);
    }

    internal ProductState GetState()
    {
      return state;
    }

    internal DateTime? GetExpirationDate()
    {
      return expirationDate;
    }
  }
}
