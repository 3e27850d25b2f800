namespace Devart.SytaTor
{
  /// <summary>
  /// A dependency of a database object, as the schema compare's dependency builder (not in the tree) lists them;
  /// 020's source control model keeps them per object.
  /// </summary>
  public class DependencyInfo
  {
  }
}
