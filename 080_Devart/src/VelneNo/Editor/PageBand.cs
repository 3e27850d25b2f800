/*
 * Holds one printed header or footer band: left, center and right text, font, color, offset,
 * visibility and page mirroring. Setters call NotifyChanged only on a real change, and BeginUpdate
 * and EndUpdate nest a counter so that a batch such as CopyFrom ends in one notification to the
 * owning PageItem. Draw lets the host SyntaxEditor paint decorations first and, unless that call
 * returns true, writes the three strings after ExpandTokens has replaced their tokens.
 */
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using VelneNo.Common;

namespace VelneNo.Editor
{
  internal partial class PageBand : HeaderFooterInfo
  {
    private string leftText = string.Empty;
    private string rightText = string.Empty;
    private string centerText = string.Empty;
    private Font font;
    private Point offset;
    private bool visible = true;
    private Regex tokenPattern;
    private PageItem pageItem;
    private Color textColor;
    private bool mirrorPages;
    private int updateCount;

    public PageBand()
    {
      // These defaults, a 10-point monospace font, LightLineColor and offset (24, 8), are the same
      // values the Reset and HasCustom methods use, so they must change together.
      this.font = new Font(FontFamily.GenericMonospace, 10f, Defaults.RegularStyle);
      this.textColor = Defaults.LightLineColor;
      this.offset = new Point(24, 8);
    }

    public PageBand(PageItem pageItem)
      : this()
    {
      this.pageItem = pageItem;
    }

    ~PageBand()
    {
      this.font.Dispose();
    }

    private PrintPreviewPageList GetPageList()
    {
      if (this.pageItem == null)
        return (PrintPreviewPageList) null;
      else
        return ((PageView) this.pageItem).Document;
    }

    public string ExpandTokens(string text, int pageIndex, int pageCount)
    {
      MatchCollection matchCollection = this.TokenPattern.Matches(text);
      // Matches are replaced from last to first, so a replacement of a different length never
      // moves a match not yet handled; for matches at 5 and 20, the one at 20 goes first.
      for (int index = matchCollection.Count - 1; index >= 0; --index)
      {
        Match match = matchCollection[index];
        if (match.Success)
        {
          string str = text.Substring(match.Index, match.Length);
          // The page number is one-based, so pageIndex 0 yields "1".
          if (string.Compare(str, Defaults.PagePlaceholder) == 0)
            str = (pageIndex + 1).ToString();
          if (string.Compare(str, Defaults.PagesPlaceholder) == 0)
            str = pageCount.ToString();
          if (string.Compare(str, Defaults.DatePlaceholder) == 0)
            str = DateTime.Now.ToLongDateString();
          if (string.Compare(str, Defaults.TimePlaceholder) == 0)
            str = DateTime.Now.ToLongTimeString();
          // The else pairs only with the user-name test, so every other match, including one just
          // replaced above, goes by reference to RaiseTextRequested when a page list exists.
          if (string.Compare(str, Defaults.UserNamePlaceholder) == 0)
            str = Environment.UserName;
          else if (this.GetPageList() != null)
            this.GetPageList().RaiseTextRequested(ref str);
          text = text.Remove(match.Index, match.Length);
          text = text.Insert(match.Index, str);
        }
      }
      return text;
    }

    public int BeginUpdate()
    {
      // While the count is above zero, property setters stay silent; only the EndUpdate that
      // brings it back to zero sends the deferred notification.
      ++this.updateCount;
      return this.updateCount;
    }

    public int EndUpdate()
    {
      --this.updateCount;
      if (this.updateCount == 0)
        this.NotifyChanged();
      return this.updateCount;
    }

    public void NotifyChanged()
    {
      if (this.updateCount == 0 && this.pageItem != null)
        this.pageItem.NotifyChanged();
    }

    public void Draw(Canvas canvas, Rectangle rect, int pageIndex, int pageCount, bool showPageNumber)
    {
      // The canvas font and color are saved here and restored in the finally block, together with
      // canvas.ah(true), on every exit, including the early return below.
      Font oldFont = canvas.u();
      Color oldColor = canvas.ac();
      canvas.ah(false);
      try
      {
        canvas.v(this.Font);
        canvas.ad(this.textColor);
        PrintPreviewPageList pageList = this.GetPageList();
        ParseState state = new ParseState();
        state.Reset();
        state.ColumnIndex = this.pageItem != null ? this.pageItem.PageIndex : -1;
        SyntaxEditor editor = pageList != null && pageList.Host() != null ? (SyntaxEditor) pageList.Host() : (SyntaxEditor) null;
        // If the editor's Begin2 call returns true the default text is not drawn; End2 still runs
        // afterwards whenever an editor exists.
        if (editor == null || !editor.PaintDecorations(canvas, rect, DrawPhase.Begin2, DrawFlags.w, state))
        {
          // Mirroring swaps the left and right strings on even one-based pages: pageIndex 1 is
          // page 2, so with MirrorPages set the right-hand value goes on the left.
          bool flag = pageList != null && this.mirrorPages && (pageIndex + 1) % 2 == 0;
          // With showPageNumber the right-hand value is the one-based page number instead of
          // RightText.
          string rightValue = showPageNumber ? (pageIndex + 1).ToString() : this.RightText;
          string s = flag ? rightValue : this.LeftText;
          if (s != null && s != string.Empty)
            canvas.pg(this.ExpandTokens(s, pageIndex, pageCount), -1, rect);
          string str1 = this.CenterText;
          if (str1 != null && str1 != string.Empty)
          {
            string str2 = this.ExpandTokens(str1, pageIndex, pageCount);
            int width = canvas.ok(str2);
            // The text starts at the midpoint minus half its width: Left 0, Right 200 and width 50
            // give (0 + 200 - 50) >> 1 = 75.
            canvas.pe(str2, -1, rect.Left + rect.Right - width >> 1, rect.Top);
          }
          s = flag ? this.LeftText : rightValue;
          if (s != null)
          {
            if (s != string.Empty)
            {
              string expanded = this.ExpandTokens(s, pageIndex, pageCount);
              int rightWidth = canvas.ok(expanded);
              canvas.pe(expanded, -1, rect.Right - rightWidth, rect.Top);
            }
          }
        }
        if (editor == null)
          return;
        editor.PaintDecorations(canvas, rect, DrawPhase.End2, DrawFlags.w, state);
      }
      finally
      {
        canvas.ah(true);
        canvas.v(oldFont);
        canvas.ad(oldColor);
      }
    }

