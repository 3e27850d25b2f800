using System.Drawing;

namespace VelneNo.Syntax
{
  /// <summary>
  /// One highlighting style of a scheme (SyntaxStyle implements it): its name, colours, font
  /// style, index in the scheme's token list and display flags. The style editor and the
  /// copying code read these as properties; the renderers and highlighters call the same state
  /// through the accessor methods of <see cref="IEntryAccess"/> (a call picks the method, a read
  /// the property).
  /// </summary>
  public interface IEntry : IEntryAccess
  {
    string Name { get; set; }

    string Description { get; set; }

    Color ForeColor { get; set; }

    Color BackColor { get; set; }

    FontStyle TextStyle { get; set; }

    bool Bold { get; set; }

    int Index { get; }

    bool Visible { get; set; }

    bool Enabled { get; set; }

    bool Selectable { get; set; }

    bool Printable { get; set; }

    bool Exportable { get; set; }
  }
}
