using System.Drawing;

namespace VelneNo.Syntax
{
  /// <summary>
  /// A style's state as its callers reach it through methods: ForeColor()/a1v()/GetForeColor()
  /// read the foreground colour and ForeColor(c)/a1w(c) set it; BackColor()/a1x()/GetBackColor()
  /// and BackColor(c)/a1y(c) the background; TextStyle()/a1z()/GetFontStyle() and
  /// TextStyle(s)/a10(s) the font style; Name() and Name(name)/a1s(name) the name; Description(text) sets the description; Index()/a11() the index in
  /// the scheme's tokens; Bold() and Bold(flag)/a13(flag) the bold flag; Visible(), Enabled(), Selectable(),
  /// Printable(), Exportable() and their setters the display flags.
  /// </summary>
  public interface IEntryAccess
  {
    string Name();

    void Name(string value);

    void a1s(string value);

    void Description(string value);

    Color ForeColor();

    void ForeColor(Color value);

    Color a1v();

    void a1w(Color value);

    Color GetForeColor();

    Color BackColor();

    void BackColor(Color value);

    Color a1x();

    void a1y(Color value);

    Color GetBackColor();

    FontStyle TextStyle();

    void TextStyle(FontStyle value);

    FontStyle a1z();

    void a10(FontStyle value);

    FontStyle GetFontStyle();

    int Index();

    int a11();

    bool Bold();

    void Bold(bool value);

    void a13(bool value);

    bool Visible();

    void Visible(bool value);

    bool Enabled();

    void Enabled(bool value);

    bool Selectable();

    void Selectable(bool value);

    bool Printable();

    void Printable(bool value);

    bool Exportable();

    void Exportable(bool value);
  }
}
