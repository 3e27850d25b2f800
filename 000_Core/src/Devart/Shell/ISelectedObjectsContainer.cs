using System.Collections;

namespace Devart.Shell
{
  /// <summary>A window whose selected objects the property browser shows.</summary>
  public interface ISelectedObjectsContainer
  {
    /// <summary>The first selected object; setting it selects that object alone.</summary>
    object SelectedObject { get; set; }

    ICollection SelectedObjects { get; set; }
  }
}
