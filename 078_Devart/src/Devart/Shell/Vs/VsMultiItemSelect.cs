/*
 * Presents one hierarchy item, given to the constructor, as an IVsMultiItemSelect selection.
 * GetSelectionInfo reports one item in one hierarchy, and GetSelectedItems writes that item into
 * slot 0 of the caller's array.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;


namespace Devart.Shell.Vs
{
  internal sealed class VsMultiItemSelect : IVsMultiItemSelect
  {
    private IVsHierarchy hier;
    private uint itemId;

    public VsMultiItemSelect(IVsHierarchy hier, uint itemId)
    {
      this.hier = hier;
      this.itemId = itemId;
    }

    public int GetSelectionInfo(out uint pcItems, out int pfSingleHierarchy)
    {
      pcItems = 1;
      pfSingleHierarchy = 1;
      return 0;
    }

    public int GetSelectedItems(uint grfGSI, uint cItems, VSITEMSELECTION[] rgItemSel)
    {
      // Returns E_FAIL when the caller asks for more items than its array holds; otherwise only
      // element 0 is filled, whatever cItems is.
      if (cItems > rgItemSel.Length)
      {
        return VSConstants.E_FAIL;
      }
      VSITEMSELECTION itemSel = new VSITEMSELECTION();

      // Set values in the structure
      itemSel.itemid = itemId;
      itemSel.pHier = hier;

      // Set values in the output array
      rgItemSel[0] = itemSel;
      return VSConstants.S_OK;
    }

  }
}
