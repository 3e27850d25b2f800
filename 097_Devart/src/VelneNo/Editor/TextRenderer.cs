using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using VelneNo.Syntax;
using VelneNo.Common;

namespace VelneNo.Editor
{
  /// <summary>
  /// Measures and draws the highlighted text.
  /// </summary>
  internal class TextRenderer : LayoutBase
  {
    /// <summary>
    /// Initializes a newly created TextRenderer instance.
    /// </summary>
    /// <param name="graphics">Graphics context used for output.</param>
    /// <param name="hostControl">Control that hosts the text.</param>
    public TextRenderer(GraphicsContext graphics, Control hostControl)
    {
      this.graphics = graphics;
      this.hostControl = hostControl;
      renderEventArgs = new RenderEventArgs();
      renderToken = default(RenderToken);
    }

    /// <summary>
    /// Measures a segment of a string that uses a single token.
    /// </summary>
    private int MeasureToken(string strLine,
    int tokenIndex, int startIndex, int endIndex, int availableWidth, out int width,
    bool respectWidth, bool logicalSpace)
    {
      CharFlags style = CharFlags.None;

      SyntaxState oToken = GetSyntaxToken(tokenIndex, ref style);
      width = 0;
      if (oToken != null && !isSyntaxSuppressed)
        graphics.FontStyle = AdjustFontStyle(oToken.FontStyle, style);
      else if (hostControl != null)
        graphics.FontStyle = AdjustFontStyle(hostControl.Font.Style, style);

      if (respectWidth)
        return graphics.FitString(strLine, startIndex, endIndex - startIndex + 1, availableWidth, out width, logicalSpace);
      return graphics.MeasureString(strLine, startIndex, endIndex - startIndex + 1);
    }

    /// <summary>
    /// Draws a segment of a string that uses a single token
    /// and returns its width.
    /// </summary>
    private int DrawToken(Point p, string s,
    int tokenIndex, int lineIndex, int startIndex, int endIndex)
    {
      CharFlags style = CharFlags.None;

      SyntaxState oToken = GetSyntaxToken(tokenIndex, ref style);
      if (isSyntaxSuppressed)
        oToken = null;
      string txt = startIndex == 0 && endIndex == -1 ? s : s.Substring(startIndex, endIndex - startIndex + 1);
      if (oToken != null)
      {
        graphics.FontStyle = AdjustFontStyle(oToken.FontStyle, style);
        graphics.ForeColor = AdjustForeColor(oToken.ForeColor, style);
        if (oToken.BackColor != Color.Empty)
          graphics.BackColor = oToken.BackColor;
        else if (hostControl != null)
          graphics.BackColor = hostControl.BackColor;
      }
      else if (hostControl != null)
      {
        graphics.FontStyle = AdjustFontStyle(hostControl.Font.Style, style);
        graphics.ForeColor = AdjustForeColor(hostControl.ForeColor, style);
        graphics.BackColor = hostControl.BackColor;
      }

      int width = graphics.GetStringWidth(txt);
      Rectangle r = new Rectangle(p.X, p.Y, width, graphics.LineHeight);
      RenderMode mode = RenderMode.Normal;

      // renderToken is a single reused instance, so handlers must copy any value they want to keep
      // after the event returns.
      renderToken.Clear();
      renderToken.Text = txt;
      renderToken.TokenIndex = (short)tokenIndex;
      renderToken.LineIndex = lineIndex;
      renderToken.Position = startIndex;
      // A handler that sets Handled replaces the default drawing, but the AfterDraw pass is raised
      // either way.
      if (!RaiseRenderEvent(graphics, r, RenderPass.Draw, mode, renderToken))
        graphics.DrawStringExt(txt, -1, r, true, false);

      RaiseRenderEvent(graphics, r, RenderPass.AfterDraw, mode, renderToken);

      return width;
    }

