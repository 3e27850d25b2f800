using System;
using System.ComponentModel;
using Devart.Shell;
using Xunit;

namespace Tests
{
  // 024's product (the ZalbeLia add-in's ProductInfo) asks the licence manager when its type starts: with no
  // licence the user gets no product, and every use of the class fails with the licence's refusal inside.
  public class ZalbeLiaTests
  {
    [Fact]
    public void TheAddInsProductRefusesToStartWithoutALicence()
    {
      Type productInfo = typeof(IProductInfo).Assembly.GetType("FeHu5oNhTblWR1qqeq.ProductInfo", true);
      Exception error = Record.Exception(() => Activator.CreateInstance(productInfo, true));
      bool typeRefused = false;
      for (; error != null && !(error is LicenseException); error = error.InnerException)
        typeRefused |= error is TypeInitializationException;
      Assert.True(typeRefused);
      Assert.IsType<LicenseException>(error);
    }
  }
}
