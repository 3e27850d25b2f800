using System.Collections;
using System.Text;

namespace VelneNo.Editor
{
  /// <summary>
  /// The text model of a source: its lines (IEditorSettings holds them for SourceEditor).
  /// Only the members that the editor's parts call through this type.
  /// </summary>
  internal interface ITextBuffer : ICollection
  {
    LineContent GetLine(int index);

    string GetLineText(int index);

    void SetText(string text, string colors);

    bool SaveFile(string fileName, FileFormat format, Encoding encoding);

    int NextTabStop(int column);
  }
}