    /// <summary>
    /// Defined as virtual for the ability to be overriden.
    /// Gets the style of the token by the token ID.
    /// </summary>
    /// <param name="tokenIndex">ID of the token.</param>
    /// <param name="style">Character flags stored with the token ID.</param>
    /// <returns>SyntaxState instance.</returns>
    protected internal virtual SyntaxState GetSyntaxToken(int tokenIndex, ref CharFlags style)
    {
      // Negative indexes mean "no token"; callers pass -1 for plain text.
      if (tokenIndex < 0)
        return null;
      // The low byte of a token id selects the syntax state and the remaining bits carry
      // CharFlags. For example, id 0x0203 yields state index 3 and flags 0x02.
      byte index = (byte)tokenIndex;
      style = (CharFlags)(tokenIndex >> 8);
      // Index 0 is reserved for "no token", so list entries are looked up at index - 1, and an
      // index past the list also gives null.
      if (index == 0 || Syntax == null)
        return null;
      else
        return ((index > 0) && (index - 1 < Syntax.GetSyntaxManager().GetTokenList().Count)) ?
          Syntax.GetSyntaxManager().GetTokenList().GetToken(index - 1) : null;
    }

    /// <summary>
    /// Defined as virtual for the ability to be overriden.
    /// Gets the line string and offsets by the index.
    /// </summary>
    /// <param name="lineIndex">Index of the line.</param>
    /// <param name="strLine">String output.</param>
    /// <param name="tokenOffsets">Output array of offsets.</param>
    protected virtual void FillLine(int lineIndex,
    ref string strLine, ref short[] tokenOffsets)
    {
    }

    /// <summary>
    /// Defined as virtual for the ability to be overriden.
    /// Checks whether two sets of character flags are equal.
    /// </summary>
    /// <param name="styleIndex">Flags of the first token.</param>
    /// <param name="styleIndex2">Flags of the second token.</param>
    /// <returns>True if the flags are equal.</returns>
    protected virtual bool SameCharFlags(
      CharFlags styleIndex, CharFlags styleIndex2)
    {
      return (styleIndex == styleIndex2);
    }

    /// <summary>
    /// Defined as virtual for the ability to be overriden.
    /// Predicate term that defines whether the tokens considered 
    /// to be displayed as one span.
    /// </summary>
    /// <param name="token">Style of the first token.</param>
    /// <param name="token2">Style of the second token.</param>
    /// <param name="tokenIndex">Index of the first token.</param>
    /// <param name="tokenIndex2">Index of the second token.</param>
    /// <returns>True if the styles are the same or either token is
    /// a comment or a literal.</returns>
    protected virtual bool SameTextSpan(ElementStyle token,
      ElementStyle token2, int tokenIndex, int tokenIndex2)
    {
      // Reference equality covers both-null and same-instance. Otherwise, tokens are merged
      // whenever either side is a comment or a literal, whatever their colours are.
      if ((object)token == (object)token2)
        return true;

      CharFlags styleIndex = CharFlags.None;
      CharFlags styleIndex2 = CharFlags.None;

      GetSyntaxToken(tokenIndex, ref styleIndex);
      GetSyntaxToken(tokenIndex2, ref styleIndex2);

      return ((styleIndex & CharFlags.Comment) != 0) ||
             ((styleIndex & CharFlags.Literal) != 0) ||
             ((styleIndex2 & CharFlags.Comment) != 0) ||
             ((styleIndex2 & CharFlags.Literal) != 0);
    }

    /// <summary>
    /// Obtains the real font style based on the parent settings.
    /// </summary>
    /// <param name="fontStyle">Parent's font style.</param>
    /// <param name="styleIndex">Character flags for the token within.</param>
    /// <returns>A valid FontStyle.</returns>
    public virtual FontStyle AdjustFontStyle(FontStyle fontStyle, CharFlags styleIndex)
    {
      return fontStyle;
    }

    /// <summary>
    /// Obtains the real Color by the given one.
    /// </summary>
    /// <param name="color">A Color instance such as the owner's ForeColor.</param>
    /// <param name="styleIndex">Character flags for the token.</param>
    /// <returns>Color instance with the relavant style.</returns>
    public virtual Color AdjustForeColor(Color color, CharFlags styleIndex)
    {
      // While selecting, every token takes the host's foreground colour, so colour differences
      // between tokens stop mattering.
      if (isSelecting && hostControl != null)
        return hostControl.ForeColor;

      if (color == Color.Empty)
        return graphics.ForeColor;

       return color;
    }

