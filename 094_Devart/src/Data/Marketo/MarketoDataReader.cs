using System.Data;

namespace Devart.Data.Marketo
{
  /// <summary>
  /// All reading behaviour comes from DataReaderBase. This type only ties it to MarketoCommand.
  /// </summary>
  internal sealed class MarketoDataReader : DataReaderBase
  {
    internal MarketoDataReader(MarketoCommand command, IConnectionContext context, CommandBehavior behavior)
      : base(command, context, behavior)
    {
    }
  }
}
