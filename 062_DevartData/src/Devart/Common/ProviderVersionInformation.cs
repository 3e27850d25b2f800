/*
 * Returns a fixed display name for the data providers.
 */
namespace Devart.Common
{
  public class ProviderVersionInformation
  {
    public string GetProviderInfo()
    {
      return "Devart Data Providers";
    }
  }
}