    /// <summary>
    /// Obtains the real Color by the given one.
    /// </summary>
    /// <param name="color">A Color instance such as the owner's BackColor.</param>
    /// <param name="styleIndex">Character flags for the token within.</param>
    /// <returns>Color instance with the relevant style.</returns>
    public virtual Color AdjustBackColor(Color color, CharFlags styleIndex)
    {
      if (color == Color.Empty)
        return graphics.BackColor;
      else
        return color;
    }

    /// <summary>
    /// Checks whether two token IDs are displayed in the same way.
    /// </summary>
    /// <param name="tokenIndex">Index of the first token.</param>
    /// <param name="tokenIndex2">Index of the second token.</param> 
    /// <param name="preferStrict">Specifies whether the colors 
    /// should be compared as well.</param>
    /// <returns>True if the specified indexes treated equal.</returns>
    public bool SameTokenAt(int tokenIndex,
      int tokenIndex2, bool preferStrict)
    {
      CharFlags styleIndex = CharFlags.None;
      CharFlags styleIndex2 = CharFlags.None;

      SyntaxState token = GetSyntaxToken(tokenIndex, ref styleIndex);
      SyntaxState token2 = GetSyntaxToken(tokenIndex2, ref styleIndex2);
      if (isSyntaxSuppressed)
      {
        token = null;
        token2 = null;
      }

      // Flags must match. Then either both tokens are the same object (including both null), or
      // they share a font style and, when strict, also share colours. Colours are ignored during
      // selection, since AdjustForeColor overrides them then.
      return SameCharFlags(styleIndex, styleIndex2) && ((object)token == (object)token2 ||
        token != null && token2 != null && token.FontStyle == token2.FontStyle &&
        (!preferStrict || isSelecting ||
        token.ForeColor == token2.ForeColor && token.BackColor == token2.BackColor));
    }

    /// <summary>
    /// Draws a range of lines.
    /// </summary>
    /// <param name="context">Graphics context to use.</param>
    /// <param name="first">Index of the first line.</param>
    /// <param name="last">Index after the last line.</param>
    /// <param name="p">Start point.</param>
    /// <param name="rect">Bounds to draw within.</param>
    /// <param name="stopAtBottom">True to stop when a line ends exactly
    /// at the bottom.</param>
    public virtual void DrawLines(GraphicsContext context, int first, int last,
      Point p, Rectangle rect, bool stopAtBottom)
    {
      int lineHeight = context.LineHeight;
      for (int lineIndex = first; lineIndex < last; lineIndex++)
      {
        DrawLine(lineIndex, p, rect);
        p.Y += lineHeight;
        // A line that passes the bottom edge ends the loop. One ending exactly on the edge stops
        // the loop only when stopAtBottom is set; otherwise the next line is tried and that break
        // catches it.
        if (p.Y > rect.Bottom)
          break;
        if (p.Y == rect.Bottom)
        {
          if (stopAtBottom)
            return;
        }
      }
    }

    /// <summary>
    /// Draws a single line.
    /// </summary>
    /// <param name="lineIndex">Index of the line.</param>
    /// <param name="p">Start point.</param>
    /// <param name="rect">Bounds to draw within.</param>
    public virtual void DrawLine(int lineIndex, Point p, Rectangle rect)
    {
      string str = string.Empty; short[] tokenOffsets = null;
      FillLine(lineIndex, ref str, ref tokenOffsets);
      DrawSegments(lineIndex, str, tokenOffsets, p, rect);
    }

