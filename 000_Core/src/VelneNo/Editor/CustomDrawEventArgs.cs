using System;
using System.Drawing;

namespace VelneNo.Editor
{
  /// <summary>
  /// One CustomDraw call of the edit control's painter: the part being painted (DrawState), the
  /// stage, the run, the painter and the run's rectangle; a Before handler sets Handled to paint
  /// the part itself.
  /// </summary>
  internal class CustomDrawEventArgs : EventArgs
  {
    private readonly IPainter painter;
    private readonly DrawInfo drawInfo;

    public CustomDrawEventArgs(IPainter painter, DrawStage drawStage, DrawState drawState, Rectangle rect, DrawInfo drawInfo)
    {
      this.painter = painter;
      DrawStage = drawStage;
      DrawState = drawState;
      Rect = rect;
      this.drawInfo = drawInfo ?? new DrawInfo();
    }

    public IPainter Painter
    {
      get { return painter; }
    }

    public DrawStage DrawStage { get; private set; }

    public DrawState DrawState { get; private set; }

    public Rectangle Rect { get; set; }

    public DrawInfo DrawInfo
    {
      get { return drawInfo; }
    }

    /// <summary>Set by a Before handler that painted the part: the editor then leaves it.</summary>
    public bool Handled { get; set; }
  }
}
