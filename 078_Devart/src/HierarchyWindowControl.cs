/*
 * Adapts the Visual Studio Solution Explorer window to the IHierarchyWindow interface, so callers
 * can select, expand, inspect and delete INode items there. Window operations map the node to a
 * hierarchy and item id through VsProjUtil, then call the cached IVsUIHierarchyWindow. If either
 * the window or that mapping is missing, they do nothing and report false, zero or an empty
 * selection. Checking and hierarchy management are not offered: those members throw
 * InvalidOperationException, and the mode properties return fixed values and ignore writes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Vs;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

internal class HierarchyWindowControl : Control, IHierarchyWindow
{
	#region Fields

	/// <summary>
	/// Cached after the first successful lookup; while the window is unavailable it stays null and
	/// is looked up again on every call.
	/// </summary>
	private IVsUIHierarchyWindow solutionExplorer;
	private IVsServiceProvider vsProvider;

	#endregion

	#region Constructor

	public HierarchyWindowControl(IVsServiceProvider vsProvider)
	{
		this.vsProvider = vsProvider;
	}

	#endregion

	#region Utility methods

	/// <summary>
	/// Looks the window up through the global service provider stored under
	/// CommandSet.ServiceProviderKey, not through vsProvider. Callers test the result for null and
	/// then use the field directly.
	/// </summary>
	public IVsUIHierarchyWindow GetSolutionExplorer()
	{
		if (solutionExplorer == null)
			solutionExplorer = Devart.SytaTor.Vs.VsHelper.GetSolutionExplorer((System.IServiceProvider)ServiceManager.Globals[CommandSet.ServiceProviderKey]);
		return solutionExplorer;
	}

	/// <summary>
	/// Shared path for select, unselect, expand, collapse and label-edit requests. Returns false
	/// when the window or node mapping is missing or when the window call returns a negative
	/// HRESULT.
	/// </summary>
	private bool ExpandItem(INode node, EXPANDFLAGS flags)
	{
		if (GetSolutionExplorer() == null)
			return false;

		IVsUIHierarchy hierarchy;
		uint itemId;
		if (!VsProjUtil.Node2HierItemId(node, out hierarchy, out itemId, vsProvider))
			return false;

		// Any non-negative HRESULT counts as success, so S_FALSE also counts as succeeded.
		bool succeeded = solutionExplorer.ExpandItem(hierarchy, itemId, flags) >= 0;
		// Select and unselect requests raise SelectionChanged, expand and collapse requests
		// NodeStateChanged; an event fires only when the window call returned a non-negative result.
		if (succeeded && (flags == EXPANDFLAGS.EXPF_SelectItem || flags == EXPANDFLAGS.EXPF_AddSelectItem || flags == EXPANDFLAGS.EXPF_UnSelectItem) && SelectionChanged != null)
			SelectionChanged(this, null);
		if (succeeded && (flags == EXPANDFLAGS.EXPF_ExpandFolder || flags == EXPANDFLAGS.EXPF_CollapseFolder) && NodeStateChanged != null)
			NodeStateChanged(this, new NodeStateChangeEventArgs(node, CheckState.Unchecked, null));
		return succeeded;
	}

	/// <summary>
	/// Requests every mask bit, so the whole state word comes back. Returns 0 when the window or
	/// mapping is missing, which makes the Is... queries report false.
	/// </summary>
	private uint GetItemState(INode node)
	{
		if (GetSolutionExplorer() == null)
			return 0;

		IVsUIHierarchy hierarchy;
		uint itemId;
		if (!VsProjUtil.Node2HierItemId(node, out hierarchy, out itemId, vsProvider))
			return 0;

		uint state;
		// The HRESULT is ignored; the method returns whatever value the call wrote to state.
		solutionExplorer.GetItemState(hierarchy, itemId, uint.MaxValue, out state);
		return state;
	}

	private void OnDataObjectCreated(DataObjectCreatedArgs args)
	{
		if (DataObjectCreated != null)
			DataObjectCreated(null, args);
	}

	#endregion

	#region IHierarchyWindow members

	/// <summary>
	/// Fixed value; assignments are ignored.
	/// </summary>
	public NodeCheckMode NodeCheckMode
	{
		get { return NodeCheckMode.None; }
		set { }
	}

	public bool AllowDefaultAction
	{
		get { return true; }
		set { }
	}

	public bool MultipleSelect
	{
		get { return true; }
		set { }
	}

	/// <summary>
	/// Builds a fresh snapshot on each read. The returned array is fixed-size, so adding or
	/// removing through the IList throws NotSupportedException.
	/// </summary>
	public IList<INode> SelectedNodes
	{
		get
		{
			List<INode> nodes = new List<INode>();
			if (GetSolutionExplorer() != null)
			{
				IntPtr hierarchyPtr;
				uint itemId;
				IVsMultiItemSelect multiSelect;
				solutionExplorer.GetCurrentSelection(out hierarchyPtr, out itemId, out multiSelect);
				if (multiSelect != null)
				{
					// The single-item pointer is not used when several items are selected, so its
					// reference is released here.
					if (hierarchyPtr != IntPtr.Zero)
						Marshal.Release(hierarchyPtr);
					uint count;
					int singleHierarchy;
					multiSelect.GetSelectionInfo(out count, out singleHierarchy);
					// The array is sized from GetSelectionInfo's count. The Contains check keeps a
					// node that maps from two items from appearing twice.
					VSITEMSELECTION[] items = new VSITEMSELECTION[count];
					multiSelect.GetSelectedItems(0, count, items);
					foreach (VSITEMSELECTION item in items)
					{
						INode node = VsProjUtil.HierItemId2Node(item.pHier, item.itemid);
						if (node != null && !nodes.Contains(node))
							nodes.Add(node);
					}
				}
				else if (hierarchyPtr != IntPtr.Zero)
				{
					// Wraps the raw IUnknown before releasing the raw reference, so the wrapper
					// keeps the object alive.
					IVsHierarchy hierarchy = (IVsHierarchy)Marshal.GetObjectForIUnknown(hierarchyPtr);
					Marshal.Release(hierarchyPtr);
					if (hierarchy != null)
					{
						INode node = VsProjUtil.HierItemId2Node(hierarchy, itemId);
						if (node != null)
							nodes.Add(node);
					}
				}
			}
			return nodes.ToArray();
		}
	}

	public INode GetTopLevelNode(INode node)
	{
		return null;
	}

	public void AddHierarchy(IHierarchy hierarchy)
	{
		throw new InvalidOperationException("Method 'AddHierarchy' is not supported!");
	}

	public void RemoveHierarchy(IHierarchy hierarchy)
	{
		throw new InvalidOperationException("Method 'RemoveHierarchy' is not supported!");
	}

	public void SetNodeChecked(INode node, CheckState checkState)
	{
		throw new InvalidOperationException("Method 'SetNodeChecked' is not supported!");
	}

	public bool IsNodeChecked(INode node)
	{
		throw new InvalidOperationException("Method 'IsNodeChecked' is not supported!");
	}

	/// <summary>
	/// When clearCurrent is true the node replaces the current selection; when it is false the node
	/// is added to it.
	/// </summary>
	public void SelectNode(INode node, bool clearCurrent)
	{
		if (clearCurrent)
			ExpandItem(node, EXPANDFLAGS.EXPF_SelectItem);
		else
			ExpandItem(node, EXPANDFLAGS.EXPF_AddSelectItem);
	}

	public void DeselectNode(INode node)
	{
		ExpandItem(node, EXPANDFLAGS.EXPF_UnSelectItem);
	}

	public bool IsNodeSelected(INode node)
	{
		// Tests a single bit of the state word from GetItemState.
		return (GetItemState(node) & 2) != 0;
	}

	public void ExpandNode(INode node)
	{
		ExpandItem(node, EXPANDFLAGS.EXPF_ExpandFolder);
	}

	public void CollapseNode(INode node)
	{
		ExpandItem(node, EXPANDFLAGS.EXPF_CollapseFolder);
	}

	public bool IsNodeExpanded(INode node)
	{
		return (GetItemState(node) & 32) != 0;
	}

	/// <summary>
	/// Selects the node first, then asks the window to start label editing; a successful select
	/// raises SelectionChanged.
	/// </summary>
	public void EditNodeText(INode node)
	{
		ExpandItem(node, EXPANDFLAGS.EXPF_SelectItem);
		ExpandItem(node, EXPANDFLAGS.EXPF_EditItemLabel);
	}

	public void DeleteNode(INode node)
	{
		if (GetSolutionExplorer() == null)
			return;

		// Delete is sent only when the select succeeded, so the standard Delete command acts on
		// this node; otherwise nothing happens.
		if (ExpandItem(node, EXPANDFLAGS.EXPF_SelectItem))
		{
			IOleCommandTarget commandTarget = solutionExplorer as IOleCommandTarget;
			if (commandTarget != null)
			{
				Guid commandSet = VsMenus.guidStandardCommandSet97;
				commandTarget.Exec(ref commandSet, (uint)VSConstants.VSStd97CmdID.Delete, 0, IntPtr.Zero, IntPtr.Zero);
			}
		}
	}

	public string GetNodePath(INode node)
	{
		string path = string.Empty;
		for (; node != null; node = node.ParentNode)
		{
			if (path != string.Empty)
				path = path.Insert(0, "\u0001");
			path = path.Insert(0, node.EditText);
		}
		return path;
	}

	public event EventHandler<NodeStateChangeEventArgs> NodeStateChanged;

	public event EventHandler SelectionChanged;

	public event DataObjectCreatedEventHandler DataObjectCreated;

	#endregion
}
