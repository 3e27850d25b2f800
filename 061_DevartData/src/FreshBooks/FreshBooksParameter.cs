using System.Security;
using System.Data.Common;

namespace Devart.Data.FreshBooks
{
  // Represents a single parameter for database query.
  public sealed class FreshBooksParameter : SqlShimParameter
  {
    /// <summary>
    /// This is the type that the command's CreateParameter and CreateDbParameter return.
    /// </summary>
    public FreshBooksParameter()
      : base()
    {
    }
  }
}
