// Stand-in for Crownwood.DotNetMagic.Controls.DefaultNodeVC (Crownwood DotNetMagic): the node view
// controller that measures and draws a TreeControl's nodes (background, text, focus; image and check
// box when asked to).
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Crownwood.DotNetMagic.Controls
{
  public class DefaultNodeVC
  {
    /// <summary>The format node text is drawn and measured with, shared by all controllers.</summary>
    public static StringFormat _format = CreateFormat();

    private static StringFormat CreateFormat()
    {
      StringFormat format = new StringFormat(StringFormatFlags.NoWrap);
      format.LineAlignment = StringAlignment.Center;
      format.Trimming = StringTrimming.None;
      return format;
    }

    /// <summary>Called after a node's label was edited: the node is measured and drawn again.</summary>
    public virtual void AfterLabelEdit(TreeControl tc, Node node)
    {
      node.Cache.InvalidateSize();
      tc.CalculateAllNodes();
      tc.InvalidateNodeDrawing();
    }

    /// <summary>Measures the node's text in its font and caches the size.</summary>
    public virtual Size MeasureSize(TreeControl tc, Node node, Graphics g)
    {
      SizeF text = g.MeasureString(node.Text ?? string.Empty, node.NodeFont, PointF.Empty, _format);
      Size size = new Size((int)System.Math.Ceiling(text.Width) + 8, System.Math.Max((int)System.Math.Ceiling(text.Height), tc.ItemHeight));
      Size image = GetImageSize(tc, node);
      if (image != Size.Empty)
        size.Width += tc.ImageGapLeft + image.Width + tc.ImageGapRight;
      Size check = GetCheckSize(tc, node);
      if (check != Size.Empty)
        size.Width += tc.CheckGapLeft + check.Width + tc.CheckGapRight;
      node.Cache.Size = size;
      return size;
    }

    /// <summary>Draws the node's background, its text and, when it has the focus, its focus frame.</summary>
    public virtual void Draw(TreeControl tc, Node node, Graphics g, Rectangle clipRectangle, int leftOffset, int rightOffset)
    {
      Rectangle bounds = node.Cache.Bounds;
      bounds.X += leftOffset;
      bounds.Width -= leftOffset + rightOffset;
      DrawBackground(tc, node, g, bounds, bounds.Left);
      Color color = node.ForeColor;
      if ((node.IsSelected && tc.ContainsFocus) || tc.DragOverNode == node)
        color = tc.SelectedForeColor;
      else if (tc.HotNode == node && tc.HotForeColor != Color.Empty)
        color = tc.HotForeColor;
      Font font = node.NodeFont;
      bool own = false;
      if (tc.HotNode == node && tc.UseHotFontStyle)
      {
        font = new Font(font, tc.HotFontStyle);
        own = true;
      }
      else if (node.IsSelected && tc.UseSelectedFontStyle)
      {
        font = new Font(font, tc.SelectedFontStyle);
        own = true;
      }
      try
      {
        Rectangle r = bounds;
        r.X += 4;
        using (SolidBrush brush = new SolidBrush(color))
          g.DrawString(node.Text ?? string.Empty, font, brush, r, _format);
      }
      finally
      {
        if (own)
          font.Dispose();
      }
      if (tc.ContainsFocus && tc.FocusNode == node)
        DrawFocusIndication(tc, node, g, bounds);
    }

    /// <summary>Fills the node's bounds: highlight when selected, the tree's back colour otherwise.</summary>
    public virtual void DrawBackground(TreeControl tc, Node node, Graphics g, Rectangle bounds, int left)
    {
      Rectangle r = bounds;
      if (left > r.X)
      {
        r.Width -= left - r.X;
        r.X = left;
      }
      Color back = tc.BackColor;
      if (node.IsSelected || tc.DragOverNode == node)
        back = tc.ContainsFocus || tc.DragOverNode == node ? SystemColors.Highlight : SystemColors.Control;
      else if (node.BackColor != Color.Empty)
        back = node.BackColor;
      using (SolidBrush brush = new SolidBrush(back))
        g.FillRectangle(brush, r);
    }

    /// <summary>The size of the image the controller draws for the node; empty when the native tree
    /// draws the node's image itself (it has an image list) or the node has none.</summary>
    protected virtual Size GetImageSize(TreeControl tc, Node node)
    {
      if (tc.ImageList != null || tc.NodeImages == null)
        return Size.Empty;
      int index = node.ImageIndex >= 0 ? node.ImageIndex : tc.ImageIndex;
      if (index < 0 || index >= tc.NodeImages.Images.Count)
        return Size.Empty;
      return tc.NodeImages.ImageSize;
    }

    protected virtual void DrawImage(TreeControl tc, Node node, Graphics g, int x, int y, int width, int height)
    {
      ImageList images = tc.NodeImages ?? tc.ImageList;
      if (images == null)
        return;
      int index = node.ImageIndex >= 0 ? node.ImageIndex : tc.ImageIndex;
      if (index >= 0 && index < images.Images.Count)
        g.DrawImage(images.Images[index], new Rectangle(x, y, width, height));
    }

    /// <summary>The size of the check box the controller draws; empty when the native tree draws
    /// check boxes itself or the tree shows none.</summary>
    protected virtual Size GetCheckSize(TreeControl tc, Node node)
    {
      if (tc.CheckBoxes || !tc.DrawCheckBoxes)
        return Size.Empty;
      return new Size(13, 13);
    }

    /// <summary>The check box's rectangle at the left of bounds, centred vertically.</summary>
    protected virtual Rectangle GetCheckRectangle(TreeControl tc, Size checkSize, Rectangle bounds)
    {
      return new Rectangle(bounds.X + tc.CheckGapLeft, bounds.Y + (bounds.Height - checkSize.Height) / 2, checkSize.Width, checkSize.Height);
    }

    protected virtual void DrawCheck(TreeControl tc, Node node, Graphics g, Rectangle rect)
    {
      CheckBoxState state = node.Checked ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal;
      CheckBoxRenderer.DrawCheckBox(g, rect.Location, state);
    }

    protected virtual void DrawFocusIndication(TreeControl tc, Node node, Graphics g, Rectangle bounds)
    {
      ControlPaint.DrawFocusRectangle(g, bounds);
    }
  }
}
