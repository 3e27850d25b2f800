/*
 * Binds the shared result-set reader to this provider's command type and only forwards its
 * constructor arguments to the base.
 */
using System.Data;
using Devart.Common;

namespace Devart.Data.Bigcommerce {
  internal sealed class BigcommerceDataReader : ResultSetDataReaderBase {
    internal BigcommerceDataReader(BigcommerceCommand command, IDataRecordReader resultSet, CommandBehavior behavior) : base(command, resultSet, behavior) {
    }
  }
}
