using System;
using Devart.SSIS.Common;

namespace Devart.li
{
  /// <summary>
  /// The licence state of one provider's Integration Services components. The tree holds no reader
  /// for the product's signed SSIS key files, so no key is taken as valid: the state is NotInstalled,
  /// and the connection managers refuse to connect (the check stays in force; no key is made or
  /// assumed).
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
