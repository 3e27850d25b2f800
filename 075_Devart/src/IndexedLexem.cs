/*
 * One lexem in a ComparisonIndex: its line and column, its flat index, and the comparison state
 * MarkRange assigns.
 */
using System;
using Devart.Shell;
using Devart.Shell.TextCompare;

internal sealed class IndexedLexem
{
  public TextPosition Position;
  public int Index;
  public ComparisonState State;
  public int Cost;
  public int Step;
  public TextPosition Anchor;
  public LexemItem Lexem;
  public IndexedLexem(LexemItem lexem, TextPosition position, int index)
  {
    Lexem = lexem;
    Position = position;
    Index = index;
  }
}
