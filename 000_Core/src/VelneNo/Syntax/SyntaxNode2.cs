using System.Drawing;
using VelneNo.Common;

namespace VelneNo.Syntax
{
  /// <summary>
  /// The parsers' view of a syntax tree node (SyntaxNode implements it). The parsers read and set
  /// the same state under several names: GetNodeType()/bad() is the node type (the number given to
  /// the SyntaxNode constructor) and SetNodeType()/bae() sets it; GetPosition()/a97()/StartPoint()
  /// the start point; GetName()/Name()/bab()/GetText() the node's text and SetText()/SetName()
  /// set it; Range()/GetRange()/a95() its text range; GetParent()/a92() the parent (null at the
  /// root); HasChildren()/bao() whether it has children; AddChild()/a9m() add a child;
  /// GetFlags()/bar() and SetFlags()/bas() its flags. VbScriptParser reads the same state through
  /// the properties NodeType, Location, Text, Parent and Flags.
  /// </summary>
  public interface SyntaxNode2
  {
    int GetNodeType();

    int bad();

    void SetNodeType(int value);

    void bae(int value);

    Point GetPosition();

    Point a97();

    Point StartPoint();

    void SetStartPoint(Point value);

    string GetName();

    string Name();

    string bab();

    string GetText();

    void SetText(string value);

    void SetName(string value);

    CellRange Range();

    CellRange GetRange();

    CellRange a95();

    SyntaxNode2 GetParent();

    SyntaxNode2 a92();

    SyntaxNode2 GetRoot();

    bool HasChildren();

    bool bao();

    int AddChild(SyntaxNode2 child);

    int a9m(SyntaxNode2 child);

    NodeFlags GetFlags();

    NodeFlags bar();

    void SetFlags(NodeFlags value);

    void bas(NodeFlags value);

    int NodeType { get; set; }

    Point Location { get; set; }

    string Text { get; set; }

    SyntaxNode2 Parent { get; }

    NodeFlags Flags { get; set; }
  }
}
