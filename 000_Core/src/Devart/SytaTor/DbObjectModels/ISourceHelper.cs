namespace Devart.SytaTor.DbObjectModels
{
  /// <summary>
  /// A provider's help with the source texts of the models a describe reads.
  /// </summary>
  public interface ISourceHelper
  {
  }
}
