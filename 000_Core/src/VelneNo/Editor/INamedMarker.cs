using System.Drawing;

namespace VelneNo.Editor
{
  /// <summary>
  /// A marker list entry that carries a name, description and category besides its position;
  /// MarkerList.FindByName, AddItem and ToggleItem read it in method form.
  /// </summary>
  public interface INamedMarker : ExtendedAnnotation
  {
    new Point AsPoint();

    new int Offset();
  }
}
