namespace Devart.SytaTor.DbObjectModels
{
  /// <summary>
  /// A provider's knowledge of its data types: whether a type belongs to one of the named categories.
  /// </summary>
  public interface IDataTypeHelper
  {
    bool IsInCategory(string typeName, params string[] categories);
  }
}
