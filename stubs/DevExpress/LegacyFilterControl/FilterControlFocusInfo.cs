// Stand-in for the legacy filter control's focus: a node of the filter tree and which of its caption's elements
// (property, operation, an operand, a button) has the focus.
namespace DevExpress.LegacyFiltering
{
  public class FilterControlFocusInfo
  {
    public FilterControlFocusInfo(Node node, int elementIndex)
    {
      Node = node;
      ElementIndex = elementIndex;
    }

    public Node Node { get; private set; }

    public int ElementIndex { get; private set; }

    public override bool Equals(object obj)
    {
      var other = obj as FilterControlFocusInfo;
      return other != null && other.Node == Node && other.ElementIndex == ElementIndex;
    }

    public override int GetHashCode()
    {
      return (Node == null ? 0 : Node.GetHashCode()) ^ ElementIndex;
    }
  }
}
