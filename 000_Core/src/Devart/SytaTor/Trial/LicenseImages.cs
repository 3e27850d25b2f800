// Stand-in for the licence-server client library (which no served package holds): it accepts no key,
// so the product is never licensed and the evaluation counts as expired.
using System.Drawing;

namespace Devart.SytaTor.Trial
{
  /// <summary>Draws the licence owner's avatar; no owner is ever licensed, so there is none.</summary>
  public class LicenseImages
  {
    public Image DrawActiveAvatar(string firstName, string lastName, LicenseKeyInfo key) { return null; }
    public Image DrawReservedAvatar(string firstName, string lastName, LicenseKeyInfo key) { return null; }
  }
}
