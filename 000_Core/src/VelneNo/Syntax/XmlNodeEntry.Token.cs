using System.Drawing;

namespace VelneNo.Syntax
{
  /// <summary>
  /// XmlNodeEntry's state under the token's other member names (Name, Value and Location are its
  /// own properties).
  /// </summary>
  internal partial class XmlNodeEntry
  {
    string Token.GetName()
    {
      return this.Name;
    }

    string Token.ba4()
    {
      return this.Name;
    }

    object Token.GetValue()
    {
      return this.Value;
    }

    object Token.ba6()
    {
      return this.Value;
    }

    void Token.ba7(object value)
    {
      this.Value = value;
    }

    Point Token.GetPosition()
    {
      return this.Location;
    }

    Point Token.ba8()
    {
      return this.Location;
    }

    void Token.ba9(Point value)
    {
      this.Location = value;
    }
  }
}
