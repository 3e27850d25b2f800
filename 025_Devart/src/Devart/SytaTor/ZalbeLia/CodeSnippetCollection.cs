/*
 * Mirrors a folder on disk as a sorted tree node, with subfolder nodes first and snippet-file
 * nodes after them. CreateChildren reads the folder and sorts both groups with NodeComparer. It
 * then either rebuilds the child list or, when a hierarchy window is attached, compares the scan
 * with the current children so that only removed and new nodes raise events through
 * CodeSnippetHierarchy. AddNodes inserts each node in order within its own block. Merge makes this
 * tree match a second one index by index, and Clone copies a tree for another hierarchy.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Devart.Shell.Common;
using Devart.Shell;
using System.Windows.Forms;
using Devart.SytaTor.UI.FindReplace;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// InnerList keeps every CodeSnippetCollection ahead of every CodeSnippetNode; AddNodes,
	/// SortInnerList and CompareNodes keep this split and rely on it.
	/// </summary>
	internal class CodeSnippetCollection : FolderItem, ICloneableNode
	{
		const string CodeTemplateCollection_No_Folder = "Corresponding folder doesn't exist or you don't have enough permition";
		/// <summary>
		/// Validate sets this overlay when the folder is missing, and the hierarchy's DropNode
		/// checks for it to refuse a drop target.
		/// </summary>
		internal const int RedOverlayIndex = 45;
		private bool isRoot;
		private NodeComparer comparer = new NodeComparer();

		public CodeSnippetCollection(string folder, bool isRoot)
			: base(folder, false)
		{
			this.isRoot = isRoot;
			// The root collection can be neither renamed nor deleted.
			CanEditText = CanDeleteNode = !isRoot;
			objectType = "CodeSnippetCollection";
			dataFormat = "CF_CODE_SNIPPET_NODE";
		}

		public override IDataObject CreateDataObject()
		{
			// A missing folder yields null, so nothing is put on the clipboard or dragged, and
			// Validate marks the node red.
			if (!Validate())
				return null;
			return new DataObject(dataFormat, this);
		}

		public override string ToString()
		{
			return Name;
		}

		public void UpdateHasNodesFlag()
		{
			// FolderItem.HasNodes counts InnerList itself, so the flag is always current.
		}

		/// <summary>
		/// Looks for node's counterpart in the freshly scanned list. A match is taken out of
		/// nodeList, so AddNodes later inserts only new entries; an unmatched node is queued for
		/// removal. Example: old children {A,B} and scanned {B,C} put A in nodesToRemove and drop B
		/// from the scan, leaving C to be added.
		/// </summary>
		private void CheckNodeRemove(List<INode> nodeList, List<INode> nodesToRemove, INode node, CodeSnippetHierarchy hierarchy)
		{
			int index = nodeList.FindIndex(match => hierarchy.IsEqual(match, node));
			if (index < 0)
				nodesToRemove.Add(node);
			else
				nodeList.RemoveAt(index);
		}

		/// <summary>
		/// Returns InnerList.Count when there are no snippets, so with 3 folders and no snippets
		/// the result is 3 and the folder block spans the whole list.
		/// </summary>
		private int GetFirstSnippetNodeIndex()
		{
			int index = InnerList.Count;
			for (int i = 0; i < InnerList.Count; ++i)
			{
				if (InnerList[i] is CodeSnippetNode)
				{
					index = i;
					break;
				}
			}
			return index;
		}

		/// <summary>
		/// Inserts each new node before the first node in its block that compares greater, or at
		/// the block's end. Folders search [0, firstSnippetNodeIndex), while snippets search from
		/// firstSnippetNodeIndex to the end. Each insert raises an added event.
		/// </summary>
		private void AddNodes(List<INode> newNodes, bool isCollections, CodeSnippetHierarchy hierarchy)
		{
			int firstSnippetNodeIndex = GetFirstSnippetNodeIndex();
			for (int i = 0; i < newNodes.Count; ++i)
			{
				INode newNode = newNodes[i];
				int min;
				int max;
				if (isCollections)
				{
					min = 0;
					max = firstSnippetNodeIndex;
				}
				else
				{
					min = firstSnippetNodeIndex;
					max = InnerList.Count;
				}
				int position = max;
				for (int j = min; j < max; ++j)
				{
					object node = InnerList[j];
					if (comparer.Compare(newNode, node) < 0)
					{
						position = j;
						break;
					}
				}

				InnerList.Insert(position, newNode);
				hierarchy.OnNodeAdded(newNode);
				// A folder insert shifts the snippet block right. Example: with folders {A,C} and
				// snippet {x}, the index is 2; B lands at 1, and x now starts at 3.
				if (isCollections)
					++firstSnippetNodeIndex;
			}
		}

		public void AddNode(INode node)
		{
			node.ParentNode = this;
			if (node is FolderItem) ((FolderItem)node).ParentHierarchy = ParentHierarchy; else ((Devart.SytaTor.UI.Hierarchy.Node)node).ParentHierarchy = ParentHierarchy;
			AddNodes(new List<INode> { node }, node is CodeSnippetCollection, (CodeSnippetHierarchy)ParentHierarchy);
			UpdateHasNodesFlag();
		}

		/// <summary>
		/// Sorts the two blocks separately, so sorting never moves a snippet ahead of a folder.
		/// </summary>
		void SortInnerList()
		{
			int firstSnippetNodeIndex = GetFirstSnippetNodeIndex();
			if (firstSnippetNodeIndex != 0)
			{
				InnerList.Sort(0, firstSnippetNodeIndex, comparer); // sort collections
				InnerList.Sort(firstSnippetNodeIndex, InnerList.Count - firstSnippetNodeIndex, comparer); // sort snippets
			}
			else
				InnerList.Sort(0, InnerList.Count, comparer); // sort snippets
		}

		/// <summary>
		/// Does any work only when list is null. It reads subfolders and *.snippet files, then
		/// recurses into each child folder, so one call on the root rescans the whole tree.
		/// </summary>
		public override void CreateChildren(IList list)
		{
			if (list != null)
				return;

			CodeSnippetHierarchy hier = (CodeSnippetHierarchy)ParentHierarchy;
			string[] subDirs = Directory.GetDirectories(Path);
			string[] snippetFiles = Directory.GetFiles(Path, "*.snippet");
			List<INode> collections = new List<INode>(subDirs.Length);
			List<INode> snippets = new List<INode>(snippetFiles.Length);
			List<INode> nodesToRemove = new List<INode>();

			foreach (string dir in subDirs)
				collections.Add(new CodeSnippetCollection(dir, false) { ParentNode = this, ParentHierarchy = hier });
			foreach (string file in snippetFiles)
			{
				CodeSnippetNode csn = new CodeSnippetNode(file);
				csn.ParentNode = this;
				csn.ParentHierarchy = hier;
				CodeSnippetNode node = csn;
				// Files whose Snippet is null are left out of the tree.
				if (node.Snippet != null)
					snippets.Add(node);	// skip invalid snippets
			}
			collections.Sort(comparer);
			snippets.Sort(comparer);

			// Without a window, the children are rebuilt from scratch. With one, nodes that still
			// match are kept, so only the differences raise added and removed events.
			if (hier.HierarchyWindow == null)
			{	// clear old lists
				Clear();
				AddNodes(collections, true, hier);
				AddNodes(snippets, false, hier);
			}
			else
			{
				foreach (INode node in InnerList)
				{
					if (node is CodeSnippetCollection)
						CheckNodeRemove(collections, nodesToRemove, node, hier);
					else if (node is CodeSnippetNode)
						CheckNodeRemove(snippets, nodesToRemove, node, hier);
				}

				// Removal waits until after the loop because InnerList cannot change while it is
				// being enumerated.
				foreach (INode node in nodesToRemove)
				{
					InnerList.Remove(node);
					hier.OnNodeRemoved(node);
				}

				AddNodes(collections, true, hier);
				AddNodes(snippets, false, hier);
			}

			for (int i = 0; i < InnerList.Count; ++i)
			{
				CodeSnippetCollection collection = InnerList[i] as CodeSnippetCollection;
				if (collection != null)
					collection.CreateChildren(null);
			}
			UpdateHasNodesFlag();
		}

		protected override FolderItem CreateNewFolder(string path)
		{
			return new CodeSnippetCollection(path, false);
		}

		/// <summary>
		/// Returns whether the folder exists. It sets the red overlay when the folder is missing
		/// and clears it when the folder is back, and it notifies the hierarchy only when the
		/// overlay is set or changes.
		/// </summary>
		internal bool Validate()
		{
			if (Exists)
			{
				if (OverlayIndex != -1)
				{
					OverlayIndex = -1;
					ParentHierarchy.UpdateNodeStatus(this);
				}
				return true;
			}

			OverlayIndex = RedOverlayIndex;
			ParentHierarchy.UpdateNodeStatus(this);
			Tracer.WriteInfoLine(CodeTemplateCollection_No_Folder);
			return false;
		}

		/// <summary>
		/// Folders sort before snippets whatever their names; otherwise NodeComparer decides.
		/// </summary>
		private int CompareNodes(INode node1, INode node2)
		{
			if (node1 is CodeSnippetCollection && node2 is CodeSnippetNode)
				return -1;
			if (node1 is CodeSnippetNode && node2 is CodeSnippetCollection)
				return 1;
			return comparer.Compare(node1, node2);
		}

		private void MergeNodes(INode sourceNode, INode targetNode)
		{
			CodeSnippetCollection collection = sourceNode as CodeSnippetCollection;
			if (collection != null)
				((CodeSnippetCollection)targetNode).Merge(collection);
			else
			{
				CodeSnippetNode node = sourceNode as CodeSnippetNode;
				if (node != null)
					((CodeSnippetNode)targetNode).Merge(node);
			}
		}

		/// <summary>
		/// Brings this list in line with source's, with both sorted by CompareNodes. At each index,
		/// an earlier source node is cloned in. An earlier target node is removed, and i steps back
		/// so that the same source node is compared again. Equal nodes are merged. Example: target
		/// {A,B,D} and source {A,C,D} merge A, remove B, insert C before D, then merge D.
		/// </summary>
		public void Merge(CodeSnippetCollection source)
		{
			CodeSnippetHierarchy hier = (CodeSnippetHierarchy)ParentHierarchy;
			for (int i = 0; i < source.InnerList.Count; ++i)
			{
				INode sourceNode = (INode)source.InnerList[i];
				if (i < InnerList.Count)
				{
					INode targetNode = (INode)InnerList[i];
					int compareResult = CompareNodes(sourceNode, targetNode);
					if (compareResult < 0)
					{
						INode cloneNode = CloneNode(sourceNode, this, hier);
						InnerList.Insert(i, cloneNode);
						OnNodeAddedRecursive(hier, cloneNode);
					}
					else if (compareResult > 0)
					{
						InnerList.RemoveAt(i--);
						hier.OnNodeRemoved(targetNode);
					}
					else if (compareResult == 0)
					{
						MergeNodes(sourceNode, targetNode);
						hier.OnNodeChanged(targetNode);
					}
				}
				else
				{
					// Clones appended here raise an event for the node itself and for each of its
					// children.
					INode cloneNode = CloneNode(sourceNode, this, hier);
					InnerList.Add(cloneNode);
					OnNodeAddedRecursive(hier, cloneNode);
				}
			}

			// Target nodes past source's count have no counterpart and are removed from the end.
			if (InnerList.Count > source.InnerList.Count)
			{
				for (int i = InnerList.Count - 1; i >= source.InnerList.Count; --i)
				{
					INode node = (INode)InnerList[i];
					InnerList.RemoveAt(i);
					hier.OnNodeRemoved(node);
				}
			}
		}

		/// <summary>
		/// A cloned folder arrives with its children filled, so the node and then each descendant
		/// is announced, depth first.
		/// </summary>
		private void OnNodeAddedRecursive(CodeSnippetHierarchy hierarchy, INode node)
		{
			hierarchy.OnNodeAdded(node);
			CodeSnippetCollection collection = node as CodeSnippetCollection;
			if (collection != null)
				foreach (INode innerNode in collection.InnerList)
					OnNodeAddedRecursive(hierarchy, innerNode);
		}

		/// <summary>
		/// Returns null for nodes that do not implement ICloneableNode.
		/// </summary>
		private INode CloneNode(INode originalNode, INode parentNode, IHierarchy hierarchy)
		{
			INode clone = null;
			ICloneableNode cloneableNode = originalNode as ICloneableNode;
			if (cloneableNode != null)
				clone = cloneableNode.Clone(parentNode, hierarchy);
			return clone;
		}

		/// <summary>
		/// Makes a deep copy with the same path and root flag, a copy of each cloneable child and
		/// the same expanded state.
		/// </summary>
		public INode Clone(INode parentNode, IHierarchy hierarchy)
		{
			CodeSnippetCollection clone = new CodeSnippetCollection(Path, this.isRoot);
			clone.ParentNode = parentNode;
			clone.ParentHierarchy = hierarchy;
			foreach (INode childNode in InnerList)
			{
				INode childClone = CloneNode(childNode, clone, hierarchy);
				if (childClone != null)
					clone.InnerList.Add(childClone);
			}
			clone.UpdateHasNodesFlag();
			clone.IsExpanded = IsExpanded;
			return clone;
		}
	}
}
