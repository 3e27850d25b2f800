using System;
using System.Reflection;
using System.Threading;
using Devart.Shell;
using Xunit;

namespace Tests
{
  // Part 039: the product info that the start makes (Program: new ProductInfo()) and its trial check.
  public class SqlServerTests
  {
    static IProductInfo NewProductInfo()
    {
      Type type = typeof(IProductInfo).Assembly.GetType("ProductInfo", true);
      return (IProductInfo)Activator.CreateInstance(type, true);
    }

    [Fact]
    public void ProductInfoTakesItsNamesFromTheAssemblysAttribute()
    {
      IProductInfo info = NewProductInfo();
      Assert.Equal("sytaTor Studio", info.GetString(ProductInfoString.ProductName));
      Assert.Equal("sytaTor Studio", info.GetString(ProductInfoString.DisplayName));
      Assert.Equal("Devart sytaTor Studio", info.GetString(ProductInfoString.FullName));
      Assert.Equal("sytaTor Studio", info.GetString(ProductInfoString.ConfigFolder));
      Assert.Equal("mailto:support@vendor.example", info.GetString(ProductInfoString.SupportEmailUrl));
      Assert.Equal("Professional", info.GetString(ProductInfoString.EditionName));
      Assert.Equal(string.Empty, info.GetString(ProductInfoString.HomePage));
    }

    [Fact]
    public void TrialStatusIsNotGivenWithoutTheInstallersDataFile()
    {
      object info = NewProductInfo();
      PropertyInfo status = info.GetType().GetProperty("LaysenseStatus");
      Thread reader = new Thread(() => { try { status.GetValue(info, null); } catch (Exception) { } }) { IsBackground = true };
      reader.Start();
      Assert.False(reader.Join(1000), "the trial status was read with no data file");
      reader.Abort();
    }
  }
}
