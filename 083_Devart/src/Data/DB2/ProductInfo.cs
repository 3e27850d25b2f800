namespace Devart.Data.DB2
{
 /// <summary>
 /// Product name, version and contact constants; FullVersion is Version with a fourth part, e.g.
 /// 2.0.17 becomes 2.0.17.0.
 /// </summary>
 internal class ProductInfo
 {
  public const string ProductName = "obleZa for DB2";

  public const string Version = "2.0.17";

  public const string FullVersion = "2.0.17.0";

  public const string ProductUrl = "http://www.vendor.example/obleza/db2";

  public const string SupportEmail = "support@vendor.example";

  public const string Copyright = "Copyright \u00A9 2013-2018 Devart";

  public const string HelpUrl = "ms-help://Devart.Data.DB2/dcDB2";

  public ProductInfo()
  {
  }
 }

}
