using System.Drawing;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
  /// <summary>
  /// The document side of SourceEditor in method forms, as the caret/marker helpers
  /// (MarkerList, TrackedCellGrid, TextSelectionController) hold it: EditorHost2.GetDocument()
  /// answers the SourceEditor, which implements this interface.
  /// </summary>
  internal interface bi
  {
    int adv(EditAction action);
    int rp();
    void adw(int first, int last);
    EditEventKind ady();
    void adz(EditEventKind value);
    void aco(int x, int y);
    Point act();
    void acu(Point value);
    int BeginEdit(EditAction action);
    int EndEdit();
    ITextBuffer GetDocument();
    string GetFileName();
    Point GetCaretPosition();
    void MoveCaretTo(int x, int y);
    void MoveCaretToColumn(int x);
    int PushCaret(Point position);
    Point PopCaret(int index);
    bool InsertText(string text);
    bool DeleteCharsRight(int count);
    bool DeleteRectangle(Rectangle rect);
    bool SplitLine();
    bool JoinWithNextLine();
  }
}
