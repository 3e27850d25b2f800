using System.Collections;

namespace VelneNo.Syntax
{
  /// <summary>
  /// One code snippet (SnippetItem implements it): its data, metadata, imports, tokens and markers, the list that owns it, its image index and tag.
  /// </summary>
  internal interface ISnippetItem
  {
    ISnippetItemList Owner();

    void Owner(ISnippetItemList value);

    ISnippetData Data();

    void Data(ISnippetData value);

    IImportList Imports();

    ITokenList Tokens();

    IMarkerList Markers();

    ISnippetMetadata Metadata();

    void Metadata(ISnippetMetadata value);

    string GetDisplayText();

    int Index();

    void Index(int value);

    object Tag();

    void Tag(object value);
  }
}
