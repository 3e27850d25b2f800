using System.Drawing;

namespace VelneNo.Syntax
{
  /// <summary>
  /// A named item with a value and a location that a syntax node keeps in its token list
  /// (SyntaxNode.AddToken, FindTokenByText); XmlNodeEntry is the one the files create. The
  /// readers use the same state under several names: Name/GetName()/ba4() the name,
  /// Value/GetValue()/ba6() the value (ba7 sets it), Location/GetPosition()/ba8() the location
  /// (ba9 sets it).
  /// </summary>
  public interface Token
  {
    string Name { get; set; }

    object Value { get; set; }

    Point Location { get; set; }

    string GetName();

    string ba4();

    object GetValue();

    object ba6();

    void ba7(object value);

    Point GetPosition();

    Point ba8();

    void ba9(Point value);
  }
}
