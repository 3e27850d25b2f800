using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// A titled section that folds: a header line with a +/- glyph, the caption (Text) and an
  /// optional line to the right; under it the child controls, shown only while expanded. With
  /// AutoHeight the section takes the height of its header plus, when expanded, its children.
  /// </summary>
  public class ExpandableControl : Panel, ISupportInitialize
  {
    private const int GlyphSize = 9;
    private bool isExpanded = true;
    private bool expandEnabled = true;
    private bool drawLine = true;
    private bool autoHeight;
    private int initializing;
    private int layoutUpdates;

    public ExpandableControl()
    {
      SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
      SetStyle(ControlStyles.Selectable, true);
      TabStop = true;
      base.Padding = new Padding(0, HeaderHeight, 0, 0);
    }

    public event EventHandler ExpandedChanged;

    [Browsable(true)]
    [EditorBrowsable(EditorBrowsableState.Always)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public override string Text
    {
      get { return base.Text; }
      set
      {
        base.Text = value;
        Invalidate();
      }
    }

    [DefaultValue(true)]
    public bool IsExpanded
    {
      get { return isExpanded; }
      set
      {
        if (isExpanded == value)
          return;
        isExpanded = value;
        UpdateChildren();
        UpdateHeight();
        Invalidate();
        if (ExpandedChanged != null)
          ExpandedChanged(this, EventArgs.Empty);
      }
    }

    /// <summary>Whether the user may fold and unfold the section.</summary>
    [DefaultValue(true)]
    public bool ExpandEnabled
    {
      get { return expandEnabled; }
      set
      {
        expandEnabled = value;
        Invalidate();
      }
    }

    /// <summary>Whether a line runs from the caption to the right edge.</summary>
    [DefaultValue(true)]
    public bool DrawLine
    {
      get { return drawLine; }
      set
      {
        drawLine = value;
        Invalidate();
      }
    }

    [DefaultValue(false)]
    public bool AutoHeight
    {
      get { return autoHeight; }
      set
      {
        autoHeight = value;
        UpdateHeight();
      }
    }

    protected int HeaderHeight
    {
      get { return Math.Max(GlyphSize, Font.Height) + 4; }
    }

    public void Expand()
    {
      IsExpanded = true;
    }

    public void Collapse()
    {
      IsExpanded = false;
    }

    /// <summary>Holds the height while the children change; EndUpdateLayout fits it once.</summary>
    public void BeginUpdateLayout()
    {
      layoutUpdates++;
      SuspendLayout();
    }

    public void EndUpdateLayout()
    {
      if (layoutUpdates > 0)
        layoutUpdates--;
      ResumeLayout(true);
      if (layoutUpdates == 0)
        UpdateHeight();
    }

    void ISupportInitialize.BeginInit()
    {
      initializing++;
    }

    void ISupportInitialize.EndInit()
    {
      if (initializing > 0)
        initializing--;
      if (initializing == 0)
      {
        UpdateChildren();
        UpdateHeight();
      }
    }

    private Rectangle HeaderBounds
    {
      get { return new Rectangle(0, 0, Width, HeaderHeight); }
    }

    private void UpdateChildren()
    {
      foreach (Control child in Controls)
        child.Visible = isExpanded;
    }

    private void UpdateHeight()
    {
      if (!autoHeight || initializing > 0 || layoutUpdates > 0)
        return;
      int height = HeaderHeight;
      if (isExpanded)
      {
        int bottom = height;
        foreach (Control child in Controls)
        {
          if (!child.Visible && child.IsHandleCreated)
            continue;
          Size size = child.AutoSize ? child.GetPreferredSize(new Size(Width, 0)) : child.Size;
          bottom = Math.Max(bottom, child.Top + size.Height + child.Margin.Bottom);
        }
        height = bottom;
      }
      if (Height != height)
        Height = height;
    }

    protected override void OnFontChanged(EventArgs e)
    {
      base.OnFontChanged(e);
      Padding = new Padding(Padding.Left, HeaderHeight, Padding.Right, Padding.Bottom);
      UpdateHeight();
    }

    protected override void OnControlAdded(ControlEventArgs e)
    {
      base.OnControlAdded(e);
      if (e.Control.Top < HeaderHeight)
        e.Control.Top = HeaderHeight;
      e.Control.Visible = isExpanded;
      e.Control.SizeChanged += OnChildSizeChanged;
      UpdateHeight();
    }

    protected override void OnControlRemoved(ControlEventArgs e)
    {
      e.Control.SizeChanged -= OnChildSizeChanged;
      base.OnControlRemoved(e);
      UpdateHeight();
    }

    private void OnChildSizeChanged(object sender, EventArgs e)
    {
      UpdateHeight();
    }

    protected override void OnMouseClick(MouseEventArgs e)
    {
      base.OnMouseClick(e);
      Focus();
      if (expandEnabled && e.Button == MouseButtons.Left && HeaderBounds.Contains(e.Location))
        IsExpanded = !IsExpanded;
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      base.OnKeyDown(e);
      if (!expandEnabled)
        return;
      if (e.KeyCode == Keys.Space || e.KeyCode == Keys.Enter)
        IsExpanded = !IsExpanded;
      else if (e.KeyCode == Keys.Add || e.KeyCode == Keys.Right)
        IsExpanded = true;
      else if (e.KeyCode == Keys.Subtract || e.KeyCode == Keys.Left)
        IsExpanded = false;
    }

    protected override bool ProcessMnemonic(char charCode)
    {
      if (expandEnabled && Enabled && Visible && IsMnemonic(charCode, Text))
      {
        Focus();
        IsExpanded = !IsExpanded;
        return true;
      }
      return base.ProcessMnemonic(charCode);
    }

    protected override void OnGotFocus(EventArgs e)
    {
      base.OnGotFocus(e);
      Invalidate(HeaderBounds);
    }

    protected override void OnLostFocus(EventArgs e)
    {
      base.OnLostFocus(e);
      Invalidate(HeaderBounds);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      Graphics g = e.Graphics;
      int header = HeaderHeight;
      Rectangle glyph = new Rectangle(0, (header - GlyphSize) / 2, GlyphSize - 1, GlyphSize - 1);
      Color foreColor = Enabled ? ForeColor : SystemColors.GrayText;
      using (Pen pen = new Pen(foreColor))
      {
        g.DrawRectangle(pen, glyph);
        int midY = glyph.Top + glyph.Height / 2;
        int midX = glyph.Left + glyph.Width / 2;
        g.DrawLine(pen, glyph.Left + 2, midY, glyph.Right - 2, midY);
        if (!isExpanded)
          g.DrawLine(pen, midX, glyph.Top + 2, midX, glyph.Bottom - 2);
      }
      TextFormatFlags flags = TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine;
      if (!ShowKeyboardCues)
        flags |= TextFormatFlags.HidePrefix;
      Rectangle textBounds = new Rectangle(GlyphSize + 4, 0, Math.Max(0, Width - GlyphSize - 4), header);
      TextRenderer.DrawText(g, Text, Font, textBounds, foreColor, flags);
      Size textSize = TextRenderer.MeasureText(g, Text, Font, textBounds.Size, flags);
      if (Focused)
        ControlPaint.DrawFocusRectangle(g, new Rectangle(textBounds.Left - 1, 1, Math.Min(textSize.Width + 2, textBounds.Width), header - 2));
      if (drawLine)
      {
        int lineLeft = textBounds.Left + textSize.Width + 4;
        if (lineLeft < Width)
        {
          using (Pen pen = new Pen(SystemColors.ControlDark))
            g.DrawLine(pen, lineLeft, header / 2, Width - 1, header / 2);
        }
      }
    }
  }
}
