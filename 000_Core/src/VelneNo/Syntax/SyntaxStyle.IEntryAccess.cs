using System.Drawing;

namespace VelneNo.Syntax
{
  /// <summary>
  /// SyntaxStyle's accessor methods (IEntryAccess): each reads or sets the property of the same
  /// state, so a change made through either form runs the property's Refresh.
  /// </summary>
  internal partial class SyntaxStyle
  {
    string IEntryAccess.Name()
    {
      return this.Name;
    }

    void IEntryAccess.Name(string value)
    {
      this.Name = value;
    }

    void IEntryAccess.a1s(string value)
    {
      this.Name = value;
    }

    void IEntryAccess.Description(string value)
    {
      this.Description = value;
    }

    Color IEntryAccess.ForeColor()
    {
      return this.ForeColor;
    }

    void IEntryAccess.ForeColor(Color value)
    {
      this.ForeColor = value;
    }

    Color IEntryAccess.a1v()
    {
      return this.ForeColor;
    }

    void IEntryAccess.a1w(Color value)
    {
      this.ForeColor = value;
    }

    Color IEntryAccess.GetForeColor()
    {
      return this.ForeColor;
    }

    Color IEntryAccess.BackColor()
    {
      return this.BackColor;
    }

    void IEntryAccess.BackColor(Color value)
    {
      this.BackColor = value;
    }

    Color IEntryAccess.a1x()
    {
      return this.BackColor;
    }

    void IEntryAccess.a1y(Color value)
    {
      this.BackColor = value;
    }

    Color IEntryAccess.GetBackColor()
    {
      return this.BackColor;
    }

    FontStyle IEntryAccess.TextStyle()
    {
      return this.TextStyle;
    }

    void IEntryAccess.TextStyle(FontStyle value)
    {
      this.TextStyle = value;
    }

    FontStyle IEntryAccess.a1z()
    {
      return this.TextStyle;
    }

    void IEntryAccess.a10(FontStyle value)
    {
      this.TextStyle = value;
    }

    FontStyle IEntryAccess.GetFontStyle()
    {
      return this.TextStyle;
    }

    int IEntryAccess.Index()
    {
      return this.Index;
    }

    int IEntryAccess.a11()
    {
      return this.Index;
    }

    bool IEntryAccess.Bold()
    {
      return this.Bold;
    }

    void IEntryAccess.Bold(bool value)
    {
      this.Bold = value;
    }

    void IEntryAccess.a13(bool value)
    {
      this.Bold = value;
    }

    bool IEntryAccess.Visible()
    {
      return this.Visible;
    }

    void IEntryAccess.Visible(bool value)
    {
      this.Visible = value;
    }

    bool IEntryAccess.Enabled()
    {
      return this.Enabled;
    }

    void IEntryAccess.Enabled(bool value)
    {
      this.Enabled = value;
    }

    bool IEntryAccess.Selectable()
    {
      return this.Selectable;
    }

    void IEntryAccess.Selectable(bool value)
    {
      this.Selectable = value;
    }

    bool IEntryAccess.Printable()
    {
      return this.Printable;
    }

    void IEntryAccess.Printable(bool value)
    {
      this.Printable = value;
    }

    bool IEntryAccess.Exportable()
    {
      return this.Exportable;
    }

    void IEntryAccess.Exportable(bool value)
    {
      this.Exportable = value;
    }
  }
}
