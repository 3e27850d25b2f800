/*
 * Draws and measures lines of styled text on a Canvas by splitting each line into runs of
 * characters whose style codes match. A style code's low byte is a 1-based index into the syntax
 * definition's entry list, with 0 meaning none, and the bits above it form a TokenKind. Drawing
 * flows through DrawLines, DrawLine, GetLineText, DrawLineRuns and DrawRun, which raises Drawing
 * before and after each run. Measuring flows through LayoutText and MeasureRun. SyntaxDisabled
 * makes entries ignored, falling back to the host control's font and colors.
 */
using System;
using System.Collections.Generic;
using VelneNo.Syntax;
using VelneNo.Common;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace VelneNo.Editor
{
  /// <summary>
  /// Subclasses supply line text and per-character style codes by overriding GetLineText, whose
  /// base version leaves both as the callers initialised them.
  /// </summary>
  internal class SyntaxRenderer : RendererBase
  {
    #region Constructors and destructors

    /// <summary>
    /// The control may be null, and fallbacks to its font and colors are then skipped. The single
    /// EditorEventArgs and ParseState made here are reused and overwritten by every Drawing event.
    /// </summary>
    public SyntaxRenderer(Canvas canvas, Control control)
    {
      graphics = canvas;
      hostControl = control;
      drawArgs = new EditorEventArgs();
      drawState = new ParseState();
    }
    #endregion

    #region Non-Public Methods

    /// <summary>
    /// Chooses the font style the same way DrawRun does, then measures characters start to end
    /// inclusive with graphics.oo when fitting into width, which also yields count, or with
    /// graphics.ol otherwise.
    /// </summary>
    private int MeasureRun(string text, int style, int start, int end, int width, out int count, bool measureWidth, bool exact)
    {
      TokenKind t_il = TokenKind.Plain;
      IEntry t_hl = GetSyntaxAt(style, ref t_il);
      count = 0;
      if (t_hl != null && !m_SyntaxDisabled)
        graphics.x(AdjustFontStyle(t_hl.a1z(), t_il));
      else
      if (hostControl != null)
        graphics.x(AdjustFontStyle(hostControl.Font.Style, t_il));

      if (measureWidth)
        return graphics.oo(text, start, end - start + 1, width, out count, exact);
      else
        return graphics.ol(text, start, end - start + 1);
    }

    /// <summary>
    /// Passes the entry's adjusted font style, fore color and back color to the canvas. If the
    /// entry's back color is Empty, the control's BackColor is used instead. With no entry and no
    /// control, nothing is passed.
    /// </summary>
    private int DrawRun(Point point, string text, int style, int line, int start, int end)
    {
      TokenKind t_il = TokenKind.Plain;
      IEntry t_hl = GetSyntaxAt(style, ref t_il);

      if (m_SyntaxDisabled == true)
        t_hl = null;

      // start 0 with end -1 means the whole text. Otherwise end is inclusive, so start 2 and end 4
      // take three characters.
      string t_st = (start == 0 && end == -1) ? text : text.Substring(start, end - start + 1);

      if (t_hl != null)
      {        
        graphics.x(AdjustFontStyle(t_hl.a1z(), t_il));
        graphics.ad(AdjustForeColor(t_hl.a1v(), t_il));
        if (t_hl.a1x() != Color.Empty)
          graphics.z(t_hl.a1x());
        else
        if (hostControl != null)
          graphics.z(hostControl.BackColor);
      }
      else
      if (hostControl != null)
      {
        graphics.x(AdjustFontStyle(hostControl.Font.Style, t_il));
        graphics.ad(AdjustForeColor(hostControl.ForeColor, t_il));
        graphics.z(hostControl.BackColor);
      }        
      // The graphics.ok value for the run text becomes both the rectangle width and the return
      // value that DrawLineRuns adds to X.
      int t_in = graphics.ok(t_st);
      Rectangle t_tl = new Rectangle(point.X, point.Y, t_in, graphics.ak());

      DrawFlags t_tk = DrawFlags.Outline;
      drawState.Reset();
      drawState.Text = t_st;
      drawState.Index = (short)style;
      drawState.EndOffset = line;
      drawState.StartOffset = start;

      // A handler that sets Handled in the Begin2 phase replaces the default graphics.ph call.
      // End2 is raised either way.
      if (!RaiseDrawing(graphics, t_tl, DrawPhase.Begin2, t_tk, drawState))
        graphics.ph(t_st, -1, t_tl, true, false);

      RaiseDrawing(graphics, t_tl, DrawPhase.End2, t_tk, drawState);
      return t_in;
    }

    /// <summary>
    /// A negative style returns null and leaves kind unchanged. Otherwise kind is set from the bits
    /// above the low byte, even when null is returned. For example, style 0x0203 gives kind 2 and
    /// entry index 3 - 1 = 2. A low byte of 0, a missing definition, or an index past the list
    /// count also return null.
    /// </summary>
    protected internal virtual IEntry GetSyntaxAt(int style, ref TokenKind kind)
    {
      if (style < 0)
        return null;

      byte t_iA = (byte)style;
      kind = (TokenKind)(style >> 8);
      if (t_iA == 0 || Definition == null)
        return null;
      if (t_iA <= 0 || t_iA - 1 >= Definition.b7().a4c().Count)
        return null;
      return Definition.b7().a4c().a3i(t_iA - 1);
    }

    /// <summary>
    /// The base version does nothing, so an unoverridden DrawLine draws nothing and measuring
    /// treats the line as empty.
    /// </summary>
    protected virtual void GetLineText(int line, ref string text, ref short[] styles)
    {
    }

    protected virtual bool AreStylesEqual(TokenKind first, TokenKind second)
    {
      return first == second;
    }

    /// <summary>
    /// The same instance always shares a span. Otherwise the result is true exactly when either
    /// style's kind carries Selected2 or Error2.
    /// </summary>
    protected virtual bool CanShareSpan(StyleColorEditor first, StyleColorEditor second, int firstStyle, int secondStyle)
    {
      if (ReferenceEquals(first, second))
        return true;

      TokenKind t_il = TokenKind.Plain;
      TokenKind t_ilB = TokenKind.Plain;
      GetSyntaxAt(firstStyle, ref t_il);
      GetSyntaxAt(secondStyle, ref t_ilB);

      if ((t_il & TokenKind.Selected2) == 0 && (t_il & TokenKind.Error2) == 0 && (t_ilB & TokenKind.Selected2) == 0)
        return ((t_ilB & TokenKind.Error2) != 0);

      return true;
    }

    public virtual FontStyle AdjustFontStyle(FontStyle style, TokenKind kind)
    {
      return style;
    }

    /// <summary>
    /// The control's fore color overrides everything when UseControlForeColor is set and a control
    /// exists. An Empty color falls back to graphics.ac().
    /// </summary>
    public virtual Color AdjustForeColor(Color color, TokenKind kind)
    {
      if (m_UseControlForeColor && hostControl != null)
        return hostControl.ForeColor;
      else
      
      if (color != Color.Empty)
        return color;
      else
        return graphics.ac();
    }

    /// <summary>
    /// Unlike AdjustForeColor, this ignores UseControlForeColor and the kind, and falls back to
    /// graphics.y() for Empty.
    /// </summary>
    public virtual Color AdjustBackColor(Color color, TokenKind kind)
    {
      if (color != Color.Empty)
        return color;
      else
        return graphics.y();
    }

    /// <summary>
    /// Two styles match only when their kinds are equal and their entries share a font style. When
    /// compareColors is set, their back colors must also match, and their fore colors too unless
    /// the control's fore color overrides them. An entry against null never matches; two nulls always do.
    /// </summary>
    public bool IsSameStyle(int firstStyle, int secondStyle, bool compareColors)
    {
      TokenKind t_ilA = TokenKind.Plain;
      TokenKind t_ilB = TokenKind.Plain;
      IEntry t_hlA = GetSyntaxAt(firstStyle, ref t_ilA);
      IEntry t_hlB = GetSyntaxAt(secondStyle, ref t_ilB);

      // With syntax disabled, both entries become null, so only the kinds decide.
      if (m_SyntaxDisabled == true)
      {
        t_hlA = null;
        t_hlB = null;
      }

      if (AreStylesEqual(t_ilA, t_ilB))
      {
        if (t_hlA != t_hlB)
        {
          if (t_hlA != null && t_hlB != null && t_hlA.a1z() == t_hlB.a1z())
            if (compareColors)
              return (m_UseControlForeColor || t_hlA.a1v() == t_hlB.a1v()) && t_hlA.a1x() == t_hlB.a1x();
            else
              return true;
          else
            return false;
        }
        else
          return true;
      }
      else
        return false;
    }

    /// <summary>
    /// Draws lines first through last - 1, stepping Y by canvas.ak(). With Bottom 100, a step of 20
    /// and Y starting at 40, lines are drawn at 40, 60 and 80. Y then reaches 100, so the loop
    /// stops if stopAtBottom; otherwise it draws at 100 and stops once Y is 120.
    /// </summary>
    public virtual void DrawLines(Canvas canvas, int first, int last, Point point, Rectangle rect, bool stopAtBottom)
    {
      int t_tl = canvas.ak();

      for (int t_iA = first; t_iA < last; t_iA++)
      {
        DrawLine(t_iA, point, rect);
        point.Y += t_tl;
        if (point.Y > rect.Bottom)
          break;

        if (point.Y == rect.Bottom)
          if (stopAtBottom)
            break;
      }
    }

    public virtual void DrawLine(int line, Point point, Rectangle rect)
    {
      string t_st = string.Empty;
      short[] chrIndex = null;

      GetLineText(line, ref t_st, ref chrIndex);
      DrawLineRuns(line, t_st, chrIndex, point, rect);
    }

    /// <summary>
    /// Requires at least one style per character. Consecutive characters join a run until
    /// IsSameStyle, with colors compared, fails. For example, styles [1,1,2] draw characters 0–1
    /// with style 1, then character 2 with style 2.
    /// </summary>
    public virtual void DrawLineRuns(int line, string text, short[] styles, Point point, Rectangle rect)
    {
      int t_in = rect.Right;
      int t_il = text.Length;
      if (text != string.Empty)
      {
        // Codes are read as unsigned, so a negative short becomes a value above 32767 rather than
        // a negative style.
        int t_iA = (ushort)styles[0];
        int t_iB = t_iA;
        int t_iC = 0;
        for (int t_iD = 1; t_iD < t_il; t_iD++)
        {
          t_iA = (ushort)styles[t_iD];
          if (!IsSameStyle(t_iB, t_iA, true))
          {
            point.X += DrawRun(point, text, t_iB, line, t_iC, t_iD - 1);

            // Drawing stops once X reaches the right edge, and the remaining text, including the
            // final run, is skipped.
            if (point.X >= t_in)
              break;

            t_iB = t_iA;
            t_iC = t_iD;
          }
        }

        if (t_iC < t_il && point.X < t_in)
          point.X += DrawRun(point, text, t_iB, line, t_iC, t_il - 1);
      }
    }

    /// <summary>
    /// Returns the width of a character range and, when measureWidth is set, puts in count how many
    /// characters fit into width.
    /// </summary>
    public virtual int LayoutText(string text, short[] styles, int start, int length, int width, out int count, bool measureWidth, bool fillRest, bool exact)
    {
      count = 0;

      // An unlimited width while measuring, or an unlimited length, short-circuits to
      // int.MaxValue.
      if (measureWidth && width == int.MaxValue)
      {
        count = int.MaxValue;
        return int.MaxValue;
      }

      if (length == int.MaxValue)
        return int.MaxValue;

      if (text == string.Empty)
        if (!measureWidth)
          return graphics.op(' ', length);
        else
          return graphics.oq(' ', width, out count);

      int t_in = 0;
      int t_il = 0;
      // A negative length means the rest of the text; otherwise the length is capped at it. For
      // "abcdef" with start 2, lengths -1 and 10 both give 4, and length 10 also pads 6 spaces
      // when not measuring.
      int t_ilen = length < 0 ? text.Length - start : Math.Min(length, text.Length - start);

      // Without a definition, or when graphics.ai() is true, the range is measured as one run and
      // styles are ignored.
      if (Definition == null || graphics.ai())
      {
        if (!measureWidth)
        {
          if (t_ilen >= 0)
            t_in = graphics.ol(text, start, t_ilen);
          else
            t_in = graphics.ok(text);
          if (length > t_ilen)
            t_in += graphics.op(' ', length - t_ilen);
          return t_in;
        }
        else
        {
          if (t_ilen >= 0)
            t_in = graphics.oo(text, start, t_ilen, width, out count, exact);
          else
            t_in = graphics.om(text, width, out count, exact);
        }
      }
      else
      {
        // For an empty range, styles[0] only seeds the loop, which then does nothing.
        int t_iA = (ushort)styles[t_ilen > 0 ? start : 0];
        int t_iB = t_iA;
        int t_iC = start;
        for (int t_iD = start + 1; t_iD < start + t_ilen; t_iD++)
        {
          t_iA = (ushort)styles[t_iD];          
          // Colors are not compared here, only kinds and font styles.
          if (t_iA != t_iB && !IsSameStyle(t_iB, t_iA, false))
          {
            t_in += MeasureRun(text, t_iB, t_iC, t_iD - 1, width - t_in, out t_il, measureWidth, exact);
            count = count + t_il;
            t_iB = t_iA;
            // Measuring stops at the first run that overflows the width or fits fewer characters
            // than it holds. Setting width to -1 then blocks the trailing run and the fillRest
            // padding below.
            if (measureWidth)
              if (width < t_in || t_il < t_iD - t_iC)
              {
                width = -1;
                break;
              }

            t_iC = t_iD;
          }
        }

        if (t_iC < start + t_ilen)
          if ((measureWidth && width > t_in) || !measureWidth)
          {
            t_in += MeasureRun(text, t_iB, t_iC, start + t_ilen - 1, width - t_in, out t_il, measureWidth, exact);
            count = count + t_il;
            if (measureWidth)
              if (t_il < start + t_ilen - t_iC)
                width = -1;
          }

        // Positions beyond the text are measured as spaces after the last run's adjusted font
        // style is passed to graphics.x.
        if (!measureWidth)
          if (length > t_ilen)
          {
            TokenKind t_ilA = TokenKind.Plain;
            IEntry t_hlB = GetSyntaxAt(t_iB, ref t_ilA);
            if (t_hlB != null && !m_SyntaxDisabled)
            {
              graphics.x(AdjustFontStyle(t_hlB.a1z(), t_ilA));
              t_in += graphics.op(' ', length - t_ilen);
            }
            else
            {
              if (hostControl != null)
                graphics.x(AdjustFontStyle(hostControl.Font.Style, t_ilA));
              t_in += graphics.op(' ', length - t_ilen);
            }
          }
      }
      
      // fillRest measures the unused width with graphics.oq(' ', ...) and adds the count it
      // returns.
      if (measureWidth)
      {
        if (fillRest && width > t_in)
        {
          t_in += graphics.oq(' ', width - t_in, out t_il);
          count = count + t_il;
        }
      }
      return t_in;
    }

    /// <summary>
    /// Calls LayoutText with fillRest and exact both fixed to true.
    /// </summary>
    public virtual int MeasureText(string text, short[] styles, int start, int length, int width, out int count, bool measureWidth)
    {
      return LayoutText(text, styles, start, length, width, out count, measureWidth, true, true);
    }

    /// <summary>
    /// Width -1 with measuring off returns just the width of the requested range.
    /// </summary>
    public virtual int MeasureLine(int line, int start, int length)
    {
      string t_st = string.Empty;
      short[] chrIndex = null;

      GetLineText(line, ref t_st, ref chrIndex);
      int t_U2;
      return MeasureText(t_st, chrIndex, start, length, -1, out t_U2, false);
    }

    public virtual int LayoutLine(int line, int start, int length, int width, out int count, bool exact)
    {
      string t_st = string.Empty;
      short[] chrIndex = null;

      GetLineText(line, ref t_st, ref chrIndex);
      return LayoutText(t_st, chrIndex, start, length, width, out count, true, true, exact);
    }

    public virtual int MeasureWidth(string text, short[] styles, int start, int length)
    {
      int t_U2;
      return MeasureText(text, styles, start, length, -1, out t_U2, false);
    }

    /// <summary>
    /// Without subscribers, this returns false, so the caller draws by default. Otherwise it
    /// refills the shared args, resets Handled, and returns what the handlers left in it.
    /// </summary>
    public virtual bool RaiseDrawing(Canvas canvas, Rectangle rect, DrawPhase phase, DrawFlags flags, ParseState state)
    {
      if (m_Drawing != null)
      {
        drawArgs.Document = phase;
        drawArgs.View = flags;
        drawArgs.State = state;
        drawArgs.Workspace = canvas;
        drawArgs.Bounds = rect;
        drawArgs.Handled = false;
        m_Drawing(this, drawArgs);
        return drawArgs.Handled;
      }
      return false;
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Goes through the virtual property so that overrides see the change.
    /// </summary>
    public virtual void ResetControlColor()
    {
      UseControlForeColor = false;
    }

    public virtual void EnableSyntax()
    {
      SyntaxDisabled = false;
    }
    #endregion

    #region Properties

    public virtual SyntaxDefinition Definition
    {
      get
      {
        return m_Definition;
      }

      set
      {
        m_Definition = value;
      }
    }

    public virtual bool UseControlForeColor
    {
      get
      {
        return m_UseControlForeColor;
      }

      set
      {
        m_UseControlForeColor = value;
      }
    }

    public virtual bool SyntaxDisabled
    {
      get
      {
        return m_SyntaxDisabled;
      }

      set
      {
        m_SyntaxDisabled = value;
      }
    }
    #endregion

    #region Events

    /// <summary>
    /// Add and remove are synchronized on the instance, so concurrent subscriptions don't lose each
    /// other's delegates.
    /// </summary>
    public event DrawEventHandler Drawing
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        m_Drawing = (DrawEventHandler)System.Delegate.Combine(m_Drawing, value);
      }

      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        m_Drawing = (DrawEventHandler)System.Delegate.Remove(m_Drawing, value);
      }
    }
    #endregion

    #region Fields

    /// <summary>
    /// When true, AdjustForeColor returns the control's fore color and IsSameStyle skips comparing
    /// fore colors.
    /// </summary>
    private bool m_UseControlForeColor;

    /// <summary>
    /// When true, syntax entries are ignored for drawing, measuring and style comparison.
    /// </summary>
    private bool m_SyntaxDisabled;

    private SyntaxDefinition m_Definition;

    protected Control hostControl;

    protected EditorEventArgs drawArgs;

    protected ParseState drawState;

    protected Canvas graphics;

    private DrawEventHandler m_Drawing;
    #endregion
  }
}
