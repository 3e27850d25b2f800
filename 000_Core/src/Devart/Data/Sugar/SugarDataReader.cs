using System.Data;

namespace Devart.Data.Sugar
{
  /// <summary>
  /// The reader a SugarCommand returns over its result records (105 SugarCommand.ExecuteSugarReader).
  /// </summary>
  internal sealed class SugarDataReader : ResultSetDataReaderBase
  {
    internal SugarDataReader(SugarCommand command, IDataRecordReader resultSet, CommandBehavior behavior)
      : base(command, resultSet, behavior)
    {
      command.SetOpenReader(this);
    }
  }
}
