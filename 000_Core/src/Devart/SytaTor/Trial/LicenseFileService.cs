// Stand-in for the licence-server client library (which no served package holds): it accepts no key,
// so the product is never licensed and the evaluation counts as expired.
using System;
using Devart.Shell;

namespace Devart.SytaTor.Trial
{
  /// <summary>Reads, activates and removes licence files through the licence server; here every activation is refused.</summary>
  public class LicenseFileService
  {
    public LicenseFileService(IInitializeContainer container) { }
    public event EventHandler ExtendedLicenseRequest { add { } remove { } }
    public event EventHandler ActivationResult { add { } remove { } }
    public event EventHandler<LicenseDeleteEventArgs> LicenseDelete { add { } remove { } }
    public event EventHandler LicenseActivatedAndVerified { add { } remove { } }
    public void SetActivationAdapter(ShellActivationAdapter adapter) { }
    public void SetExpressAllowed(bool allowed) { }
    public void InitializeLicense(IProductInfo product) { }
    public void AskRemoveLicense(IProductInfo product) { }
    public void ActivateIfExist(IProductInfo product) { }
  }
}
