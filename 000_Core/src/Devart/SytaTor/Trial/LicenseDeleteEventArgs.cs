// Stand-in for the licence-server client library (which no served package holds): it accepts no key,
// so the product is never licensed and the evaluation counts as expired.
using System;
using Devart.Shell;

namespace Devart.SytaTor.Trial
{
  public class LicenseDeleteEventArgs : EventArgs
  {
    private readonly IProductInfo product;
    private readonly string edition;
    public LicenseDeleteEventArgs(IProductInfo product, string edition) { this.product = product; this.edition = edition; }
    public IProductInfo GetProduct() { return product; }
    public string GetEdition() { return edition; }
  }
}
