using System.Data;

namespace Devart.Data.Salesforce
{
  /// <summary>
  /// The data reader a Salesforce command hands out, over the rows of its statement (103's
  /// SalesforceDataReader is the query result's record reader under it).
  /// </summary>
  internal sealed class SalesforceResultReader : ResultSetDataReaderBase
  {
    internal SalesforceResultReader(SalesforceCommand command, IDataRecordReader resultSet, CommandBehavior behavior)
      : base(command, resultSet, behavior)
    {
    }
  }
}
