using System.Data;

namespace Devart.Data.Marketo
{
  /// <summary>
  /// All reading behaviour comes from ResultSetDataReaderBase. This type only ties it to MarketoCommand.
  /// </summary>
  internal sealed class MarketoDataReader2 : ResultSetDataReaderBase
  {
    internal MarketoDataReader2(MarketoCommand command, IDataRecordReader context, CommandBehavior behavior)
      : base(command, context, behavior)
    {
    }
  }
}
