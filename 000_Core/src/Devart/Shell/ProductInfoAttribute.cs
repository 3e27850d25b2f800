using System;

namespace Devart.Shell
{
  /// <summary>
  /// The product's names, carried by the assembly that holds the product info; the product info
  /// reads them from its own assembly when it is created.
  /// </summary>
  [AttributeUsage(AttributeTargets.Assembly)]
  public sealed class ProductInfoAttribute : Attribute
  {
    public string ProductName { get; set; }

    public string ProductYear { get; set; }

    public string ProductEdition { get; set; }

    public string ProductPrefix { get; set; }

    public string BuildType { get; set; }

    public string CompanyName { get; set; }

    public string ConfigFolderName { get; set; }
  }
}
