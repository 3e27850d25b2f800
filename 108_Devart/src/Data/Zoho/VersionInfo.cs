/*
 * Holds constant version strings: the API version and the full version.
 */
namespace Devart.Data.Zoho
{
  class VersionInfo
  {
    public const string ApiVersion = "1.0.0";
    public const string FullVersion = "1.0.0.0";
  }

}
