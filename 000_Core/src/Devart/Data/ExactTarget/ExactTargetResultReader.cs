using System.Data;

namespace Devart.Data.ExactTarget
{
  /// <summary>
  /// The data reader an ExactTarget command hands out, over the rows of its statement (085's
  /// ExactTargetDataReader is the SOAP retrieve's row reader under it).
  /// </summary>
  internal sealed class ExactTargetResultReader : ResultSetDataReaderBase
  {
    internal ExactTargetResultReader(ExactTargetCommand command, IDataRecordReader resultSet, CommandBehavior behavior)
      : base(command, resultSet, behavior)
    {
    }
  }
}
