using System.Data.Common;
using System.IO.Compression;
using Devart.Common;

namespace Devart.Data.MailChimp
{
  /// <summary>
  /// Typed reader returned by MailChimpCommand.ExecuteReader; all reading comes from the base
  /// class.
  /// </summary>
  public sealed class MailChimpDataReader : SqlShimDataReader
  {
    internal MailChimpDataReader(MailChimpCommand command, IResultSet resultSet, System.Data.CommandBehavior behavior) :
      base(command, resultSet, behavior)
    {
    }
  }
}
