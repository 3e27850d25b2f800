using System;
using System.IO;
using System.Drawing;
using VelneNo.Common;

namespace VelneNo.Editor
{
  /// <summary>
  /// Represents the TextWriter-based exporter of the SQL text.
  /// </summary>
  internal class TextWriterRenderer
  {
    protected Document document;
    protected LineCollection lines;
    protected TextWriter writer;
    protected Color currentBackColor = EditorDefaults.WindowBackground;
    protected Color currentForeColor = EditorDefaults.WindowTextColor;
    protected FontStyle currentFontStyle = FontStyle.Regular;    
    protected bool atLineStart = true;

    /// <summary>
    /// Initializes the text writer.
    /// </summary>
    /// <param name="writer">Target TextWriter.</param>
    protected virtual void SetWriter(TextWriter writer)
    {
      this.writer = writer;
    }

    /// <summary>
    /// Called after all the text has been written.
    /// </summary>
    protected virtual void OnRenderComplete()
    {
    }

    /// <summary>
    /// Sets the background color.
    /// </summary>
    /// <param name="color">New background color.</param>
    protected virtual void SetBackColor(Color color)
    {
    }

    /// <summary>
    /// Sets the foreground color.
    /// </summary>
    /// <param name="color">New foreground color.</param>
    protected virtual void SetForeColor(Color color)
    {
    }

    /// <summary>
    /// Handles a font style that the next segment no longer uses.
    /// </summary>
    /// <param name="style">Font style concerned.</param>
    protected virtual void TurnOnFontStyle(FontStyle style)
    {
    }

    /// <summary>
    /// Handles a font style that the next segment starts to use.
    /// </summary>
    /// <param name="style">Font style concerned.</param>
    protected virtual void TurnOffFontStyle(FontStyle style)
    {
    }

    /// <summary>
    /// Ends a line.
    /// </summary>
    protected virtual void EndLine()
    {
    }

    /// <summary>
    /// Starts a line.
    /// </summary>
    protected virtual void BeginLine()
    {
    }

    /// <summary>
    /// Outputs a string.
    /// </summary>
    /// <param name="position">Position of the string within its line.</param>
    /// <param name="text">String to output.</param>
    protected virtual void WriteText(int position, string text)
    {
    }

    /// <summary>
    /// Reports the font style changes between the current and the new style.
    /// </summary>
    /// <param name="fontStyle">New font style.</param>
    protected virtual void ApplyFontStyle(FontStyle fontStyle)
    {
      // Styles present before but absent now; with 'added' below, bits in both the old and new
      // style produce no call. For example, going from Bold|Italic to Bold|Underline gives removed
      // Italic and added Underline.
      FontStyle removed = currentFontStyle & ~fontStyle;
      FontStyle added = fontStyle & ~currentFontStyle;
      // Removed styles are reported from Strikeout down to Bold, and added ones below from Bold up
      // to Strikeout, so closing and opening happen in mirror order.
      if ((removed & FontStyle.Strikeout) != 0)
        TurnOnFontStyle(FontStyle.Strikeout);
      if ((removed & FontStyle.Underline) != 0)
        TurnOnFontStyle(FontStyle.Underline);
      if ((removed & FontStyle.Italic) != 0)
        TurnOnFontStyle(FontStyle.Italic);
      if ((removed & FontStyle.Bold) != 0)
        TurnOnFontStyle(FontStyle.Bold);
      if ((added & FontStyle.Bold) != 0)
        TurnOffFontStyle(FontStyle.Bold);
      if ((added & FontStyle.Italic) != 0)
        TurnOffFontStyle(FontStyle.Italic);
      if ((added & FontStyle.Underline) != 0)
        TurnOffFontStyle(FontStyle.Underline);
      if ((added & FontStyle.Strikeout) != 0)
        TurnOffFontStyle(FontStyle.Strikeout);
    }

    /// <summary>
    /// Sets an appropriate font style and colors at the beginning
    /// of the segment specified.
    /// </summary>
    /// <param name="fontStyle">Font style.</param>
    /// <param name="fore">Foreground color. If Color.Empty value passed,
    /// the current foreground color is kept.</param>
    /// <param name="back">Background color. If Color.Empty value passed,
    /// the current background color is kept.</param>
    protected virtual void ApplyStyle(FontStyle fontStyle, Color fore, Color back)
    {
      // Color.Empty means "keep the current colour", so it never reaches SetForeColor and never
      // replaces currentForeColor.
      if (fore != currentForeColor)
      {
        if (fore != Color.Empty)
        {
          SetForeColor(fore);
          currentForeColor = fore;
        }
      }
      if (back != currentBackColor)
      {
        if (back != Color.Empty)
        {
          SetBackColor(back);
          currentBackColor = back;
        }
      }
      // The current style is updated only after ApplyFontStyle has compared it with the new one,
      // since the difference is computed from currentFontStyle.
      if (fontStyle != currentFontStyle)
      {
        ApplyFontStyle(fontStyle);
        currentFontStyle = fontStyle;
      }
    }

