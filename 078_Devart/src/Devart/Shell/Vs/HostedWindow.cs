/*
 * Exposes the IDE's Solution Explorer through the shell's IHierarchyWindow interface, so code
 * written against that interface can select, expand, collapse, rename and delete project items
 * there. VsHostedToolWindow hands out a FakeWindow as its hosted control, and FakeWindow forwards
 * each operation to the Solution Explorer's IVsUIHierarchyWindow, which it looks up lazily. Each
 * node is first mapped to a hierarchy and item id through VsProjUtil; nodes that cannot be mapped
 * make the operation return false or an empty state. SelectionChanged and NodeStateChanged are
 * raised only from ExpandItem, after a call that succeeded.
 */
using System.Windows.Forms;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;


namespace Devart.Shell.Vs
{
    using Devart.Shell;

    class VsHostedToolWindow : VsBaseToolWindow
    {
        private FakeWindow _control;
        #region Constructors

        public VsHostedToolWindow(IVsServiceProvider serviceProvider, Guid guidwindow, string caption, System.Drawing.Image icon)
            : base(serviceProvider, Guid.Empty, guidwindow, caption, icon)
        {
            // The FakeWindow is built eagerly with the same provider, so HostedControl never
            // returns null.
            _control = new FakeWindow(serviceProvider);
        }

        #endregion

        #region Overriden Methods and Properties

        public override Control HostedControl
        {
            get
            {
                return _control;
            }
        }

        /// <summary>
        /// Reports true from construction on, since the hosted control already exists once the
        /// constructor ends.
        /// </summary>
        public override bool IsControlCreated
        {
            get { return true; }
        }

        #endregion        
    }

    class FakeWindow : Control, IHierarchyWindow
    {
        #region Private Variables
        /// <summary>
        /// Cache for the Solution Explorer window, filled by HierWindow; ExpandItem and
        /// GetItemState read it directly only after HierWindow has returned non-null.
        /// </summary>
        IVsUIHierarchyWindow htw;
        /// <summary>
        /// Provider passed to VsProjUtil when mapping nodes to hierarchy items.
        /// </summary>
        IVsServiceProvider _serviceProvider;

        private EventHandler<NodeStateChangeEventArgs> onNodeStateChanged;
        private EventHandler onSelectionChanged;
        private DataObjectCreatedEventHandler dataObjectCreated;
        #endregion

        #region Constructor
        public FakeWindow(IVsServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;            
        }
        #endregion
        #region Properties

        public IVsUIHierarchyWindow HierWindow
        {
            get
            {
                // The lookup goes through the global service provider in ServiceManager, not
                // _serviceProvider; a null result is not cached, so the lookup repeats on every
                // access until the window is found.
                if (htw == null)
                    htw = VsHelper.GetSolutionExplorer((IServiceProvider)ServiceManager.Globals[GlobalServiceType.ServiceProvider]);
                return htw;
            }

        }

        /// <summary>
        /// Shared path for all selection, expansion and label-edit requests: maps the node to a
        /// hierarchy item, passes the flags to the window and returns whether the call succeeded,
        /// raising the matching events on success.
        /// </summary>
        private bool ExpandItem(INode node, EXPANDFLAGS flags)
        {
            if (HierWindow == null)
                return false;

            uint hierItemId;
            IVsUIHierarchy imgHier;
            if (!VsProjUtil.Node2HierItemId(node, out imgHier, out hierItemId, _serviceProvider))
                return false;

            // The result is an HRESULT, so any non-negative value counts as success.
            int result = htw.ExpandItem(imgHier, hierItemId, flags);

            // Only SelectItem and UnCutHighlightItem raise SelectionChanged, with null event args;
            // AddSelectItem and UnSelectItem change the selection without raising it.
            if (result >= 0 && (((int)flags & ((int)EXPANDFLAGS.EXPF_SelectItem | (int)EXPANDFLAGS.EXPF_UnCutHighlightItem)) != 0) && (onSelectionChanged != null))
                onSelectionChanged(this, null);

            // Expanding a folder or its parents raises NodeStateChanged with CheckState.Unchecked;
            // collapsing raises nothing.
            if (result >= 0 && (((int)flags & ((int)EXPANDFLAGS.EXPF_ExpandFolder | (int)EXPANDFLAGS.EXPF_ExpandParentsToShowItem)) != 0) && (onNodeStateChanged != null))
                onNodeStateChanged(this, new NodeStateChangeEventArgs(node, CheckState.Unchecked, null));

            return result >= 0;
        }

        /// <summary>
        /// Returns the item's state bits, or 0 when the window is missing or the node cannot be
        /// mapped, which the IsNode... checks read as false.
        /// </summary>
        private __VSHIERARCHYITEMSTATE GetItemState(INode node)
        {
            if (HierWindow == null)
                return 0;

            uint hierItemId;
            IVsUIHierarchy imgHier;
            if (!VsProjUtil.Node2HierItemId(node, out imgHier, out hierItemId, _serviceProvider))
                return 0;

            uint res;
            // A mask of uint.MaxValue asks for every state bit at once; callers test single bits
            // afterwards.
            htw.GetItemState(imgHier, hierItemId, uint.MaxValue, out res);

            return (__VSHIERARCHYITEMSTATE)res;
        }

        #endregion
        #region IHierarchyWindow Members

