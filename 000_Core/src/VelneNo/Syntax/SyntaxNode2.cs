using System.Collections;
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
  /// The parsers also reach the node's lists: GetChildNodes()/bal() the children (ClearChildren()/
  /// a9l() empties them, AddNodes() adds, a9n() inserts in comparer order, FindChild()/a9y() finds
  /// one by node type, a9z() the one the comparer matches with the value, GetIndex()/bax() is
  /// the node's index in its parent); the node's properties
  /// are its tokens (AddToken()/AddProperty()/AddAnnotation()/a9q() add one, AddProperties()/
  /// Assign()/SetCollection()/a9s() add a gathered collection, FindAnnotation()/FindProperty()/
  /// GetAnnotation()/a90() find one by name, HasAnnotations()/bap() and GetAnnotations()/
  /// GetAnnotationList()/bam() list them); errors are its marks (AddError()/a9t()); bac() sets
  /// the name and a98() the start point.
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

    NodeList GetChildNodes();

    ElementList bal();

    void ClearChildren();

    void a9l();

    void AddNodes(NodeList nodes);

    int a9n(SyntaxNode2 child, IComparer comparer);

    SyntaxNode2 FindChild(int nodeType);

    SyntaxNode2 a9y(int nodeType);

    SyntaxNode2 a9z(object value, IComparer comparer);

    int GetIndex();

    int bax();

    int AddToken(Token token);

    int AddProperty(NodeAnnotation property);

    int AddAnnotation(NodeAnnotation property);

    int a9q(NodeAnnotation property);

    void AddProperties(NodeCollection properties);

    void Assign(NodeCollection properties);

    void SetCollection(NodeCollection properties);

    void a9s(NodeCollection properties);

    NodeAnnotation FindAnnotation(string name);

    NodeAnnotation FindProperty(string name);

    NodeAnnotation GetAnnotation(string name);

    NodeAnnotation a90(string name);

    bool HasAnnotations();

    bool bap();

    TokenList2 GetAnnotations();

    TokenList2 GetAnnotationList();

    TokenList2 bam();

    int AddError(LineEntry error);

    int a9t(LineEntry error);

    void bac(string value);

    void a98(Point value);

    int NodeType { get; set; }

    Point Location { get; set; }

    string Text { get; set; }

    SyntaxNode2 Parent { get; }

    NodeFlags Flags { get; set; }
  }
}
