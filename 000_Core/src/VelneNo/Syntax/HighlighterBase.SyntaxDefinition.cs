namespace VelneNo.Syntax
{
  /// <summary>
  /// HighlighterBase as the SyntaxDefinition its callers use: the parse of a line is ScanStyles,
  /// the default state is the current state, the rule set is GetRules().
  /// </summary>
  internal partial class HighlighterBase
  {
    int SyntaxDefinition.GetDefaultState()
    {
      return this.GetCurrentState();
    }

    int SyntaxDefinition.ParseLine(int state, int line, string text, ref short[] styles)
    {
      return this.ScanStyles(state, line, text, ref styles);
    }

    int SyntaxDefinition.b0(int state, int line, string text, ref short[] styles)
    {
      return this.ScanStyles(state, line, text, ref styles);
    }

    int SyntaxDefinition.cb()
    {
      return this.GetCurrentState();
    }

    IScheme SyntaxDefinition.b7()
    {
      return this.GetRules();
    }
  }
}
