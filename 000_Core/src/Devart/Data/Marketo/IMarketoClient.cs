namespace Devart.Data.Marketo
{
  /// <summary>
  /// The Marketo REST connection (MarketoConnection2) as its commands and readers see it.
  /// </summary>
  internal interface IMarketoClient : IDataCommand
  {
  }
}
