namespace Devart.Data.Marketo
{
  /// <summary>
  /// The parameters of a MarketoCommand, bound to their command (093 MarketoCommand.GetParameterCollection).
  /// </summary>
  [System.ComponentModel.ListBindable(false)]
  internal sealed class MarketoParameterCollection : ParameterCollection3<MarketoParameter>
  {
    internal MarketoParameterCollection(MarketoCommand command)
      : base(command)
    {
    }
  }
}
