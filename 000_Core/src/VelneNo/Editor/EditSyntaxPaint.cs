using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace VelneNo.Editor
{
  /// <summary>
  /// The SyntaxEdit's painter: holds the CustomDraw handlers and the owner's style modifier, and
  /// paints the owner's view onto another surface (077 CustomSyntaxEdit renders itself into a
  /// bitmap through it).
  /// </summary>
  internal class EditSyntaxPaint : ISyntaxPaint
  {
    private readonly SyntaxEdit owner;
    private CustomDrawEventHandler customDraw;

    public EditSyntaxPaint(SyntaxEdit owner)
    {
      this.owner = owner;
    }

    public SyntaxEdit Owner
    {
      get { return owner; }
    }

    /// <summary>Changes the style of single characters while they are painted (null: none).</summary>
    public StyleModifierDelegate StyleModifier { get; set; }

    public event CustomDrawEventHandler CustomDraw
    {
      add { customDraw += value; }
      remove { customDraw -= value; }
    }

    /// <summary>Calls the CustomDraw handlers; true when one of them painted the part (Before stage).</summary>
    public bool OnCustomDraw(CustomDrawEventArgs e)
    {
      CustomDrawEventHandler handler = customDraw;
      if (handler != null)
        handler(owner, e);
      return e.Handled;
    }

    /// <summary>The style index of the character at (<paramref name="col"/>, <paramref name="row"/>) after the modifier.</summary>
    public int ModifyStyle(int col, int row, int colorIndex)
    {
      StyleModifierDelegate modifier = StyleModifier;
      if (modifier != null)
        modifier(col, row, ref colorIndex);
      return colorIndex;
    }

    public void PaintWindow(IPainter painter, int startLine, Rectangle rect, Point origin, float scaleX, float scaleY, bool specialPaint, bool printing)
    {
      CanvasPainter canvasPainter = painter as CanvasPainter;
      Graphics graphics = canvasPainter != null ? canvasPainter.Graphics : null;
      if (graphics == null || rect.Width <= 0 || rect.Height <= 0)
        return;
      int topLine = owner.GetTopLine();
      GraphicsState state = graphics.Save();
      try
      {
        if (startLine > 0)
          owner.SetTopLine(startLine);
        graphics.TranslateTransform(origin.X, origin.Y);
        graphics.ScaleTransform(scaleX, scaleY);
        graphics.SetClip(rect);
        owner.PaintTo(new PaintEventArgs(graphics, rect));
      }
      finally
      {
        graphics.Restore(state);
        if (startLine > 0)
          owner.SetTopLine(topLine);
      }
    }
  }
}
