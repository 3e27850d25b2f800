/*
 * Adapts the Visual Studio Solution Explorer to the shell's IHierarchyWindow interface. Nodes are
 * mapped to a hierarchy and item id through VsProjUtil. Every select, deselect, expand, collapse
 * and label edit goes through ExpandItem, which raises SelectionChanged or NodeStateChanged when
 * the request succeeds. State queries read item state bits, and SelectedNodes maps the window's
 * current selection back to nodes. Check marks and adding or removing hierarchies throw, and
 * several options report fixed values.
 */
namespace YX
{
    using Devart.Shell;
    using Devart.Shell.Controls;
    using Devart.Shell.Vs;
    using Microsoft.VisualStudio.OLE.Interop;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Forms;

    internal class SolutionExplorerHierarchyWindow : System.Windows.Forms.Control, Devart.Shell.IHierarchyWindow
	{
      /// <summary>
      /// These raw EXPANDFLAGS values are passed as they are. ExpandItem matches flags against
      /// these exact values and the two folder flags to pick the event to raise, so any other value
      /// changes the window without an event.
      /// </summary>
      private const EXPANDFLAGS SelectAppendFlags = (EXPANDFLAGS)4;

      private const EXPANDFLAGS SelectExclusiveFlags = (EXPANDFLAGS)7;

      private const EXPANDFLAGS UnselectFlags = (EXPANDFLAGS)8;

      private const EXPANDFLAGS EditLabelFlags = (EXPANDFLAGS)13;

      /// <summary>
      /// Cached on the first successful lookup by UIHierarchyWindow; a null result is looked up
      /// again on the next access.
      /// </summary>
      private IVsUIHierarchyWindow uiHierarchyWindow;

      /// <summary>
      /// Used only to map nodes to hierarchy items; the Solution Explorer itself is found through
      /// ServiceManager.Globals.
      /// </summary>
      private Devart.Shell.Vs.IVsServiceProvider serviceProvider;

      private EventHandler<NodeStateChangeEventArgs> nodeStateChanged;

      private EventHandler selectionChanged;

      private DataObjectCreatedEventHandler dataObjectCreated;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public SolutionExplorerHierarchyWindow(Devart.Shell.Vs.IVsServiceProvider provider)
		{
			serviceProvider = provider;
		}

