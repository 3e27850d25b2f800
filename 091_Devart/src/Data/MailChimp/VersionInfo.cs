/*
 * Version strings for the provider, as compile-time constants.
 */
namespace Devart.Data.MailChimp
{
  internal class VersionInfo
  {
    public const string VersionString          = "1.0.0";
    public const string AssemblyVersionString  = "1.0.0.0";
  }
}
