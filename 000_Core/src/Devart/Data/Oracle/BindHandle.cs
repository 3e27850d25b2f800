namespace Devart.Data.Oracle
{
  /// <summary>
  /// A user-defined type's value as a provider creates it for binding (OracleProviderBase.CreateBinding),
  /// which no file declares. The OCI object and collection, the object wrapper and the direct mode's object
  /// value (LoaderStringValue, which the wrapper wraps) implement it;
  /// nothing calls a member through it.
  /// </summary>
  internal interface BindHandle
  {
  }
}
