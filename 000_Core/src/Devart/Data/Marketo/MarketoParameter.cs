namespace Devart.Data.Marketo
{
  /// <summary>
  /// A parameter of a MarketoCommand (093 MarketoCommand.CreateParameter): 093's input-only MarketoParameterBase.
  /// </summary>
  internal sealed class MarketoParameter : MarketoParameterBase
  {
  }
}
