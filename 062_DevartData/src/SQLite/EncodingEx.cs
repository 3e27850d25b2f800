/*
 * Exposes the runtime's Encoding.Default through one internal property.
 */
using System.Text;

namespace Devart.Data.SQLite
{
  internal static class EncodingEx
  {
    public static Encoding Default
    {
      get
      {
        return Encoding.Default;
      }
    }
  }
}
