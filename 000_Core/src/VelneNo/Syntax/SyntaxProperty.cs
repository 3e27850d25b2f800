using System.Drawing;

namespace VelneNo.Syntax
{
  /// <summary>
  /// The parsers' name for a node property: an XmlNodeEntry made from a location, a name and a
  /// value (new SyntaxProperty(start, NetNodeType.Type.ToString(), name)).
  /// </summary>
  internal class SyntaxProperty : XmlNodeEntry
  {
    public SyntaxProperty()
    {
    }

    public SyntaxProperty(Point pos, string name, object val)
      : base(pos, name, val)
    {
    }
  }
}
