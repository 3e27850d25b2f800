/*
 * Walks the visible children of a hierarchy node lazily, following first-child then next-sibling
 * links.
 */
using System.Collections.Generic;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;


internal static class HierarchyItems
{
  /// <summary>
  /// Runs deferred, so a non-IVsHierarchy source only throws once enumeration starts.
  /// </summary>
  internal static IEnumerable<uint> GetVisibleChildren(object hierarchySource, uint parentItemId)
  {
    IVsHierarchy hierarchy = (IVsHierarchy) hierarchySource;
    object propertyValue;
    if (hierarchy.GetProperty(parentItemId, (int) __VSHPROPID.VSHPROPID_FirstVisibleChild, out propertyValue) != VSConstants.S_OK)
      yield break;

    while (true)
    {
      // The property comes back as a boxed int, so it is unboxed as int first, because unboxing
      // directly to uint would throw.
      uint currentItemId = (uint) (int) propertyValue;
      if (currentItemId == VSConstants.VSITEMID_NIL)
        yield break;

      yield return currentItemId;

      if (hierarchy.GetProperty(currentItemId, (int) __VSHPROPID.VSHPROPID_NextVisibleSibling, out propertyValue) != VSConstants.S_OK)
        yield break;
    }
  }
}
