using System.Drawing;

namespace Devart.Shell
{
  /// <summary>
  /// What a tree draws a node with, as an INodeController sees it: the graphics and the node's
  /// bounds, its state and font, and the tree's own pieces of node drawing (image, text, check
  /// box, background, focus).
  /// </summary>
  public interface INodeGraphics
  {
    Graphics Graphics { get; }

    /// <summary>The node's bounds.</summary>
    Rectangle Bounds { get; }

    /// <summary>The room the node's content may take.</summary>
    Rectangle SpaceBounds { get; }

    /// <summary>The widest bounds the node may take in its row.</summary>
    Rectangle MaxBounds { get; }

    /// <summary>The widths of the tree's columns for the node.</summary>
    int[] ColumnsWidths { get; }

    /// <summary>True while the node's label is being edited.</summary>
    bool IsEditorActive { get; }

    bool IsSelected { get; }

    Font Font { get; }

    /// <summary>Draws the node's image and moves the bounds' left edge past it.</summary>
    void DrawImage(ref Rectangle bounds);

    void DrawText(string text, Color color, Rectangle bounds);

    Color GetForeColor();

    void DrawFocusIndicator();

    void DrawBackground(Rectangle bounds);

    Size CalcTextSize(string text, Font font, StringFormat format);

    /// <summary>Draws the node's check box and moves the bounds' left edge past it.</summary>
    void DrawCheckbox(ref Rectangle bounds);
  }
}