		/// <summary>
		/// Methods below test this property for null and then use the backing field directly, so
		/// the property must be read first.
		/// </summary>
		public IVsUIHierarchyWindow UIHierarchyWindow
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (uiHierarchyWindow == null)
				{
					uiHierarchyWindow = VsHelper.GetSolutionExplorer((System.IServiceProvider)ServiceManager.Globals[sT.Hml]);
				}
				return uiHierarchyWindow;
			}
		}

		/// <summary>
		/// Returns true only when the node maps to a hierarchy item and the window call returns a
		/// non-negative HRESULT. A missing window or an unmappable node returns false and raises no
		/// event.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
      private bool ExpandItem(INode node, EXPANDFLAGS flags)
		{
			if (UIHierarchyWindow == null)
			{
				return false;
			}
			uint itemId;
			IVsUIHierarchy hierarchy;
			if (!VsProjUtil.Node2HierItemId(node, out hierarchy, out itemId, serviceProvider))
			{
				return false;
			}
			int num = uiHierarchyWindow.ExpandItem(hierarchy, itemId, flags);
			// Select and unselect requests raise SelectionChanged. Expand and collapse requests raise
			// NodeStateChanged. Both fire only on a success HRESULT, where a negative value means
			// failure.
			if (num >= 0 && (flags == SelectAppendFlags || flags == SelectExclusiveFlags || flags == UnselectFlags) && selectionChanged != null)
			{
				selectionChanged(this, null);
			}
			if (num >= 0 && (flags == EXPANDFLAGS.EXPF_ExpandFolder || flags == EXPANDFLAGS.EXPF_CollapseFolder) && nodeStateChanged != null)
			{
				nodeStateChanged(this, new NodeStateChangeEventArgs(node, CheckState.Unchecked, null));
			}
			return num >= 0;
		}

		/// <summary>
		/// Returns zero, meaning no state bits, when the window or item cannot be found, so
		/// IsNodeSelected and IsNodeExpanded then report false. The uint.MaxValue mask asks for
		/// every state bit.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
      private __VSHIERARCHYITEMSTATE GetItemState(INode node)
		{
			if (UIHierarchyWindow == null)
			{
				return 0;
			}
			uint itemId;
			IVsUIHierarchy hierarchy;
			if (!VsProjUtil.Node2HierItemId(node, out hierarchy, out itemId, serviceProvider))
			{
				return 0;
			}
			uint state;
			uiHierarchyWindow.GetItemState(hierarchy, itemId, uint.MaxValue, out state);
			return (__VSHIERARCHYITEMSTATE)state;
		}

		/// <summary>
		/// These options report fixed values and ignore assignments.
		/// </summary>
		public NodeCheckMode NodeCheckMode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return NodeCheckMode.CheckSimple;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public bool AllowDefaultAction
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		public bool MultipleSelect
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		/// <summary>
		/// Builds a new array on every read. The array is empty when there is no window or no
		/// selection.
		/// </summary>
		public IList<INode> SelectedNodes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				List<INode> list = new List<INode>();
				INode[] result;
				if (UIHierarchyWindow != null)
				{
					IVsHierarchy ppHier;
					IntPtr ppMIS;
					uint pitemid;
					IVsMultiItemSelect ppMultiItemSel;
					// The window reports either a multi-item selection object or a single
					// hierarchy pointer with an item id. The pointer is a raw IUnknown reference,
					// and both branches release it.
					uiHierarchyWindow.GetCurrentSelection(out ppMIS, out pitemid, out ppMultiItemSel);
					if (ppMultiItemSel != null)
					{
						if (ppMIS != IntPtr.Zero)
							Marshal.Release(ppMIS);
						uint pcItems;
						int pfSingleHierarchy;
						ppMultiItemSel.GetSelectionInfo(out pcItems, out pfSingleHierarchy);
						VSITEMSELECTION[] array = new VSITEMSELECTION[pcItems];
						ppMultiItemSel.GetSelectedItems(0u, pcItems, array);
						// Items that map to no node are skipped, and a node already listed is not
						// added a second time.
						for (uint num = 0u; num < pcItems; num++)
						{
							INode iNode = VsProjUtil.HierItemId2Node(array[num].pHier, array[num].itemid);
							if (iNode != null && !list.Contains(iNode))
							{
								list.Add(iNode);
							}
						}
					}
					else if (ppMIS != IntPtr.Zero)
					{
                        // The runtime wrapper holds its own reference to the object, so releasing
                        // the raw pointer right afterwards leaves the count balanced.
                        ppHier = (IVsHierarchy)Marshal.GetObjectForIUnknown(ppMIS);
						Marshal.Release(ppMIS);
						if (ppHier != null)
						{
							INode iNode = VsProjUtil.HierItemId2Node(ppHier, pitemid);
							if (iNode != null)
							{
								list.Add(iNode);
							}
						}
					}
				}
				result = new INode[list.Count];
				for (int i = 0; i < list.Count; i++)
				{
					result[i] = list[i];
				}
				list.Clear();
				return result;
			}
		}

		/// <summary>
		/// Always null; this window does not resolve top-level nodes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public INode GetTopLevelNode(INode node)
		{
			return null;
		}

		/// <summary>
		/// The set of hierarchies is the one Solution Explorer shows, so adding or removing
		/// hierarchies throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddHierarchy(IHierarchy hierarchy)
		{
			throw new InvalidOperationException("Method 'AddHierarchy' is not supported!");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveHierarchy(IHierarchy hierarchy)
		{
			throw new InvalidOperationException("Method 'RemoveHierarchy' is not supported!");
		}

		/// <summary>
		/// Check state is not supported here; both check methods throw InvalidOperationException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetNodeChecked(INode node, CheckState checkState)
		{
			throw new InvalidOperationException("Method 'SetNodeChecked' is not supported!");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsNodeChecked(INode node)
		{
			throw new InvalidOperationException("Method 'IsNodeChecked' is not supported!");
		}

		/// <summary>
		/// Exclusive selection replaces the current selection, while append adds the node to it.
		/// Either one raises SelectionChanged on success.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
      public void SelectNode(INode node, bool append)
		{
			if (append)
			{
				ExpandItem(node, SelectAppendFlags);
				return;
			}
			ExpandItem(node, SelectExclusiveFlags);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DeselectNode(INode node)
		{
			ExpandItem(node, UnselectFlags);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsNodeSelected(INode node)
		{
			return (GetItemState(node) & __VSHIERARCHYITEMSTATE.HIS_Selected) != 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ExpandNode(INode node)
		{
			ExpandItem(node, EXPANDFLAGS.EXPF_ExpandFolder);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void CollapseNode(INode node)
		{
			ExpandItem(node, EXPANDFLAGS.EXPF_CollapseFolder);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsNodeExpanded(INode node)
		{
			return (GetItemState(node) & __VSHIERARCHYITEMSTATE.HIS_Expanded) != 0;
		}

		/// <summary>
		/// Selects the node and then requests the label edit. The select result is not checked, so
		/// the edit request is sent even if selection failed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EditNodeText(INode node)
		{
			ExpandItem(node, SelectAppendFlags);
			ExpandItem(node, EditLabelFlags);
		}

		/// <summary>
		/// Sends a standard-command-set command to the window only after the node was selected. If
		/// selection fails or the window is not a command target, nothing happens.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DeleteNode(INode node)
		{
			if (UIHierarchyWindow == null)
			{
				return;
			}
			if (ExpandItem(node, SelectAppendFlags))
			{
				IOleCommandTarget oleCommandTarget = uiHierarchyWindow as IOleCommandTarget;
				if (oleCommandTarget != null)
				{
					Guid guidStandardCommandSet = VsMenus.guidStandardCommandSet97;
					oleCommandTarget.Exec(ref guidStandardCommandSet, 17u, 0u, IntPtr.Zero, IntPtr.Zero);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetNodePath(INode node)
		{
			string text = string.Empty;
			while (node != null)
			{
				if (text != string.Empty)
				{
					text = text.Insert(0, "\u0001");
				}
				text = text.Insert(0, node.EditText);
				node = node.ParentNode;
			}
			return text;
		}

		/// <summary>
		/// Add and remove use a compare-and-swap loop. Each pass combines with the delegate just
		/// read and publishes only if the field still holds it, otherwise it retries. Concurrent
		/// subscriptions are therefore not lost, and no lock is taken.
		/// </summary>
		public event EventHandler<NodeStateChangeEventArgs> NodeStateChanged
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			add
			{
				EventHandler<NodeStateChangeEventArgs> current = nodeStateChanged;
				EventHandler<NodeStateChangeEventArgs> eventHandler;
				do
				{
                    eventHandler = current;
					EventHandler<NodeStateChangeEventArgs> value2 = (EventHandler<NodeStateChangeEventArgs>)Delegate.Combine(eventHandler, value);
                    current = Interlocked.CompareExchange(ref nodeStateChanged, value2, eventHandler);
				}
				while (current != eventHandler);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			remove
			{
				EventHandler<NodeStateChangeEventArgs> current = nodeStateChanged;
				EventHandler<NodeStateChangeEventArgs> eventHandler;
				do
				{
					eventHandler = current;
					EventHandler<NodeStateChangeEventArgs> value2 = (EventHandler<NodeStateChangeEventArgs>)Delegate.Remove(eventHandler, value);
					current = Interlocked.CompareExchange(ref nodeStateChanged, value2, eventHandler);
				}
				while (current != eventHandler);
			}
		}

		public event EventHandler SelectionChanged
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			add
			{
				EventHandler current = selectionChanged;
				EventHandler eventHandler;
				do
				{
					eventHandler = current;
					EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler, value);
					current = Interlocked.CompareExchange(ref selectionChanged, value2, eventHandler);
				}
				while (current != eventHandler);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			remove
			{
				EventHandler current = selectionChanged;
				EventHandler eventHandler;
				do
				{
					eventHandler = current;
					EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler, value);
					current = Interlocked.CompareExchange(ref selectionChanged, value2, eventHandler);
				}
				while (current != eventHandler);
			}
		}

		public event DataObjectCreatedEventHandler DataObjectCreated
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			add
			{
                DataObjectCreatedEventHandler current = dataObjectCreated;
				DataObjectCreatedEventHandler eventHandler;
				do
				{
					eventHandler = current;
					DataObjectCreatedEventHandler value2 = (DataObjectCreatedEventHandler)Delegate.Combine(eventHandler, value);
                    current = Interlocked.CompareExchange(ref dataObjectCreated, value2, eventHandler);
				}
				while (current != eventHandler);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			remove
			{
				DataObjectCreatedEventHandler current = dataObjectCreated;
				DataObjectCreatedEventHandler eventHandler;
				do
				{
					eventHandler = current;
					DataObjectCreatedEventHandler value2 = (DataObjectCreatedEventHandler)Delegate.Remove(eventHandler, value);
                    current = Interlocked.CompareExchange(ref dataObjectCreated, value2, eventHandler);
				}
				while (current != eventHandler);
			}
		}

		/// <summary>
		/// Raises the event with a null sender, unlike ExpandItem, which passes this window to its
		/// events.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnDataObjectCreated(DataObjectCreatedArgs args)
		{
			if (dataObjectCreated != null)
			{
				dataObjectCreated(null, args);
			}
		}
	}
}