    /// <summary>
    /// Draws the segments of a line, one per token span.
    /// </summary>
    /// <param name="lineIndex">Index of the line.</param>
    /// <param name="s">Line text.</param>
    /// <param name="tokenOffsets">Tokens of the characters.</param>
    /// <param name="p">Start point.</param>
    /// <param name="rect">Bounds to draw within.</param>
    public virtual void DrawSegments(int lineIndex, string s, short[] tokenOffsets,
      Point p, Rectangle rect)
    {
      int right = rect.Right;
      int len = s.Length;
      if (s != string.Empty)
      {
        // Offsets are read as ushort so that token ids with high flag bits, stored in a short, do
        // not turn negative and get taken as "no token" by GetSyntaxToken.
        int itemIndex = (ushort)tokenOffsets[0];
        int tokenIndex = itemIndex;
        int lastIndex = 0;
        for (int currentIndex = 1; currentIndex < len; ++currentIndex)
        {
          itemIndex = (ushort)tokenOffsets[currentIndex];
          if (!SameTokenAt(tokenIndex, itemIndex, true))
          {
            p.X += DrawToken(p, s, tokenIndex, lineIndex, lastIndex, currentIndex - 1);
            // Drawing stops once the pen passes the right edge of rect, so text beyond the visible
            // width is never measured or drawn.
            if (p.X >= right)
              break;
            tokenIndex = itemIndex;
            lastIndex = currentIndex;
          }
        }
        // The last span runs to the end of the line, because the loop only flushes a segment when
        // the token changes.
        if (lastIndex < len && p.X < right)
          p.X += DrawToken(p, s, tokenIndex, lineIndex, lastIndex, len - 1);
      }
    }

