/*
 * Version strings held as compile-time constants.
 */
namespace Devart.Data.Bigcommerce
{
  internal class VersionInfo
  {
    public const string ShortVersion = "1.0.0";
    public const string FullVersion = "1.0.0.0";
  }
}
