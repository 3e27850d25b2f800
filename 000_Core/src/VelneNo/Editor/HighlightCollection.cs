using System.Collections;

namespace VelneNo.Editor
{
  /// <summary>
  /// The editor's line styles (StyleCollection implements it): a list of StyleColorEditor items
  /// that the renderer indexes by a marker's style index and StyleCollection.LoadStyles copies.
  /// </summary>
  internal interface HighlightCollection : IList
  {
  }
}