    /// <summary>
    /// Measures a segment. The segment format depends
    /// on the parent's settings.
    /// </summary>
    /// <param name="s">String to process.</param>
    /// <param name="tokenOffsets">Array of offsets for the tokens.
    /// May be null.</param>
    /// <param name="startIndex">Index of the first character.</param>
    /// <param name="count">Number of characters, or a negative value
    /// for the rest of the string.</param>
    /// <param name="availableWidth">Available pixels.</param>
    /// <param name="tappedWidth">Number of characters that fit.</param>
    /// <param name="respectWidth">True if available pixels should
    /// be respected.</param>
    /// <param name="fillRest">True if the remaining available width
    /// should be filled with spaces.</param>
    /// <param name="logicalSpace">Passed on to the graphics context
    /// when fitting the text.</param>
    /// <returns>Total number of pixels processed.</returns>
    public virtual int MeasureTextSpan(string s, short[] tokenOffsets,
      int startIndex, int count, int availableWidth, out int tappedWidth,
      bool respectWidth, bool fillRest, bool logicalSpace)
    {
      tappedWidth = 0;
      if (respectWidth)
      {
        // int.MaxValue for the width or the count acts as an "unbounded" marker and returns
        // immediately without measuring.
        if (availableWidth == int.MaxValue)
        {
          tappedWidth = int.MaxValue;
          return int.MaxValue;
        }
        else if (count == int.MaxValue)
          return int.MaxValue;
      }
      else if (count == int.MaxValue)
        return int.MaxValue;

      // An empty string measures as padding only: count spaces when unbounded, or as many spaces
      // as fit into availableWidth when bounded.
      if (s == string.Empty)
      {
        if (!respectWidth)
        return graphics.DrawSpaces(' ', count);
        else
          return graphics.DrawSpaces(' ', availableWidth, out tappedWidth);
      }


      int finalWidth = 0;
      int calculatedWidth = 0;
      // A negative count means "rest of the string". Otherwise the count is clipped to the
      // characters left, and the excess (count minus len) is padded with spaces further down.
      int len = count < 0 ? s.Length - startIndex :
        Math.Min(count, s.Length - startIndex);

      // Without a syntax, or for right-to-left text, the string is measured as a whole with no
      // per-token font changes. Note that this path measures from index 0, not from startIndex.
      if (Syntax == null || graphics.RightToLeft)
      {
        if (!respectWidth)
        {
          if (len >= 0)
            finalWidth = graphics.MeasureString(s, 0, len);
          else
            finalWidth = graphics.GetStringWidth(s);
          if (count > len)
            finalWidth += graphics.DrawSpaces(' ', count - len);
          return finalWidth;
        }
        finalWidth = graphics.FitString(
          s, availableWidth, out tappedWidth, logicalSpace);
      }
      else
      {
        int itemIndex = (ushort)tokenOffsets[len > 0 ? startIndex : 0];
        int tokenIndex = itemIndex;
        int lastIndex = startIndex;
        for (int currentIndex = startIndex + 1; currentIndex < startIndex + len; ++currentIndex)
        {
          itemIndex = (ushort)tokenOffsets[currentIndex];
          // The cheap index comparison avoids calling SameTokenAt for runs of identical ids. The
          // comparison here is non-strict, since colour does not affect width.
          if (itemIndex != tokenIndex)
          {
            if (!SameTokenAt(tokenIndex, itemIndex, false))
            {
              finalWidth += MeasureToken(s, tokenIndex, lastIndex,
                currentIndex - 1, availableWidth - finalWidth,
                out calculatedWidth, respectWidth, logicalSpace);

              tappedWidth += calculatedWidth;
              tokenIndex = itemIndex;

              if (respectWidth)
              {
                // Stop when the pixel budget is exceeded or when fewer characters fitted than the
                // segment held. Setting availableWidth to -1 marks the overflow and suppresses the
                // final segment and the fill below.
                if ((availableWidth < finalWidth) ||
                  (calculatedWidth < (currentIndex - lastIndex)))
                {
                  availableWidth = -1;
                  break;
                }
              }
              lastIndex = currentIndex;
            }
          }
        }
        if (lastIndex < startIndex + len)
        {
          // In bounded mode the last segment is measured only while pixels remain; unbounded mode
          // always measures it.
          if (
          (respectWidth && (availableWidth > finalWidth))
          || !respectWidth
          )
          {
            finalWidth += MeasureToken(s, tokenIndex, lastIndex, startIndex + len - 1,
              availableWidth - finalWidth, out calculatedWidth, respectWidth, logicalSpace);
            tappedWidth += calculatedWidth;

            if (respectWidth && (calculatedWidth < (startIndex + len - lastIndex)))
              availableWidth = -1;
          }
        }


        // Padding past the end of the text is measured in the font of the last token, so trailing
        // spaces match the preceding style.
        if (!respectWidth && count > len)
        {
          CharFlags styleIndex = CharFlags.None;
          SyntaxState token = GetSyntaxToken(tokenIndex, ref styleIndex);
          if (token != null)
          {
            graphics.FontStyle = AdjustFontStyle(token.FontStyle, styleIndex);
            finalWidth += graphics.DrawSpaces(' ', count - len);
          }
          else
          {
            if (hostControl != null)
              graphics.FontStyle = AdjustFontStyle(hostControl.Font.Style, styleIndex);
            finalWidth += graphics.DrawSpaces(' ', count - len);
          }
        }

      }

      if (respectWidth)
      {
        // Filling the rest pads with spaces up to availableWidth; it never runs after an overflow,
        // because availableWidth was set to -1.
        if (fillRest && (availableWidth > finalWidth))
        {
          finalWidth += graphics.DrawSpaces(' ', availableWidth - finalWidth, out calculatedWidth);
          tappedWidth += calculatedWidth;
        }
      }
      return finalWidth;
    }

    /// <summary>
    /// Measures a segment, filling the rest of the available width.
    /// </summary>
    /// <param name="s">String to process.</param>
    /// <param name="tokenOffsets">Array of offsets for the tokens.</param>
    /// <param name="startIndex">Index of the first character.</param>
    /// <param name="count">Number of characters.</param>
    /// <param name="availableWidth">Available pixels.</param>
    /// <param name="tappedWidth">Number of characters that fit.</param>
    /// <param name="respectWidth">True if available pixels should
    /// be respected.</param>
    /// <returns>Number of pixels processed.</returns>
    public virtual int MeasureText(string s, short[] tokenOffsets,
      int startIndex, int count, int availableWidth, out int tappedWidth,
      bool respectWidth)
    {
      return MeasureTextSpan(s, tokenOffsets, startIndex, count, availableWidth,
        out tappedWidth, respectWidth, true, true);
    }

