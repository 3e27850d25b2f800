namespace Devart.Data.Zoho
{
  /// <summary>
  /// A parameter of a ZohoCommand (the Zoho counterpart of 080's BigcommerceParameter).
  /// </summary>
  internal sealed class ZohoParameter : DbParameterBase
  {
  }
}
