// Stand-in for the DevExpress.Utils.Frames label info: a line of texts, some of them clickable (the filter control's
// node captions), measured one view info a text, laid out left to right from the label's client location.
using System.Collections.Generic;
using System.Drawing;
using DevExpress.Utils.Drawing;

namespace DevExpress.Utils.Frames
{
  public interface ILabelInfo
  {
    /// <summary>Where the first text starts.</summary>
    Point ClientLocation { get; }

    IList<LabelInfoText> Texts { get; }
  }

  /// <summary>One text of a label: its colour, whether it can be clicked, and what it stands for (Tag).</summary>
  public class LabelInfoText
  {
    public LabelInfoText(string text, Color color, bool active, object tag)
    {
      Text = text;
      Color = color;
      Active = active;
      Tag = tag;
    }

    public string Text { get; private set; }

    public Color Color { get; private set; }

    public bool Active { get; private set; }

    public object Tag { get; private set; }
  }

  /// <summary>Where one text of a label stands and how it is drawn.</summary>
  public abstract class LabelInfoTextViewInfoBase
  {
    protected LabelInfoTextViewInfoBase(LabelInfoViewInfo viewInfo, LabelInfoText infoText, int width, Point location)
    {
      ViewInfo = viewInfo;
      InfoText = infoText;
      Bounds = new Rectangle(location, new Size(width, 0));
    }

    public LabelInfoViewInfo ViewInfo { get; private set; }

    public LabelInfoText InfoText { get; private set; }

    public Rectangle Bounds { get; set; }

    public virtual void Draw(GraphicsCache cache, Font font)
    {
      using (var brush = new SolidBrush(InfoText.Color.IsEmpty ? Color.Black : InfoText.Color))
        cache.Graphics.DrawString(InfoText.Text, font, brush, Bounds.Location);
    }
  }

  /// <summary>The texts of a label as they are laid out; the item under the mouse is the active one.</summary>
  public abstract class LabelInfoViewInfo
  {
    private readonly List<LabelInfoTextViewInfoBase> items = new List<LabelInfoTextViewInfoBase>();

    protected LabelInfoViewInfo(ILabelInfo label) { Label = label; }

    public ILabelInfo Label { get; private set; }

    public LabelInfoTextViewInfoBase ActiveItem { get; set; }

    public int Count { get { return items.Count; } }

    public LabelInfoTextViewInfoBase this[int index] { get { return items[index]; } }

    public void Clear()
    {
      items.Clear();
      ActiveItem = null;
    }

    /// <summary>Measures the label's texts with the font and places them in a row; returns the row's width.</summary>
    public int Calculate(Graphics graphics, Font font, StringFormat format)
    {
      Clear();
      int x = Label.ClientLocation.X, height = font.Height;
      foreach (LabelInfoText text in Label.Texts)
      {
        int width = (int)System.Math.Ceiling(graphics.MeasureString(text.Text, font, new PointF(0, 0), format).Width);
        LabelInfoTextViewInfoBase item = CreateViewInfo(text, width);
        item.Bounds = new Rectangle(x, Label.ClientLocation.Y, width, height);
        items.Add(item);
        x += width;
      }
      return x - Label.ClientLocation.X;
    }

    /// <summary>The clickable text at a point, or null.</summary>
    public LabelInfoTextViewInfoBase GetItemByPoint(Point point)
    {
      foreach (LabelInfoTextViewInfoBase item in items)
        if (item.InfoText.Active && item.Bounds.Contains(point))
          return item;
      return null;
    }

    protected abstract LabelInfoTextViewInfoBase CreateViewInfo(LabelInfoText infoText, int width);
  }
}