        /// <summary>
        /// The check mode and the two flags below are fixed values; their setters discard what they
        /// are given.
        /// </summary>
        public NodeCheckMode NodeCheckMode
        {
            get
            {
                return NodeCheckMode.Single;
            }
            set
            {
            }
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

        public IList<INode> SelectedNodes
        {
            get 
            {
                List<INode> nodes = new List<INode>();
                if (HierWindow != null)
                {
                    uint dw = 0;
                    IntPtr intPtr;
                    IVsMultiItemSelect itemSelect;

                    // The window reports either a multi-select object or, for a single item, a
                    // hierarchy pointer with its item id in dw.
                    HierWindow.GetCurrentSelection(out intPtr, out dw, out itemSelect); //this method for multi-select
                    
                    if (itemSelect != null)
                    {
                        INode node = null;
                        int fSingleHier;
                        uint pitemidNext;
                        itemSelect.GetSelectionInfo(out pitemidNext, out fSingleHier);
                        // pitemidNext holds the number of selected items, so the array and the
                        // loop cover the whole selection.
                        VSITEMSELECTION[] selections = new VSITEMSELECTION[pitemidNext];
                        itemSelect.GetSelectedItems(0, pitemidNext, selections);
                        for (uint i = 0; i < pitemidNext; i++)
                        {
                            node = VsProjUtil.HierItemId2Node(selections[i].pHier, selections[i].itemid);
                            // Items that map to no node are skipped, and a node reached through
                            // several hierarchy items is added once.
                            if ((node != null) && (!nodes.Contains(node)))
                                nodes.Add(node);
                        }
                        selections = null;
                        itemSelect = null;
                    }
                    else if (intPtr != IntPtr.Zero)
                    {
                        IVsHierarchy pph = (IVsHierarchy)Marshal.GetObjectForIUnknown(intPtr);
                        // The pointer from GetCurrentSelection carries a reference that the
                        // managed wrapper does not own, so it is released right after the wrapper
                        // is made.
                        Marshal.Release(intPtr);
                        if (pph != null)
                        {
                            INode node = VsProjUtil.HierItemId2Node(pph, dw);
                            if (node != null)
                                nodes.Add(node);
                            pph = null;
                        }
                    }
                }
                // The result is a fixed-size array, so callers can read and replace entries but
                // Add or Remove on the returned list throws.
                INode[] result = new INode[nodes.Count];
                for (int i = 0; i < nodes.Count; i++)
                    result[i] = nodes[i];
                nodes.Clear(); 
                nodes = null;

                return result;
            }
        }

        /// <summary>
        /// Always returns null.
        /// </summary>
        public INode GetTopLevelNode(INode node)
        {
            return null;
        }

        public void AddHierarchy(IHierarchy hier)
        {
            throw new InvalidOperationException("Method 'AddHierarchy' is not supported!");
        }

        public void RemoveHierarchy(IHierarchy hier)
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
        /// SelectItem replaces the current selection while AddSelectItem extends it.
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
            return ((int)(GetItemState(node) & __VSHIERARCHYITEMSTATE.HIS_Selected) != 0);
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
            return ((int)(GetItemState(node) & __VSHIERARCHYITEMSTATE.HIS_Expanded) != 0);
        }

        /// <summary>
        /// The first call selects the node alone; the second keeps it selected and opens its label
        /// for in-place editing, so SelectionChanged fires twice.
        /// </summary>
        public void EditNodeText(INode node)
        {
            ExpandItem(node, EXPANDFLAGS.EXPF_SelectItem);
            ExpandItem(node, EXPANDFLAGS.EXPF_SelectItem | EXPANDFLAGS.EXPF_EditItemLabel);
        }

        public void DeleteNode(INode node)
        {
            if (HierWindow == null)
                return;

            // The Delete command acts on the window's selection, so the node is selected first and
            // nothing is deleted when that selection fails.
            if (ExpandItem(node, EXPANDFLAGS.EXPF_SelectItem))
            {
                IOleCommandTarget oct = HierWindow as IOleCommandTarget;
                if (oct != null)
                {
                    Guid guidGroup = VsMenus.guidStandardCommandSet97;
                    oct.Exec(ref guidGroup, (uint)VSConstants.VSStd97CmdID.Delete, 0,
                        System.IntPtr.Zero, System.IntPtr.Zero);
                }
            }
        }

        /// <summary>
        /// Builds the path from the node up to its root, joining EditText values with the U+0001
        /// character; for a node "Table1" under "Tables" under "Db" the result is "Db", U+0001,
        /// "Tables", U+0001, "Table1", and a null node gives an empty string.
        /// </summary>
        public string GetNodePath(INode node)
        {
            string result = string.Empty;
            while (node != null)
            {
                if (result != string.Empty)
                    result = result.Insert(0, "\u0001");
                result = result.Insert(0, node.EditText);
                node = node.ParentNode;
            }
            return result;
        }

        public event EventHandler<NodeStateChangeEventArgs> NodeStateChanged
        {
            add { onNodeStateChanged += value; }
            remove { onNodeStateChanged -= value; }
        }

        public event EventHandler SelectionChanged
        {
            add { onSelectionChanged += value; }
            remove { onSelectionChanged -= value; }
        }

        #region IDataObjectCreator Members

        public event DataObjectCreatedEventHandler DataObjectCreated
        {
            add
            {
                dataObjectCreated += value;
            }
            remove
            {
                dataObjectCreated -= value;
            }
        }

        private void OnDataObjectCreated(DataObjectCreatedArgs e)
        {
            // Subscribers receive a null sender.
            if (dataObjectCreated != null)
                dataObjectCreated(null, e);
        }

        #endregion

        #endregion
    }
}
