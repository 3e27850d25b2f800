using System;

namespace Devart.Shell
{
  /// <summary>
  /// The registered owner of a product licence, as the licence source reports it.
  /// </summary>
  public interface ILicenseOwner
  {
    string FirstName { get; }

    string LastName { get; }

    string Email { get; }

    string LicenseNumber { get; }

    /// <summary>The end of the owner's subscription; null when the licence has none.</summary>
    DateTime? SubscriptionExpirationDate { get; }

    bool SubscriptionExpired { get; }
  }
}
