/*
 * Reader that MailChimpCommand.CreateReader returns; it passes command, result set and behavior
 * straight to ResultSetDataReaderBase and adds nothing.
 */
using System.Data.Common;
using System.IO.Compression;
using Devart.Common;

namespace Devart.Data.MailChimp
{
  internal sealed class MailChimpDataReader : ResultSetDataReaderBase
  {
    internal MailChimpDataReader(MailChimpCommand command, IDataRecordReader resultSet, System.Data.CommandBehavior behavior) :
      base(command, resultSet, behavior)
    {
    }
  }
}
