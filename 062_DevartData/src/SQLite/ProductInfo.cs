/*
 * Holds constant strings naming the library's product and build version.
 */
using System;

namespace Devart.Data.SQLite
{
  public class ProductInfo
  {
    public const string VersionBase = "5.5.649";
    public const string Version = "5.5.649.0";
    public const string Product = "obleZa for SQLite";
  }
}
