namespace Devart.Shell
{
  /// <summary>
  /// Licence state of a product, implemented by a product info (IProductInfo) that has a licence
  /// source. Callers test <c>ProductInfo as ILicenseInfo</c>: a product info that does not
  /// implement it has no licence information, and the callers take their unlicensed path
  /// (no owner, no evaluation data, no validation).
  /// </summary>
  public interface ILicenseInfo
  {
    /// <summary>True when a licence is activated for the product.</summary>
    bool Licensed { get; }

    /// <summary>The licence owner; null when the product is not licensed.</summary>
    ILicenseOwner Owner { get; }

    /// <summary>The hardware id the licence is bound to.</summary>
    string HardwareId { get; }

    bool EvaluationEnabled { get; }

    bool EvaluationExpired { get; }

    /// <summary>The number of days of the evaluation period.</summary>
    int EvaluationDays { get; }

    /// <summary>The day of the evaluation period the product is in.</summary>
    int EvaluationCurrent { get; }

    int EvaluationDaysLeft { get; }

    /// <summary>Checks the licence; with <paramref name="login"/>, may ask the user to log in or activate.</summary>
    void ValidateLicense(bool login = true);
  }
}
