/*
 * Represents a disk folder of snippet files as a tree node whose children keep all subfolders
 * first and then all snippets, each group ordered by NodeComparer. CreateChildren scans the folder
 * and either rebuilds the children or reconciles existing ones against the scan, then recurses
 * into every subfolder. Add, remove and change events go to the owning CodeSnippetHierarchy. Merge
 * aligns this collection with another one position by position. Clone builds a deep copy through
 * ICloneableNode without touching the disk.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Common;
namespace Devart.SytaTor.ZalbeLia
{
    internal class CodeSnippetCollection : FolderItem, ICloneableNode
    {
        /// <summary>
        /// Passed on to clones so a copied root stays protected from renaming and deletion.
        /// </summary>
        private bool isRoot;
        /// <summary>
        /// One comparer orders both groups, both in the pre-sorts and in the insertion search of
        /// AddNodes.
        /// </summary>
        private NodeComparer comparer = new NodeComparer();

        public CodeSnippetCollection(string folder, bool isRoot)
            : base(folder, false)
        {
            this.isRoot = isRoot;
            this.CanEditText = this.CanDeleteNode = !isRoot;

            this.objectType = "CodeSnippetCollection";
            this.dataFormat = "CF_CODE_SNIPPET_NODE";
        }

        public override IDataObject CreateDataObject()
        {
            // When the folder is missing, no data object is produced and the caller receives null.
            if (!this.Validate())
            {
                return null;
            }

            return new DataObject(this.dataFormat, this);
        }

        public override string ToString()
        {
            return this.Name;
        }

        public void UpdateHasNodesFlag()
        {
            // Must be called after InnerList changes, as AddNode, CreateChildren and Clone do, or
            // HasNodes goes stale.
            this.HasNodes = (this.InnerList.Count != 0);
        }

        /// <summary>
        /// A match is taken out of source so it is not added a second time, and an unmatched
        /// existing node is queued in removed. After all children are checked, source holds only
        /// items that are new on disk.
        /// </summary>
        private void FillUsingMatches(List<Devart.Shell.INode> source, List<Devart.Shell.INode> removed, Devart.Shell.INode node, CodeSnippetHierarchy hierarchy)
        {
            int index = source.FindIndex(match => hierarchy.IsEqual(match, node));
            if (index < 0)
            {
                removed.Add(node);
            }
            else
            {
                source.RemoveAt(index);
            }
        }

        /// <summary>
        /// Equals the number of leading folders. [F1, F2, S1] gives 2, [F1] gives 1 (Count), and an
        /// empty list gives 0.
        /// </summary>
        private int GetFirstSnippetNodeIndex()
        {
            int index = this.InnerList.Count;
            for (int i = 0; i < this.InnerList.Count; ++i)
            {
                if (this.InnerList[i] is CodeSnippetNode)
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        /// <summary>
        /// Each node goes before the first item of its own group that compares greater, or at the
        /// group's end. Folders search [0, snippetsStart) and snippets search [snippetsStart,
        /// Count). Example: with folders [A, C] and snippet [x], folder B gets range 0..2 and is
        /// not less than A but is less than C, so it is inserted at 1.
        /// </summary>
        private void AddNodes(List<Devart.Shell.INode> nodes, bool isFolder, CodeSnippetHierarchy hierarchy)
        {
            int snippetsStart = this.GetFirstSnippetNodeIndex();
            for (int i = 0; i < nodes.Count; ++i)
            {
                INode node = nodes[i];
                int start;
                int end;
                if (isFolder)
                {
                    start = 0;
                    end = snippetsStart;
                }
                else
                {
                    start = snippetsStart;
                    end = this.InnerList.Count;
                }
                int index = end;
                for (int j = start; j < end; ++j)
                {
                    INode n = (INode)this.InnerList[j];
                    if (this.comparer.Compare(node, n) < 0)
                    {
                        index = j;
                        break;
                    }
                }
                this.InnerList.Insert(index, node);
                hierarchy.OnNodeAdded(node);

                // A folder inserted into the front block pushes every snippet one place right. A
                // snippet insert leaves the boundary where it is.
                if (isFolder)
                {
                    ++snippetsStart;
                }
            }
        }

        public void AddNode(INode node)
        {
            node.ParentNode = this;
            node.ParentHierarchy = this.ParentHierarchy;
            // The node's type picks the group it is inserted into.
            this.AddNodes(new List<INode>() { node }, node is CodeSnippetCollection, (CodeSnippetHierarchy)this.ParentHierarchy);
            this.UpdateHasNodesFlag();
        }

        private void Sort()
        {
            // Sorting the two ranges separately keeps folders ahead of snippets. With no snippets,
            // the second range has length zero.
            int snippetsStart = this.GetFirstSnippetNodeIndex();
            if (snippetsStart != 0)
            {
                this.InnerList.Sort(0, snippetsStart, this.comparer);
                this.InnerList.Sort(snippetsStart, this.InnerList.Count - snippetsStart, this.comparer);
            }
            else
            {
                this.InnerList.Sort(0, this.InnerList.Count, this.comparer);
            }
        }

        public override void CreateChildren(IList list)
        {
            // Only a null argument triggers the scan, and the recursive calls pass null. Any
            // non-null list returns without changes.
            if (list != null)
            {
                return;
            }

            CodeSnippetHierarchy hierarchy = (CodeSnippetHierarchy)this.ParentHierarchy;

            string[] directories = Directory.GetDirectories(this.Path);
            string[] files = Directory.GetFiles(this.Path, string.Format("*{0}", ".snippet"));

            var folders = new List<Devart.Shell.INode>(directories.Length);
            var snippets = new List<Devart.Shell.INode>(files.Length);
            var removed = new List<Devart.Shell.INode>();

            foreach (string dir in directories)
            {
                CodeSnippetCollection collection = new CodeSnippetCollection(dir, false);
                collection.ParentNode = this;
                collection.ParentHierarchy = hierarchy;
                folders.Add(collection);
            }

            foreach (string file in files)
            {
                CodeSnippetNode node = new CodeSnippetNode(file);
                node.ParentNode = this;
                node.ParentHierarchy = hierarchy;
                CodeSnippetNode snippetNode = node;
                // Files whose Snippet comes back null are left out of the tree.
                if (snippetNode.Snippet != null)
                {
                    snippets.Add(snippetNode);
                }
            }

            folders.Sort(this.comparer);
            snippets.Sort(this.comparer);

            // Without a hierarchy window, the children are cleared and refilled. With one,
            // matching node objects are kept in place and only the differences produce
            // OnNodeRemoved and OnNodeAdded.
            if (hierarchy.HierarchyWindow == null)
            {
                this.Clear();
                this.AddNodes(folders, true, hierarchy);
                this.AddNodes(snippets, false, hierarchy);
            }
            else
            {
                foreach (INode node in this.InnerList)
                {
                    if (node is CodeSnippetCollection)
                    {
                        this.FillUsingMatches(folders, removed, node, hierarchy);
                    }
                    else if (node is CodeSnippetNode)
                    {
                        this.FillUsingMatches(snippets, removed, node, hierarchy);
                    }
                }

                // Removal is done after the foreach above, because changing InnerList during that
                // enumeration would invalidate its enumerator.
                foreach (INode node in removed)
                {
                    this.InnerList.Remove(node);
                    hierarchy.OnNodeRemoved(node);
                }

                // Folders are inserted before snippets, so the snippet boundary is final when the
                // snippets are placed.
                this.AddNodes(folders, true, hierarchy);
                this.AddNodes(snippets, false, hierarchy);
            }

            // Every subfolder, whether kept or new, rescans its own directory, so the whole
            // subtree is refreshed.
            for (int i = 0; i < this.InnerList.Count; ++i)
            {
                CodeSnippetCollection folder = this.InnerList[i] as CodeSnippetCollection;
                if (folder != null)
                {
                    folder.CreateChildren(null);
                }
            }

            this.UpdateHasNodesFlag();
        }

        protected override FolderItem CreateNewFolder(string path)
        {
            return new CodeSnippetCollection(path, false);
        }

        internal bool Validate()
        {
            // A missing or inaccessible folder gets overlay 45 and a status refresh. An overlay of
            // -1 means none is shown, and the refresh happens only when that value actually
            // changes.
            if (!this.Exists)
            {
                this.OverlayIndex = 45;
                this.ParentHierarchy.UpdateNodeStatus(this);
                Tracer.WriteInfoLine("Corresponding folder doesn't exist or you don't have enough permition");
                return false;
            }
            else if (this.OverlayIndex != -1)
            {
                this.OverlayIndex = -1;
                this.ParentHierarchy.UpdateNodeStatus(this);
            }
            return true;
        }

        /// <summary>
        /// Puts any folder before any snippet, the same order AddNodes keeps. A result of 0
        /// therefore only occurs for two nodes of the same kind.
        /// </summary>
        private int CompareNodes(Devart.Shell.INode node1, Devart.Shell.INode node2)
        {
            if (node1 is CodeSnippetCollection && node2 is CodeSnippetNode)
            {
                return -1;
            }
            else if (node1 is CodeSnippetNode && node2 is CodeSnippetCollection)
            {
                return 1;
            }
            else
            {
                return this.comparer.Compare(node1, node2);
            }
        }

        /// <summary>
        /// Because CompareNodes returned 0, node has the same kind as source, so the cast matches.
        /// </summary>
        private void UpdateItem(Devart.Shell.INode source, Devart.Shell.INode node)
        {
            CodeSnippetCollection folder = source as CodeSnippetCollection;
            if (folder != null)
            {
                ((CodeSnippetCollection)node).Merge((CodeSnippetCollection)folder);
                return;
            }

            CodeSnippetNode snippetNode = source as CodeSnippetNode;
            if (snippetNode != null)
            {
                ((CodeSnippetNode)node).Merge((CodeSnippetNode)snippetNode);
            }
        }

        /// <summary>
        /// Walks both lists by index and assumes both are ordered by CompareNodes. If the source
        /// item is smaller, it is missing here and a clone is inserted at i. If it is larger, the
        /// local item is absent from source, so it is removed and i steps back to recheck the same
        /// source item. If they are equal, the item is merged and OnNodeChanged is raised. Example:
        /// this [A, C] and source [A, B, C] give merge A, insert B, merge C.
        /// </summary>
        public void Merge(CodeSnippetCollection source)
        {
            CodeSnippetHierarchy hierarchy = (CodeSnippetHierarchy)this.ParentHierarchy;
            for (int i = 0; i < source.InnerList.Count; ++i)
            {
                INode sourceItem = (INode)source.InnerList[i];
                if (i < this.InnerList.Count)
                {
                    INode thisItem = (INode)this.InnerList[i];
                    int result = this.CompareNodes(sourceItem, thisItem);
                    if (result < 0)
                    {
                        INode newItem = this.CloneItem(sourceItem, this, hierarchy);
                        this.InnerList.Insert(i, newItem);
                        this.InsertNode(hierarchy, newItem);
                    }
                    else if (result > 0)
                    {
                        this.InnerList.RemoveAt(i--);
                        hierarchy.OnNodeRemoved(thisItem);
                    }
                    else if (result == 0)
                    {
                        this.UpdateItem(sourceItem, thisItem);
                        hierarchy.OnNodeChanged(thisItem);
                    }
                }
                else
                {
                    INode newItem = this.CloneItem(sourceItem, this, hierarchy);
                    this.InnerList.Add(newItem);
                    this.InsertNode(hierarchy, newItem);
                }
            }

            // Local items past the end of source had no counterpart. They are removed from the end
            // backward so the remaining indices stay valid.
            if (this.InnerList.Count > source.InnerList.Count)
            {
                for (int i = this.InnerList.Count - 1; i >= source.InnerList.Count; --i)
                {
                    INode thisItem = (INode)this.InnerList[i];
                    this.InnerList.RemoveAt(i);
                    hierarchy.OnNodeRemoved(thisItem);
                }
            }
        }

        /// <summary>
        /// A cloned folder arrives with its subtree already filled, so the node and all of its
        /// descendants are announced recursively.
        /// </summary>
        private void InsertNode(CodeSnippetHierarchy hierarchy, Devart.Shell.INode newNode)
        {
            hierarchy.OnNodeAdded(newNode);
            CodeSnippetCollection folder = newNode as CodeSnippetCollection;
            if (folder != null)
            {
                foreach (INode node in folder.InnerList)
                {
                    this.InsertNode(hierarchy, node);
                }
            }
        }

        private Devart.Shell.INode CloneItem(Devart.Shell.INode source, Devart.Shell.INode parent, Devart.Shell.IHierarchy hierarchy)
        {
            Devart.Shell.INode result = null;
            // Returns null when the source does not implement ICloneableNode.
            ICloneableNode cloneableNode = source as ICloneableNode;
            if (cloneableNode != null)
            {
                result = cloneableNode.Clone(parent, hierarchy);
            }
            return result;
        }

        public Devart.Shell.INode Clone(Devart.Shell.INode parentNode, Devart.Shell.IHierarchy hierarchy)
        {
            // Copies only the in-memory children, in their current order, and skips any child that
            // cannot be cloned. The expansion state is carried over.
            CodeSnippetCollection copy = new CodeSnippetCollection(this.Path, this.isRoot);
            copy.ParentNode = parentNode;
            copy.ParentHierarchy = hierarchy;
            foreach (Devart.Shell.INode innerNode in this.InnerList)
            {
                Devart.Shell.INode innerCopy = this.CloneItem(innerNode, copy, hierarchy);
                if (innerCopy != null)
                {
                    copy.InnerList.Add(innerCopy);
                }
            }
            copy.UpdateHasNodesFlag();
            copy.IsExpanded = this.IsExpanded;
            return copy;
        }
    }
}