    /// <summary>
    /// Calculates the width of a segment of a line.
    /// </summary>
    /// <param name="lineIndex">Index of the line.</param>
    /// <param name="startIndex">Index of the first character.</param>
    /// <param name="count">Number of characters.</param>
    /// <returns>Number of pixels processed.</returns>
    public virtual int MeasureLine(int lineIndex, int startIndex, int count)
    {
      string s = string.Empty;
      short[] tokenOffsets = null;
      FillLine(lineIndex, ref s, ref tokenOffsets);
      int interm;
      // A width of -1 with respectWidth false means "measure everything"; the fitted character
      // count is discarded.
      return MeasureText(s, tokenOffsets, startIndex, count, -1,
        out interm, false);
    }

    /// <summary>
    /// Measures a segment of a line within the available width.
    /// </summary>
    /// <param name="lineIndex">Index of the line.</param>
    /// <param name="startIndex">Index of the first character.</param>
    /// <param name="count">Number of characters.</param>
    /// <param name="availableWidth">Available pixels.</param>
    /// <param name="tappedWidth">Number of characters that fit.</param>
    /// <param name="logicalSpace">Passed on to the graphics context
    /// when fitting the text.</param>
    /// <returns>Number of pixels processed.</returns>
    public virtual int MeasureLineSpan(int lineIndex,
      int startIndex, int count, int availableWidth, out int tappedWidth,
      bool logicalSpace)
    {
      string str = string.Empty; short[] tokenOffsets = null;
      FillLine(lineIndex, ref str, ref tokenOffsets);

      return MeasureTextSpan(str, tokenOffsets, startIndex, count,
        availableWidth, out tappedWidth, true, true, logicalSpace);
    }

    /// <summary>
    /// Calculates the width of a segment and returns it.
    /// </summary>
    /// <param name="s">String to process.</param>
    /// <param name="tokenOffsets">Array of offsets for the tokens.
    /// May be null.</param>
    /// <param name="startIndex">Index of the first character.</param>
    /// <param name="count">Number of characters.</param>
    /// <returns>Number of pixels processed.</returns>
    public virtual int MeasureTextWidth(string s, short[] tokenOffsets,
      int startIndex, int count)
    {
      int interm;
      return MeasureText(s, tokenOffsets, startIndex, count, -1,
        out interm, false);
    }

    /// <summary>
    /// Raises the Rendering event.
    /// </summary>
    /// <returns>True if a handler has drawn the token itself.</returns>
    public virtual bool RaiseRenderEvent(GraphicsContext context, Rectangle rect,
      RenderPass pass, RenderMode mode, RenderToken token)
    {
      if (Rendering != null)
      {
        renderEventArgs.Pass = pass;
        renderEventArgs.Mode = mode;
        renderEventArgs.Token = token;
        renderEventArgs.Graphics = context;
        renderEventArgs.Rect = rect;
        // Handled is reset before every raise, so a handler's answer from a previous token never
        // carries over.
        renderEventArgs.Handled = false;
        Rendering(this, renderEventArgs);
        return renderEventArgs.Handled;
      }
      return false;
    }

    public virtual IDocument Syntax
    {
      get
      {
        return syntax;
      }
      set
      {
        syntax = value;
      }
    }

    public virtual void DisableSelection()
    {
      IsSelecting = false;
    }

    public virtual void DisableSyntaxSuppression()
    {
      IsSyntaxSuppressed = false;
    }

    public virtual bool IsSelecting
    {
      get
      {
        return isSelecting;
      }
      set
      {
        isSelecting = value;
      }
    }

    public virtual bool IsSyntaxSuppressed
    {
      get
      {
        return isSyntaxSuppressed;
      }
      set
      {
        isSyntaxSuppressed = value;
      }
    }

    public event RenderEventHandler Rendering;

    private bool isSelecting;
    private bool isSyntaxSuppressed;
    private IDocument syntax;
    protected Control hostControl;
    protected RenderEventArgs renderEventArgs;
    protected RenderToken renderToken;
    protected GraphicsContext graphics;
  }
}
