/*
 * Holds the notice texts for members kept only for ODP.NET compatibility, plus a static Enabled
 * switch that starts as false.
 */
namespace Devart.Data.Oracle
{
  internal class OdpCompatibility
  {
    internal const string ClassNotice = "This class is designed for compatibility with ODP.NET only.";
    internal const string MethodNotice = "This method is designed for compatibility with ODP.NET only.";
    internal const string PropertyNotice = "This property is designed for compatibility with ODP.NET only.";
    internal static bool Enabled;
    static OdpCompatibility()
    {
    }
  }
}
