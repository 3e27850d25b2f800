using System;
using System.Drawing;
using System.Globalization;

namespace Devart.Shell
{
  /// <summary>
  /// What the About form shows about a product: its name, version, copyright, logo and, during an
  /// evaluation, the state of the trial.
  /// </summary>
  public struct AboutFormInitParameters
  {
    public string ProductName;

    public Version Version;

    public string Copyright;

    public Image Logo;

    /// <summary>The trial text; empty when the product is not in its evaluation period.</summary>
    public string Evaluation;

    public static AboutFormInitParameters FromProductInfo(IProductInfo productInfo)
    {
      AboutFormInitParameters parameters = new AboutFormInitParameters();
      parameters.Evaluation = string.Empty;
      if (productInfo == null)
      {
        return parameters;
      }
      parameters.ProductName = productInfo.GetString(ProductInfoString.ProductLongName);
      parameters.Version = productInfo.Version;
      parameters.Copyright = productInfo.GetString(ProductInfoString.Copyright);
      parameters.Logo = productInfo.GetImage(ProductImage.AboutLogo);
      ILicenseInfo licenseInfo = productInfo as ILicenseInfo;
      if (licenseInfo != null && licenseInfo.EvaluationEnabled)
      {
        parameters.Evaluation = licenseInfo.EvaluationExpired
          ? "Trial period expired"
          : string.Format(CultureInfo.CurrentCulture, "Trial: {0} of {1} days left", licenseInfo.EvaluationDaysLeft, licenseInfo.EvaluationDays);
      }
      return parameters;
    }
  }
}
