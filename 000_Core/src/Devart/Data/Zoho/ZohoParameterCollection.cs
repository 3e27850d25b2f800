namespace Devart.Data.Zoho
{
  /// <summary>
  /// The parameters of a ZohoCommand, bound to their command.
  /// </summary>
  [System.ComponentModel.ListBindable(false)]
  internal sealed class ZohoParameterCollection : ParameterCollection3<ZohoParameter>
  {
    internal ZohoParameterCollection(ZohoCommand command)
      : base(command)
    {
    }
  }
}
