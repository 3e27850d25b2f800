namespace Devart.SytaTor.Compare
{
  /// <summary>
  /// A provider's data comparison, which 054's package command resolves from the provider's comparison container and
  /// hands to the data comparison wizard. No file holds it and no provider registers it.
  /// </summary>
  public interface IDataComparison
  {
  }
}
