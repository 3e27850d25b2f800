namespace VelneNo.Syntax
{
  /// <summary>
  /// The syntax service a source (SourceEditor.GetSyntaxService) and the renderers
  /// (SyntaxRenderer.Definition) colour lines with: HighlighterBase and the scanners on it
  /// (TextScanner, RegexLexerBase) implement it. Only the members that the callers use.
  /// </summary>
  internal interface SyntaxDefinition
  {
    /// <summary>The state the first line is parsed in.</summary>
    int GetDefaultState();

    /// <summary>Colours <paramref name="text"/> (line <paramref name="line"/>) starting in <paramref name="state"/>; answers the state for the next line.</summary>
    int ParseLine(int state, int line, string text, ref short[] styles);

    /// <summary>The same as <see cref="ParseLine"/> (the renderers' name for it).</summary>
    int b0(int state, int line, string text, ref short[] styles);

    /// <summary>The same as <see cref="GetDefaultState"/> (the renderers' name for it).</summary>
    int cb();

    /// <summary>The rule set (its styles: a4c()).</summary>
    IScheme b7();
  }
}
