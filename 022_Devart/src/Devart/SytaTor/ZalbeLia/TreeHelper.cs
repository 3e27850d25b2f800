/*
 * Builds and maintains folder nodes in the snippet tree. Each SytaTorFolder keeps subfolders ahead
 * of snippet nodes in InnerList, and each group is ordered by a comparer that the hierarchy's
 * SortFoldersFirst flag replaces with the reversed one. CreateChildren scans the directory for
 * subfolders and .snippet files. It either rebuilds the list or merges the scan into the existing
 * nodes, then recurses into every subfolder. Clone makes a deep copy for editing, UpdateNewFolder
 * merges a copy back position by position, and each change is reported through ItemAdded,
 * ItemRemoved or ItemUpdated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor.UI.Hierarchy;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Negates the base result, which reverses the base ordering.
	/// </summary>
	internal class ForgeFolderComparer : SytaTorFolderComparer
	{
		public override int Compare(INode x, INode y)
		{
			return base.Compare(x, y) * -1;
		}
	}

	#region SytaTorFolder

	internal class SytaTorFolder : FolderItem, ICloneable
	{
		SytaTorFolderComparer foldersComparer = new SytaTorFolderComparer();
		ForgeFolderComparer foldersComparerInverted = new ForgeFolderComparer();

		private bool DsPrivate;

		#region Constructors

		public SytaTorFolder(string path, bool dsFolder)
			: base(path, false)
		{
			DsPrivate = dsFolder;

			// Folders created with dsFolder set to true can be neither renamed nor deleted.
			CanEditText = CanDeleteNode = !dsFolder;

			objectType = "CodeSnippetCollection";
			dataFormat = "CF_CODE_SNIPPET_NODE";
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Returns no data object when the folder is missing on disk. CheckExist also updates the
		/// node's overlay.
		/// </summary>
		public override IDataObject CreateDataObject()
		{
			if (CheckExist() == false)
				return null;

			return new DataObject(dataFormat, this);
		}

		public override string ToString()
		{
			return Name;
		}

		public void UpdateHasNodes()
		{
			HasNodes = InnerList.Count != 0;
		}

		#region Private methods

		/// <summary>
		/// When a freshly scanned node matches the existing node by path, the scanned one is
		/// dropped as already present. Otherwise the existing node is collected for removal.
		/// Scanned nodes left over afterwards are the new ones.
		/// </summary>
		private void FindMatchingSnippets(List<INode> snpFolders, List<INode> snippets, INode snippet, SytaTorHierarchy parentHierarchy)
		{
			Predicate<INode> match = delegate (INode item)
				{
					return parentHierarchy.IsPathEqual(item, snippet);
				};

			int index = snpFolders.FindIndex(match);

			if (index < 0)
				snippets.Add(snippet);
			else
				snpFolders.RemoveAt(index);
		}

		/// <summary>
		/// Folders occupy indices before the returned index. When the folder holds no snippet
		/// nodes, the index is Count.
		/// </summary>
		private int GetSnippetStartIndex()
		{
			int index = InnerList.Count;
			for (int i = 0; i < InnerList.Count; i++)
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
		/// A folder is searched for in the range from 0 up to the snippet start index, and a
		/// snippet from that index to the end. Each node goes before the first item the comparer
		/// ranks above it, or at the end of its range. Example: with [A, C, x], startIndex is 2; B
		/// is placed before C at index 1, and startIndex becomes 3.
		/// </summary>
		private void InsertNewItemsToSortedFolder(List<INode> newNodes, bool isSnippetFolder, SytaTorHierarchy parentHierarchy)
		{
			int startIndex = GetSnippetStartIndex();

			for (int i = 0; i < newNodes.Count; i++)
			{
				INode node = newNodes[i];
				int newIndex;
				int startInsertIndex;
				int endInsertIndex;

				if (isSnippetFolder)
				{
					startInsertIndex = 0;
					newIndex = startIndex;
					endInsertIndex = startIndex;
				}
				else
				{
					startInsertIndex = startIndex;
					newIndex = InnerList.Count;
					endInsertIndex = InnerList.Count;
				}

				SytaTorFolderComparer comparer = parentHierarchy.SortFoldersFirst ? foldersComparerInverted : foldersComparer;

				int oldIndex;
				for (oldIndex = startInsertIndex; oldIndex < endInsertIndex; oldIndex++)
				{
					object item = InnerList[oldIndex];

					if (comparer.Compare(node, item) < 0)
					{
						newIndex = oldIndex;
						break;
					}
				}
				InnerList.Insert(newIndex, node);
				parentHierarchy.ItemAdded(node);
				// Each inserted folder pushes the snippet block one place to the right.
				if (isSnippetFolder)
					startIndex += 1;
			}
		}

		#endregion

		/// <summary>
		/// A SytaTorFolder is placed among the subfolders, and any other node among the snippets.
		/// </summary>
		public void AddSnippetFolder(INode snippetFolder)
		{
			snippetFolder.ParentNode = this;
			snippetFolder.ParentHierarchy = ParentHierarchy;

			List<INode> list = new List<INode>();
			list.Add(snippetFolder);
			InsertNewItemsToSortedFolder(list, snippetFolder is SytaTorFolder, (SytaTorHierarchy)ParentHierarchy);

			UpdateHasNodes();
		}

		/// <summary>
		/// Partitions the items into FolderItem nodes and other nodes, sorts each group, and puts
		/// the folders back first. List.Sort is not stable, so equal items may swap.
		/// </summary>
		private void SortFolder(SytaTorFolderComparer comparer)
		{
			List<INode> folders = new List<INode>();
			List<INode> snippets = new List<INode>();
			foreach (object item in InnerList)
			{
				if (item is FolderItem)
					folders.Add((INode)item);
				else
					snippets.Add((INode)item);
			}
			InnerList.Clear();

			folders.Sort(comparer);
			snippets.Sort(comparer);

			InnerList.AddRange(folders);
			InnerList.AddRange(snippets);
		}		

		#region Overrides

		/// <summary>
		/// Only a null argument triggers a scan; any other argument returns at once. The Directory
		/// calls throw if Path does not exist.
		/// </summary>
		public override void CreateChildren(IList newlyCreated)
		{
			if (newlyCreated != null)
				return;

			SytaTorHierarchy parentHierarchy = (SytaTorHierarchy)ParentHierarchy;
			string[] Folders = System.IO.Directory.GetDirectories(Path);
			string[] Snippets = System.IO.Directory.GetFiles(Path, String.Format("*{0}", ".snippet"));

			List<INode> snpFolders = new List<INode>(Folders.Length);
			List<INode> snippets = new List<INode>(Snippets.Length);
			List<INode> newNodes = new List<INode>();

			foreach (string folder in Folders)
			{
				snpFolders.Add(new SytaTorFolder(folder, false)
				{
					ParentNode = this,
					ParentHierarchy = parentHierarchy
				});
			}

			foreach (string snippet in Snippets)
			{
				CodeSnippetNode node = new CodeSnippetNode(snippet)
				{
					ParentNode = this,
					ParentHierarchy = parentHierarchy
				};

				// Files that yield no snippet are left out of the tree.
				if (node.Snippet != null)
					snippets.Add(node);
			}

			snpFolders.Sort(foldersComparer);
			snippets.Sort(foldersComparer);

			// Without a hierarchy window, the list is rebuilt from scratch. With one, the existing
			// nodes are kept, and only missing ones are removed and new ones inserted.
			if(parentHierarchy.HierarchyWindow == null)
			{
				Clear();
				InsertNewItemsToSortedFolder(snpFolders, true, parentHierarchy);
				InsertNewItemsToSortedFolder(snippets, false, parentHierarchy);
			}
			else
			{
				foreach (INode item in InnerList)
				{
					if(item is SytaTorFolder)
						FindMatchingSnippets(snpFolders, newNodes, item, parentHierarchy);
					else if(item is CodeSnippetNode)
						FindMatchingSnippets(snippets, newNodes, item, parentHierarchy);
				}

				// Existing nodes with no counterpart on disk are removed and reported.
				foreach (INode node in newNodes)
				{
					InnerList.Remove(node);
					parentHierarchy.ItemRemoved(node);
				}
                
				InsertNewItemsToSortedFolder(snpFolders, true, parentHierarchy);
				InsertNewItemsToSortedFolder(snippets, false, parentHierarchy);
			}

			// Every subfolder is rescanned, so the whole subtree is read from disk.
			for (int i = 0; i < InnerList.Count; i++)
			{
				var sytaTorFolder = InnerList[i] as SytaTorFolder;
				if (sytaTorFolder != null)
					sytaTorFolder.CreateChildren(null);
			}

			UpdateHasNodes();
		}

		#endregion

		#region Overrides of FolderItem

		protected override FolderItem CreateNewFolder(string name)
		{
			return new SytaTorFolder(name, false);
		}

		#endregion

		#region Overrides of Node

		/// <summary>
		/// Returns the first snippet or file position, or the first item that ranks above obj, and
		/// Count if neither is found.
		/// </summary>
		public override int GetPosition(IFileSystemObject obj)
		{
			SytaTorFolderComparer comparer = ((SytaTorHierarchy)ParentHierarchy).SortFoldersFirst ? foldersComparerInverted : foldersComparer;
			for (int i = 0; i < InnerList.Count; i++)
			{
				if (InnerList[i] is FileItem)
					return i;
				if (comparer.Compare(obj, InnerList[i]) < 0)
					return i;
			}
			return Count;
		}

		#endregion

		#endregion

		#region Private methods

		/// <summary>
		/// A missing folder gets an overlay and a status update. Once the folder exists again, the
		/// overlay is reset to -1, and the status update is sent only if the overlay had changed.
		/// </summary>
		internal bool CheckExist()
		{
			if (Exists == false)
			{
				this.OverlayIndex = 45;
				this.ParentHierarchy.UpdateNodeStatus(this);
				Tracer.WriteInfoLine("Corresponding folder doesn't exist or you don't have enough permition");
				return false;
			}

			if (this.OverlayIndex != -1)
			{
				this.OverlayIndex = -1;
				this.ParentHierarchy.UpdateNodeStatus(this);
			}

			return true;
		}

		/// <summary>
		/// Folders come before snippet nodes. Nodes of the same kind are always compared with the
		/// non-inverted comparer.
		/// </summary>
		private int CompareNodes(INode x, INode y)
		{
			if (x is SytaTorFolder && y is CodeSnippetNode)
				return -1;

			if (x is CodeSnippetNode && y is SytaTorFolder)
				return 1;

			return foldersComparer.Compare(x, y);
		}

		private void UpdateNode(INode x, INode y)
		{
			SytaTorFolder sytaTorFolder = x as SytaTorFolder;

			if (sytaTorFolder != null)
			{
				((SytaTorFolder)y).UpdateNewFolder(sytaTorFolder);
				return;
			}

			CodeSnippetNode codeSnippetNode = x as CodeSnippetNode;
			
			if(codeSnippetNode != null)
			{
				((CodeSnippetNode)y).UpdateNode(codeSnippetNode);
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Walks src by index and assumes both lists are in CompareNodes order. A smaller new node
		/// is cloned in, a smaller old node is removed with i stepped back so the same new node is
		/// checked again, and equal nodes are updated in place. Example: old [A, B, C] and new [A,
		/// C]: at index 1, C is greater than B, so B is removed and C then matches C.
		/// </summary>
		public void UpdateNewFolder(SytaTorFolder src)
		{
			SytaTorHierarchy parentHierarchy = (SytaTorHierarchy) ParentHierarchy;

			for (int i = 0; i < src.InnerList.Count; i++)
			{
				INode newNode = (INode)src.InnerList[i];

				if(i < InnerList.Count)
				{
					INode oldNode = (INode) InnerList[i];
					int l = CompareNodes(newNode, oldNode);

					if (l < 0)
					{
						INode node = InsertItem(newNode, this, parentHierarchy);
						InnerList.Insert(i, node);
						// Reports the inserted node and its whole subtree as added. The append
						// branch below reports only the node itself.
						UpdateInner(parentHierarchy, node);
					}
					else if (l > 0)
					{
						InnerList.RemoveAt(i--);
						parentHierarchy.ItemRemoved(oldNode);
					}
					else if (l == 0)
					{
						UpdateNode(newNode, oldNode);
						parentHierarchy.ItemUpdated(oldNode);
					}
				}
				else
				{
					INode nNode = InsertItem(newNode, this, parentHierarchy);
					InnerList.Add(nNode);
					parentHierarchy.ItemAdded(nNode);					
				}
			}

			// Old nodes beyond the length of src have no counterpart and are removed from the end
			// backwards.
			if (InnerList.Count > src.InnerList.Count)
			{
				for (int i = InnerList.Count - 1; i >= src.InnerList.Count; i--)
				{
					INode node = (INode)InnerList[i];
					InnerList.RemoveAt(i);
					parentHierarchy.ItemRemoved(node);
				}
			}
		}

		/// <summary>
		/// Depth-first, with each parent reported before its children.
		/// </summary>
		private void UpdateInner(SytaTorHierarchy parentHierarchy, INode node)
		{
			parentHierarchy.ItemAdded(node);

			SytaTorFolder folder = node as SytaTorFolder;

			if (folder != null)
			{
				foreach (INode inner in folder.InnerList)
				{
					UpdateInner(parentHierarchy, inner);
				}
			}
		}

		/// <summary>
		/// Returns null for nodes that do not implement ICloneable.
		/// </summary>
		private INode InsertItem(INode node, INode parent, IHierarchy parentHierarchy)
		{
			INode newNode = null;

			ICloneable cloneable = node as ICloneable;
			
			if(cloneable != null)
				newNode = (INode) cloneable.Clone(parent, parentHierarchy);

			return newNode;
		}
        
		#endregion

		#region ICloneable Members

		/// <summary>
		/// Makes a deep copy without touching the disk. Children that cannot be cloned are dropped,
		/// the expansion state is kept, and the copy is re-sorted with the comparer that the
		/// hierarchy's SortFoldersFirst flag selects.
		/// </summary>
		public INode Clone(INode parent, IHierarchy parentHierarchy)
		{
			SytaTorFolder clone = new SytaTorFolder(this.Path, DsPrivate);

			clone.ParentNode = parent;
			clone.ParentHierarchy = parentHierarchy;

			foreach (INode node in InnerList)
			{
				INode newNode = InsertItem(node, clone, parentHierarchy);

				if (newNode != null)
					clone.InnerList.Add(newNode);
			}

			clone.UpdateHasNodes();
			clone.IsExpanded = IsExpanded;

			SytaTorHierarchy sytaTorHierarchy = parentHierarchy as SytaTorHierarchy;

			if (sytaTorHierarchy != null && sytaTorHierarchy.SortFoldersFirst)
				clone.SortFolder(foldersComparerInverted);
			else
				clone.SortFolder(foldersComparer);
				
			return clone;
		}

		#endregion
	}

	#endregion SytaTorFolder
}
