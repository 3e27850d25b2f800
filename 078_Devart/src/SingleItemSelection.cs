/*
 * Presents one hierarchy item through IVsMultiItemSelect, reporting exactly one item from a single
 * hierarchy.
 */
using System.Windows.Forms;

using Devart.Shell.Controls;
using Devart.Shell.Utils;

using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;

internal sealed class SingleItemSelection : IVsMultiItemSelect
{
	Microsoft.VisualStudio.Shell.Interop.IVsHierarchy hierarchy;
	uint id;
	public SingleItemSelection(Microsoft.VisualStudio.Shell.Interop.IVsHierarchy hierarchy, uint id)
	{
		this.hierarchy = hierarchy;
		this.id = id;
	}

	public int GetSelectionInfo(
		out uint pcItems, 
		out int pfSingleHierarchy
		)
	{
		pcItems = 1;
		pfSingleHierarchy = 1;
		return Microsoft.VisualStudio.VSConstants.S_OK;
	}

	public int GetSelectedItems(
		uint grfGSI, 
		uint cItems, 
		Microsoft.VisualStudio.Shell.Interop.VSITEMSELECTION[] rgItemSel
		)
	{
		// Fails when more items are requested than the array holds; otherwise only slot 0 is
		// filled, whatever cItems and grfGSI are.
		if (cItems > rgItemSel.Length)
		{
			return Microsoft.VisualStudio.VSConstants.E_FAIL;
		}

		Microsoft.VisualStudio.Shell.Interop.VSITEMSELECTION selectedItem = new Microsoft.VisualStudio.Shell.Interop.VSITEMSELECTION();
		selectedItem.itemid = id;
		selectedItem.pHier = hierarchy;
		rgItemSel[0] = selectedItem;

		return Microsoft.VisualStudio.VSConstants.S_OK;
	}
}
