namespace Devart.SytaTor.CompareNew
{
  /// <summary>
  /// The schema comparison of the newer compare engine, which 054's package commands look for in a provider's comparison
  /// container before they fall back to Devart.SytaTor.Compare.ISchemaComparison (no file held it, and no provider
  /// registers it, so the comparison wizard gets the built engine's).
  /// </summary>
  public interface ISchemaComparison
  {
  }
}
