using System.Data;

namespace Devart.Data.Magento {

  /// <summary>
  /// Adds no behaviour of its own; every call goes to ResultSetDataReaderBase.
  /// </summary>
  internal sealed class MagentoDataReader : ResultSetDataReaderBase {

    internal MagentoDataReader(MagentoCommand command, IDataRecordReader result, CommandBehavior behavior)
      : base(command, result, behavior)
    {
    }
  }
}
