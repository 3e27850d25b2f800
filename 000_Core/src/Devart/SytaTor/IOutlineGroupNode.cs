namespace Devart.SytaTor
{
  /// <summary>
  /// A node of a document's outline that stands for a group of nodes (044's outline tree shows it as the group's root
  /// with its title): the group's index (0: no group) and title.
  /// </summary>
  public interface IOutlineGroupNode
  {
    int GroupIndex { get; }

    string GroupTitle { get; }
  }
}
