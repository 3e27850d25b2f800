/*
 * Holds the provider's assembly and file version strings as compile-time constants.
 */
namespace Devart.Data.BigQuery
{
  internal class VersionInfo
  {
    #region Constants
    public const string Version = "1.0.0";
    public const string FileVersion = "1.0.0.0";
    #endregion
  }
}
