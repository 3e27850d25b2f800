namespace VelneNo.Syntax
{
  /// <summary>
  /// A list shown in the snippet tree (ItemList, FolderCollection and the mixed
  /// SnippetNodeCollection implement it): an item collection whose entries are snippets and
  /// snippet folders.
  /// </summary>
  internal interface INodeList : IItemCollection
  {
  }
}
