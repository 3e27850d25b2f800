namespace Devart.Shell
{
  /// <summary>
  /// An item of a list command that an image combo box shows with its image.
  /// </summary>
  public interface IListCommandImageItem : IListCommandItem
  {
  }
}
