using System.Collections;

namespace VelneNo.Syntax
{
  /// <summary>
  /// A snippet folder (SnippetFolder implements it): its name, title, image index, the folder list that owns it, its subfolders and items, and the mixed content shown for it. The snippet lists hold it beside ISnippetItem.
  /// </summary>
  internal interface SnippetNodeBase
  {
    IFolderList Owner();

    void Owner(IFolderList value);

    string GetFullPath();

    string Name();

    void Name(string value);

    string Title();

    void Title(string value);

    int Index();

    void Index(int value);

    INodeList GetContent();

    IFolderList Folders();

    ISnippetItemList Items();
  }
}