    /// <summary>
    /// Writes a segment of a line with its style.
    /// </summary>
    /// <param name="text">Line to process.</param>
    /// <param name="tokenIndex">Token of the segment.</param>
    /// <param name="startOffset">Index of the start position of
    /// the segment provided.</param>
    /// <param name="endOffset">Index of the end position of the segment
    /// provided.</param>
    protected virtual void WriteToken(string text,
      int tokenIndex, int startOffset, int endOffset)
    {
      CharFlags segmentStyle = CharFlags.None;
      // This only works when the document is a SyntaxEditor whose renderer is a TextRenderer;
      // otherwise a cast yields null and the next call fails.
      SyntaxEditor editor = document as SyntaxEditor;
      TextRenderer syntax = editor.GetRenderer() as TextRenderer;
      VelneNo.Syntax.SyntaxState token = syntax.GetSyntaxToken(tokenIndex, ref segmentStyle);

      FontStyle fontStyle;
      Color backcolor, forecolor;

      // A null token, such as the -1 passed for unhighlighted lines, falls back to the document's
      // own font style and colours.
      if (token != null)
      {
        fontStyle = syntax.AdjustFontStyle(token.FontStyle, segmentStyle);
        forecolor = syntax.AdjustForeColor(token.ForeColor, segmentStyle);
        if (token.BackColor != Color.Empty)
          backcolor = token.BackColor;
        else
          backcolor = document.BackColor;

      }
      else
      {
        fontStyle = syntax.AdjustFontStyle(document.Font.Style, segmentStyle);
        forecolor = syntax.AdjustForeColor(document.ForeColor, segmentStyle);
        backcolor = document.BackColor;
      }

      ApplyStyle(fontStyle, forecolor, backcolor);
      // endOffset is inclusive, so the length is end minus start plus one; a line of 5 characters
      // written with offsets 0 and 4 gives Substring(0, 5).
      WriteText(startOffset,
        text.Substring(startOffset, endOffset - startOffset + 1));
    }

    /// <summary>
    /// Outputs all the text taking into consideration highlighting etc.
    /// </summary>
    protected virtual void RenderLines()
    {
      // Parsing runs up to the last line before any output, so every line's token offsets are
      // filled before they are read.
      bool highlighting = (document.GetDocument().GetLexer() != null);
      if (highlighting && lines.GetParser() != null)
        lines.GetParser().ParseTo(lines.Count - 1);

      TextRenderer renderer = (document as SyntaxEditor).GetRenderer() as TextRenderer;
      // The flag is reset for each run because a renderer instance may be reused for another Write
      // call.
      this.atLineStart = true;

      for (int cnt = 0; cnt < lines.Count; ++cnt)
      {
        Line e = lines.GetLine(cnt);

        // Getting the line length in characters.
        int newLineLen = e.GetSymbols().Length;

        BeginLine();
        this.atLineStart = false;

        // Empty lines and documents without a lexer take the single-segment path, because
        // GetOffsets()[0] would not exist for an empty line.
        if (highlighting && e.GetSymbols() != string.Empty)
        {
          // Storing the first index
          int currentToken =
            e.GetOffsets()[0];
          int previousTokenIndex = currentToken;
          int lastIndex = 0;

          // Processing all the symbols from the line
          // checking tokens to be changed.
          for (int currentIndex = 1; currentIndex < newLineLen; ++currentIndex)
          {
            currentToken =
              e.GetOffsets()[currentIndex];

            // Checking if token changes.
            if ((currentToken != previousTokenIndex) &&
              (!renderer.SameTokenAt(
                previousTokenIndex, currentToken, true)))
            {
              // The segment ends at the character before the one that changed token, so
              // currentIndex - 1 is its inclusive end.
              WriteToken(e.GetSymbols(),
              previousTokenIndex, lastIndex, currentIndex - 1);

              previousTokenIndex = currentToken;
              lastIndex = currentIndex;
            }
          }

          // Appending the rest.
          if (lastIndex < newLineLen)
          {
            WriteToken(e.GetSymbols(),
            previousTokenIndex, lastIndex, newLineLen - 1);
          }
        }
        else
        {
          // For an empty line newLineLen - 1 is -1, so WriteToken takes Substring(0, 0) and writes
          // an empty string while still applying the default style.
          WriteToken(e.GetSymbols(), -1, 0, newLineLen - 1);
        }
        // New line handling.
        EndLine();
      }
    }

    /// <summary>
    /// Starts the writing process.
    /// </summary>
    /// <param name="document">Document to output.</param>
    /// <param name="lines">Lines of the document.</param>
    /// <param name="writer">Destination TextWriter.</param>
    public void Write(Document document, LineCollection lines, TextWriter writer)
    {
      // Document and lines must be stored before SetWriter and RenderLines, which read them;
      // OnRenderComplete runs only after all lines are written.
      this.document = document;
      this.lines = lines;
      SetWriter(writer);
      RenderLines();
      OnRenderComplete();
    }
  }
}
