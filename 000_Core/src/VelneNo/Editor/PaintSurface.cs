using System;
using System.Drawing;
using System.Windows.Forms;

namespace VelneNo.Editor
{
  /// <summary>
  /// A window the editor paints on and places (the edit control, its rulers, the suggestion form):
  /// the Control members that the editor's helpers call through a host they only know by this face.
  /// RulerControl and SuggestionForm implement it explicitly.
  /// </summary>
  internal interface PaintSurface
  {
    void Invalidate();

    void Invalidate(Rectangle rect);

    void Update();

    Point PointToClient(Point point);

    Point PointToScreen(Point point);

    bool Focus();

    bool CanFocus { get; }

    bool Visible { get; set; }

    Point Location { get; set; }

    int Left { get; set; }

    int Top { get; set; }

    int Width { get; set; }

    int Height { get; set; }

    Rectangle Bounds { set; }

    Rectangle ClientRectangle { get; }

    Control Parent { get; set; }

    bool Enabled { get; }

    bool IsHandleCreated { get; }

    event EventHandler Click;
  }
}