    public void CopyFrom(HeaderFooterInfo source)
    {
      // The update bracket silences the eight setters and yields one NotifyChanged at the end,
      // unless an outer update is still open.
      this.BeginUpdate();
      try
      {
        this.LeftText = source.LeftText;
        this.RightText = source.RightText;
        this.CenterText = source.CenterText;
        this.Offset = source.Offset;
        this.MirrorPages = source.MirrorPages;
        // A new Font is built from the source's family, size and style, so the two bands do not
        // share one Font instance.
        this.Font = new Font(source.Font.FontFamily, source.Font.Size, source.Font.Style);
        this.TextColor = source.TextColor;
        this.IsVisible = source.IsVisible;
      }
      finally
      {
        this.EndUpdate();
      }
    }

    public virtual void ResetFont()
    {
      this.Font = new Font(FontFamily.GenericMonospace, 10f, Defaults.RegularStyle);
    }

    public virtual void ResetTextColor()
    {
      this.TextColor = Defaults.LightLineColor;
    }

    public virtual void ResetOffset()
    {
      this.Offset = new Point(24, 8);
    }

    public void ClearMirrorPages()
    {
      this.MirrorPages = false;
    }

    public bool HasCustomTextColor()
    {
      return this.textColor != Defaults.LightLineColor;
    }

    public bool HasCustomOffset()
    {
      // Only exactly (24, 8) counts as not custom; (24, 5) and (10, 8) both return true.
      if (this.offset.X == 24)
        return this.offset.Y != 8;
      return true;
    }

    public bool HasLeftText()
    {
      return this.leftText != string.Empty;
    }

    public bool HasRightText()
    {
      return this.rightText != string.Empty;
    }

    public bool HasCenterText()
    {
      return this.centerText != string.Empty;
    }

    public bool HasCustomFont()
    {
      // Family name, size 10 and regular style must all match for this to return false.
      if (this.font.FontFamily.Name == FontFamily.GenericMonospace.Name && this.font.Size == 10.0)
        return this.font.Style != Defaults.RegularStyle;
      return true;
    }

    protected internal Regex TokenPattern
    {
      get
      {
        // Built once on first use and cached; it matches a backslash followed by a bracketed name
        // of letters, digits or underscores.
        if (this.tokenPattern == null)
          this.tokenPattern = new Regex("\\\\\\[[a-zA-Z_0-9]+\\]", RegexOptions.Singleline);
        return this.tokenPattern;
      }
    }

    public string LeftText
    {
      get
      {
        return this.leftText;
      }
      set
      {
        // Assigning the current value again causes no notification.
        if (!(this.leftText != value))
          return;
        this.leftText = value;
        this.NotifyChanged();
      }
    }

    public string CenterText
    {
      get
      {
        return this.centerText;
      }
      set
      {
        if (!(this.centerText != value))
          return;
        this.centerText = value;
        this.NotifyChanged();
      }
    }

    public string RightText
    {
      get
      {
        return this.rightText;
      }
      set
      {
        if (!(this.rightText != value))
          return;
        this.rightText = value;
        this.NotifyChanged();
      }
    }

    public Color TextColor
    {
      get
      {
        return this.textColor;
      }
      set
      {
        if (!(this.textColor != value))
          return;
        this.textColor = value;
        this.NotifyChanged();
      }
    }

    public Font Font
    {
      get
      {
        return this.font;
      }
      set
      {
        // Font defines no == operator, so this compares references: a new but equal Font still
        // notifies.
        if (this.font == value)
          return;
        this.font = value;
        this.NotifyChanged();
      }
    }

    public Point Offset
    {
      get
      {
        return this.offset;
      }
      set
      {
        if (!(this.offset != value))
          return;
        this.offset = value;
        this.NotifyChanged();
      }
    }

    public bool IsVisible
    {
      get
      {
        return this.visible;
      }
      set
      {
        if (this.visible == value)
          return;
        this.visible = value;
        this.NotifyChanged();
      }
    }

    public bool MirrorPages
    {
      get
      {
        return this.mirrorPages;
      }
      set
      {
        if (this.mirrorPages == value)
          return;
        this.mirrorPages = value;
        // Like the other setters, this notifies only when no update is open.
        if (this.pageItem == null)
          return;
        this.NotifyChanged();
      }
    }

    public object CreateSnapshot()
    {
      return (object) new FontSettingsBinder(this);
    }

    /// <summary>
    /// A snapshot that is not a FontSettingsBinder throws InvalidCastException at the cast.
    /// </summary>
    public void ApplySnapshot(object snapshot)
    {
      ((FontSettingsBinder) snapshot).Attach(this);
    }
  }
}
