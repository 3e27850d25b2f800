using System.Drawing;

namespace Devart.Shell
{
  /// <summary>
  /// A text editor's named line styles, the colours in which marked text is painted (a style is
  /// named after its TextMarkerType). Setting a colour of a name the editor lacks does nothing.
  /// </summary>
  public interface ILineStylesProvider
  {
    void SetLineStyleBackColor(string name, Color backColor);

    void SetLineStyleForeColor(string name, Color foreColor);

    /// <summary>Adds a style and answers its index.</summary>
    int AddLineStyle(string name, Color foreColor, Color backColor, int imageIndex);
  }
}
