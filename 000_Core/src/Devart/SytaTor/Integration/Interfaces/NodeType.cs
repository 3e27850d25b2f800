namespace Devart.SytaTor.Integration.Interfaces
{
  /// <summary>
  /// The kind of explorer node that an add-in's menu item is shown on.
  /// </summary>
  public enum NodeType
  {
    Database,
    Table
  }
}
