/*
 * Presents the Visual Studio Solution Explorer through the shell's IHierarchyWindow interface.
 * VsSolutionExplorerWindow is a tool window whose hosted control is a VsHierarchyWindow. That
 * control drives the existing Solution Explorer hierarchy window, mapping each INode to a
 * hierarchy and item id through VsProjUtil. Selecting, expanding, collapsing and editing all go
 * through ExpandItem, which raises SelectionChanged or NodeStateChanged after a successful call
 * depending on the flag bits. Checking nodes and adding or removing hierarchies throw
 * InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.Shell.Vs
{
	class VsSolutionExplorerWindow : VsToolWindow
	{
        VsHierarchyWindow hierWindow;

        public VsSolutionExplorerWindow(IVsServiceProvider serviceProvider, Guid id, string caption, Image icon)
                                                : base(serviceProvider, Guid.Empty, id, caption, icon)
        {
            // The Solution Explorer itself is not looked up here; the control resolves it on first
            // use.
            hierWindow = new VsHierarchyWindow(serviceProvider);
        }

        public override Control HostedControl
        {
            get { return hierWindow; }
        }

        public override bool IsControlCreated
        {
            // Reports true whether or not the hosted control's handle exists.
            get { return true; }
        }
    }

    class VsHierarchyWindow : Control, IHierarchyWindow
    {
        private const EXPANDFLAGS DeselectItemFlags = (EXPANDFLAGS)8;
        private const EXPANDFLAGS EditItemFlags = (EXPANDFLAGS)13;
        /// <summary>
        /// ExpandItem raises SelectionChanged when the flags share a bit with 15 and
        /// NodeStateChanged when they share a bit with 3: DeselectItemFlags 8 gives 8 and 0, so
        /// only SelectionChanged, while EditItemFlags 13 gives 13 and 1, so both.
        /// </summary>
        private const int SelectionChangeFlagsMask = 15;
        private const int NodeStateChangeFlagsMask = 3;
        /// <summary>
        /// Bits tested against the state returned by GetItemState.
        /// </summary>
        private const int ItemStateSelectedMask = 2;
        private const int ItemStateExpandedMask = 32;
        /// <summary>
        /// Sent to the explorer in the standard 97 command set by DeleteNode.
        /// </summary>
        private const uint DeleteCommandId = 17;

        IVsUIHierarchyWindow explorer;
        IVsServiceProvider serviceProvider;

        public VsHierarchyWindow(IVsServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Resolved through the global service provider in ServiceManager.Globals, not the one
        /// passed to the constructor; the result is cached, and the lookup is retried on each
        /// access while it stays null.
        /// </summary>
        public IVsUIHierarchyWindow SolutionExplorer
        {
            get
            {
                if (explorer == null)
                    explorer = VsHelper.GetSolutionExplorer((System.IServiceProvider)ServiceManager.Globals[Constants.ServiceProvider]);
                return explorer;
            }
        }

        #region Helpers

        /// <summary>
        /// Returns false when the explorer is unavailable or the node cannot be mapped; any
        /// non-negative HRESULT counts as success and triggers the events.
        /// </summary>
        private bool ExpandItem(INode node, EXPANDFLAGS flags)
        {
            if (SolutionExplorer == null)
                return false;

            uint itemId;
            IVsUIHierarchy hierarchy;
            if (!VsProjUtil.Node2HierItemId(node, out hierarchy, out itemId, serviceProvider))
                return false;
            // The explorer field is non-null here because the SolutionExplorer check above filled
            // it.
            int hr = explorer.ExpandItem(hierarchy, itemId, flags);
            if ((hr >= 0) && (((int)flags & SelectionChangeFlagsMask) != 0)
                && SelectionChanged != null)
                SelectionChanged(this, null);
            if ((hr >= 0) && (((int)flags & NodeStateChangeFlagsMask) != 0)
                && NodeStateChanged != null)
                NodeStateChanged(this, new NodeStateChangeEventArgs(node, CheckState.Unchecked, null));
            return (hr >= 0);
        }

        /// <summary>
        /// Returns 0 when the explorer or mapping is missing, so both state masks read as unset;
        /// uint.MaxValue requests all state bits, and the HRESULT is not checked.
        /// </summary>
        private __VSHIERARCHYITEMSTATE GetItemState(INode node)
        {
            if (SolutionExplorer == null)
                return 0;

            uint itemId;
            IVsUIHierarchy hierarchy;
            if (!VsProjUtil.Node2HierItemId(node, out hierarchy, out itemId, serviceProvider))
                return 0;
            uint pdwItemState;
            explorer.GetItemState(hierarchy, itemId, uint.MaxValue, out pdwItemState);
            return (__VSHIERARCHYITEMSTATE)pdwItemState;
        }
        #endregion

        #region IHierarchyWindow Members

        /// <summary>
        /// This property and the two below return fixed values, and their setters discard what is
        /// assigned.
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
        /// GetCurrentSelection returns either a multi-select object or a single hierarchy pointer
        /// with an item id; the raw pointer is an owned COM reference and is released in both
        /// branches.
        /// </summary>
        public IList<INode> SelectedNodes
        {
            get
            {
                List<INode> nodes = new List<INode>();
                if (SolutionExplorer != null)
                {
                    IntPtr ppHier;
                    uint id;
                    IVsMultiItemSelect multiSelect;
                    explorer.GetCurrentSelection(out ppHier, out id, out multiSelect);
                    if (multiSelect != null)
                    {
                        if (ppHier != IntPtr.Zero)
                            System.Runtime.InteropServices.Marshal.Release(ppHier);
                        int selCount;
                        uint itemCount;
                        multiSelect.GetSelectionInfo(out itemCount, out selCount);
                        // Sized by the item count; nodes that cannot be mapped are dropped, and
                        // duplicates are filtered out.
                        VSITEMSELECTION[] selections = new VSITEMSELECTION[itemCount];
                        multiSelect.GetSelectedItems(0, itemCount, selections);
                        for (uint k = 0; k < itemCount; k++)
                        {
                            INode node = VsProjUtil.HierItemId2Node(selections[k].pHier, selections[k].itemid);
                            if ((node != null) && (!nodes.Contains(node)))
                                nodes.Add(node);
                        }
                    }
                    else if (ppHier != IntPtr.Zero)
                    {
                        // The pointer is wrapped in a runtime callable wrapper before the raw
                        // reference is released, so the hierarchy object stays usable.
                        IVsHierarchy hierarchy = (IVsHierarchy)System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(ppHier);
                        System.Runtime.InteropServices.Marshal.Release(ppHier);
                        if (hierarchy != null)
                        {
                            INode node = VsProjUtil.HierItemId2Node(hierarchy, id);
                            if (node != null)
                                nodes.Add(node);
                        }
                    }
                }
                // An empty array is returned when there is no explorer or nothing is selected.
                INode[] Result = new INode[nodes.Count];
                for (int i = 0; i < nodes.Count; i++)
                    Result[i] = nodes[i];
                nodes.Clear();
                return Result;
            }
        }

        /// <summary>
        /// Returns null for every node.
        /// </summary>
        public INode GetTopLevelNode(INode node)
        {
            return null;    // not supported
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
        /// With clearCurrent the node is only selected; otherwise the folder is also expanded and
        /// its parents opened to bring it into view.
        /// </summary>
        public void SelectNode(INode node, bool clearCurrent)
        {
            if (clearCurrent)
                ExpandItem(node, EXPANDFLAGS.EXPF_SelectItem);
            else
                ExpandItem(node, EXPANDFLAGS.EXPF_ExpandFolder|EXPANDFLAGS.EXPF_ExpandParentsToShowItem|EXPANDFLAGS.EXPF_SelectItem);
        }

        public void DeselectNode(INode node)
        {
            ExpandItem(node, DeselectItemFlags);
        }

        public bool IsNodeSelected(INode node)
        {
            return ((int)GetItemState(node) & ItemStateSelectedMask) != 0;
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
            return ((int)GetItemState(node) & ItemStateExpandedMask) != 0;
        }

        public void EditNodeText(INode node)
        {
            ExpandItem(node, EditItemFlags);
        }

        /// <summary>
        /// Selects the node first and then runs the delete command on the explorer, so the command
        /// acts on that selection. Nothing is deleted if selecting fails or the explorer does not
        /// implement IOleCommandTarget.
        /// </summary>
        public void DeleteNode(INode node)
        {
            if (SolutionExplorer == null)
                return;

            if (ExpandItem(node, EXPANDFLAGS.EXPF_SelectItem))
            {
                Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget target = explorer as Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget;
                if (target != null)
                {
                    Guid commandGroup = Microsoft.VisualStudio.Shell.VsMenus.guidStandardCommandSet97;
                    target.Exec(ref commandGroup, DeleteCommandId, 0, IntPtr.Zero, IntPtr.Zero);
                }
            }
        }

        /// <summary>
        /// Prepends each ancestor's EditText, joined by the \x1 character, so a root "A" with a
        /// child "B" gives "A\x1B"; a null node gives an empty string.
        /// </summary>
        public string GetNodePath(INode node)
        {
            string Result = string.Empty;
            while (node != null)
            {
                if (Result != string.Empty)
                    Result = Result.Insert(0, "\x1");
                Result = Result.Insert(0, node.EditText);
                node = node.ParentNode;
            }
            return Result;
        }

        public event System.EventHandler<NodeStateChangeEventArgs> NodeStateChanged;
        public event EventHandler SelectionChanged;
        public event DataObjectCreatedEventHandler DataObjectCreated;

        /// <summary>
        /// Raises DataObjectCreated with a null sender.
        /// </summary>
        void OnDataObjectCreated(DataObjectCreatedArgs args)
        {
            if (DataObjectCreated != null)
                DataObjectCreated(null, args);
        }

        #endregion
    }
}
