/*
 * Presents one hierarchy item as a multi-item selection, so code that expects IVsMultiItemSelect
 * can handle a single selected node. It always reports one item from one hierarchy.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.Shell.Vs
{
	internal sealed class SingleItemSelection : IVsMultiItemSelect
	{
		private IVsHierarchy hierarchy;
		private uint itemId;

		public SingleItemSelection(IVsHierarchy hierarchy, uint itemId)
		{
			this.hierarchy = hierarchy;
			this.itemId = itemId;
		}

		public int GetSelectionInfo(out uint pcItems, out int pfSingleHierarchy)
		{
			pcItems = 1;
			pfSingleHierarchy = 1;
			return VSConstants.S_OK;
		}

		public int GetSelectedItems(uint grfGSI, uint cItems, VSITEMSELECTION[] rgItemSel)
		{
			// Fails only when more items are requested than the array holds; otherwise only index
			// 0 is written, whatever cItems and grfGSI say.
			if (cItems > rgItemSel.Length)
				return VSConstants.E_FAIL;

			VSITEMSELECTION item = new VSITEMSELECTION();
			item.itemid = itemId;
			item.pHier = hierarchy;
			rgItemSel[0] = item;
			return VSConstants.S_OK;
		}
	}
}
