// Stand-in for the legacy filter control's caption text: a text of a node's caption, or one of its buttons ("@+" add,
// "@-" remove, other "@" marks for an owner's own images), drawn where the caption's view info placed it.
using System.Drawing;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Frames;

namespace DevExpress.LegacyFiltering
{
  public class FilterLabelInfoTextViewInfo : LabelInfoTextViewInfoBase
  {
    public FilterLabelInfoTextViewInfo(FilterLabelInfoViewInfo viewInfo, LabelInfoText infoText, int width, Point location)
      : base(viewInfo, infoText, width, location)
    {
    }

    public FilterLabelInfoTextLineViewInfo TextElement
    {
      get { return new FilterLabelInfoTextLineViewInfo(InfoText.Text, Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height); }
    }

    public bool IsButton
    {
      get { return InfoText.Text.Length >= 2 && InfoText.Text[0] == '@'; }
    }

    public override void Draw(GraphicsCache cache, Font font)
    {
      if (!IsButton)
      {
        base.Draw(cache, font);
        return;
      }
      char id = InfoText.Text[1];
      Image image = GetImage(id, GetImageIndex(id, ViewInfo.ActiveItem == this));
      if (image != null)
        cache.Graphics.DrawImage(image, Bounds.X, Bounds.Y, Bounds.Height, Bounds.Height);
      else
        DrawButton(cache);
    }

    /// <summary>Draws a button with no image: its mark (+ or -) in a box.</summary>
    protected virtual void DrawButton(GraphicsCache cache)
    {
      int size = Bounds.Height * 2 / 3, gap = Bounds.Height / 6;
      var box = new Rectangle(Bounds.X + gap, Bounds.Y + gap, size, size);
      using (var pen = new Pen(ViewInfo.ActiveItem == this ? Color.Blue : Color.Gray))
      {
        cache.Graphics.DrawRectangle(pen, box);
        int middle = box.Y + size / 2, center = box.X + size / 2;
        cache.Graphics.DrawLine(pen, box.X + 2, middle, box.Right - 2, middle);
        if (InfoText.Text[1] == '+')
          cache.Graphics.DrawLine(pen, center, box.Y + 2, center, box.Bottom - 2);
      }
    }

    /// <summary>The image of a button by its mark; the stand-in holds none of its own.</summary>
    protected virtual Image GetImage(char textIdentifier, int imageIndex)
    {
      return null;
    }

    protected virtual int GetImageIndex(char textIdentifier, bool active)
    {
      return -1;
    }
  }
}
