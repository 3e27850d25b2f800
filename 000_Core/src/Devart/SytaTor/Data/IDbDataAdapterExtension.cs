namespace Devart.SytaTor.Data
{
  /// <summary>
  /// The data adapter of a provider's connection support (DataConnectionSupport.CreateDataAdapter).
  /// </summary>
  public interface IDbDataAdapterExtension
  {
  }
}
