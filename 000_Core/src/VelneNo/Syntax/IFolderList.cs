using System.Collections;

namespace VelneNo.Syntax
{
  /// <summary>
  /// The subfolder list of a snippet folder (FolderCollection implements it): folders are created and read through it; its parent is the folder that owns it.
  /// </summary>
  internal interface IFolderList : INodeList
  {
    SnippetNodeBase AddFolder();

    SnippetNodeBase InsertFolder(int index);

    ISnippetItem FindNode(string value, bool caseSensitive);

    SnippetNodeBase Parent();

    void Parent(SnippetNodeBase value);

    SnippetNodeBase FolderAt(int index);
  }
}
