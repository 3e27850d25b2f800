/*
 * Holds one mutable snapshot of the editor parser's position: token kind, range, scope, names and
 * text, depth, syntax node, offset, index and character class. Reset returns every field to its
 * "no value" marker.
 */
using System;

namespace VelneNo.Editor
{
  internal struct EditorState
  {
    public ParserToken Kind;
    public int Start;
    public int End;
    public ItemSchemaPair Scope;
    public string Name;
    public string Text;
    public string Value;
    public int Depth;
    public VelneNo.Syntax.SyntaxNode Syntax;
    public int Offset;
    public int Index;
    public CharClass Mode;
    /// <summary>
    /// Positions and counts become -1 and references become null, and kinds become None. A
    /// default-constructed struct has 0 instead, so Reset must be called before -1 can be relied
    /// on.
    /// </summary>
    public void Reset()
    {
      Kind = ParserToken.None;
      Start = -1;
      End = -1;
      Scope = null;
      Name = null;
      Text = null;
      Value = null;
      Depth = -1;
      Syntax = null;
      Offset = -1;
      Index = -1;
      Mode = CharClass.None;
    }
  }
}
