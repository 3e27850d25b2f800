/*
 * Models a code-snippet folder as a tree node. It reads the folder's directory, creating a child
 * folder node for each subdirectory (scanned recursively) and a snippet node for each ".snippet"
 * file. Children live in the inherited InnerList and are kept sorted with folders first. Only the
 * root node stores its hierarchy; every other node reaches it through its parent chain. Sort casts
 * that hierarchy to CodeSnippetHierarchy, so a node must be attached to a tree before it is
 * sorted. The node can also be searched, merged with another folder's children, and deep-cloned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;
using Devart.SytaTor;

namespace gp
{
	internal class CodeSnippetFolderNode : FolderItem, lpQ
	{
		/// <summary>
		/// When the two nodes are of different types, a folder node sorts before the other one.
		/// Nodes of the same type are compared by display text, ignoring case. A tie is broken by
		/// path when both nodes are file-system objects.
		/// </summary>
		private class NodeComparer : IComparer<INode>
		{
			private StringComparer comparer = StringComparer.CurrentCultureIgnoreCase;

			public int Compare(INode lhn, INode rhn)
			{
				if (lhn.GetType() != rhn.GetType())
				{
					return (lhn is CodeSnippetFolderNode) ? (-1) : 1;
				}
				int num = this.comparer.Compare(lhn.DisplayText, rhn.DisplayText);
				if (num == 0 && lhn is IFileSystemObject iLhs && rhn is IFileSystemObject iRhs)
				{
					return this.comparer.Compare(iLhs.Path, iRhs.Path);
				}
				return num;
			}
		}

		/// <summary>
		/// Holds the constructor's dirExists argument, which marks the root. Clone passes it on and
		/// uses it to decide whether the copy gets its own hierarchy.
		/// </summary>
		private bool isRoot;

		public CodeSnippetFolderNode(string dirPath, bool dirExists)
			: base(dirPath, false)
		{
			isRoot = dirExists;
			// A root node can't be renamed or deleted; any other folder node can.
			CanEditText = CanDeleteNode = !dirExists;

			objectType = "CodeSnippetCollection";
			dataFormat = "CF_CODE_SNIPPET_NODE";
		}

		#region Override properties
		public override IHierarchy ParentHierarchy
		{
			get
			{
				// A node with a parent ignores its own stored value and asks the parent chain, so
				// only the root needs one.
				return base.ParentNode?.ParentHierarchy ?? base.ParentHierarchy;
			}
			set
			{
				base.ParentHierarchy = value;
			}
		}

		public override INode ParentNode
		{
			get { return base.ParentNode; }
			set
			{
				base.ParentNode = value;
				// Clears the stored hierarchy so that, once re-parented, the node uses its new
				// parent's hierarchy.
				this.ParentHierarchy = null;
			}
		}
		#endregion

		public override IDataObject CreateDataObject()
		{
			// A folder whose directory is missing produces no drag data, so it can't be dragged.
			if (!this.CheckExists())
			{
				return null;
			}
			return new DataObject(dataFormat, this);
		}
		public override string ToString()
		{
			return this.Name;
		}

		public void AddNode(INode pn)
		{
			this.AddNodes(new List<INode> { pn });
		}
		public void ClearNodes()
		{
			// Children are detached from this node before the list is emptied.
			foreach (object current in base.InnerList)
			{
				((INode)current).ParentNode = null;
			}
			base.InnerList.Clear();
		}

		public override void CreateChildren(IList objectList)
		{
			// Scans the disk only when the argument is null; for any non-null list it does
			// nothing.
			if (objectList != null)
			{
				return;
			}

			try
			{
				// itterate through dirs and snippets
				foreach (var entryPath in Directory.EnumerateFileSystemEntries(this.Path, "*", SearchOption.TopDirectoryOnly))
				{
					var extension = System.IO.Path.GetExtension(entryPath);
					// Directories become folder nodes; files other than .snippet are skipped.
					if (Directory.Exists(entryPath))
					{
						// for dir
						var dir = new CodeSnippetFolderNode(entryPath, false) { ParentNode = this };
						// Subfolders are filled before they are added, so an I/O error deep in the
						// tree stops the whole scan.
						dir.CreateChildren(null);

						base.InnerList.Add(dir);
					}
					else if (extension.Equals(".snippet", StringComparison.OrdinalIgnoreCase))
					{
						// for snippet
						base.InnerList.Add(new mDN(entryPath) { ParentNode = this });
					}
				}
			}
			catch (IOException ex)
			{
				// A path too long or not found is reported with the standard path-too-long message
				// only when this folder's path exceeds 259 characters. Any other I/O error is
				// reported with the path added.
				if ((ex is PathTooLongException || ex is DirectoryNotFoundException) && this.Path.Length > 259)
				{
					throw new MessageException(new PathTooLongException().Message, ex);
				}
				else
				{
					throw new MessageException(string.Format(UtilsSR.ErrorIn, ex.Message, this.Path));
				}
			}

			this.Sort();
		}
		/// <summary>
		/// Searches depth first, so a match inside a subfolder is found before its siblings are
		/// compared. The default comparer matches on type and display text, plus path for
		/// file-system nodes. Returns the first match, or null.
		/// </summary>
		public INode FindNode(INode node, IComparer<INode> comparer = null)
		{
			if (comparer == null)
			{
				comparer = new NodeComparer();
			}
			INode node2 = null;
			foreach (INode node3 in this.InnerList)
			{
				if (!node3.IsAlwaysLeaf)
				{
					if (node3 is CodeSnippetFolderNode folderNode)
					{
						node2 = folderNode.FindNode(node, comparer);
						if (node2 != null)
						{
							return node2;
						}
					}
				}
				if (comparer.Compare(node, node3) == 0)
				{
					return node3;
				}
			}
			return null;
		}
		protected override FolderItem CreateNewFolder(string newPath)
		{
			return new CodeSnippetFolderNode(newPath, false) { ParentNode = this };
		}
		internal bool CheckExists()
		{
			if (!this.Exists)
			{
				this.OverlayIndex = 45;
				this.ParentHierarchy.UpdateNodeStatus(this);
				Tracer.WriteInfoLine("Corresponding folder doesn't exist or you don't have enough permittions");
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
		/// Merges the other folder's children into this one. Children are grouped by lower-cased
		/// path and, within each group, the one with the latest modification time wins. For
		/// example, if both folders hold "a.snippet" and this folder's copy is newer, this copy is
		/// kept. Every kept child is then re-parented here.
		/// </summary>
		public void Merge(CodeSnippetFolderNode pnFolderNode)
		{
			var list = pnFolderNode.InnerList.OfType<IFileSystemObject>();
			var list2 = new List<IFileSystemObject>(this.InnerList.OfType<IFileSystemObject>());
			this.InnerList.Clear();

			foreach (var newItem in list2.Union(list).GroupBy(e => e.Path.ToLower()).Select(g => g.OrderByDescending(s => ((ITrackModificationTime)s).ModificationTime).First()))
			{
				this.InnerList.Add(newItem);
				newItem.Parent = this;
			}
			this.Sort();
		}

		public void Sort()
		{
			List<INode> list;
			// In descending order folders still come first and only the comparer's order is
			// reversed. In ascending order the comparer already puts folders first.
			if (((CodeSnippetHierarchy)this.ParentHierarchy).SortDescending)
			{
				list = new List<INode>(InnerList.OfType<INode>().OrderBy(n => n is CodeSnippetFolderNode ? 0 : 1).ThenByDescending<INode, INode>(n => n, new NodeComparer()));
			}
			else
			{
				list = new List<INode>(InnerList.OfType<INode>().OrderBy<INode, INode>(n => n, new NodeComparer()));
			}

			this.InnerList.Clear();

			this.InnerList.AddRange(list);

			foreach (var o in this.InnerList)
			{
				if (o is CodeSnippetFolderNode folderNode)
					folderNode.Sort();
			}
		}

		private void AddNodes(List<INode> nodes)
		{
			foreach (INode i in nodes)
			{
				i.ParentNode = this;
				base.InnerList.Add(i);
			}
			this.Sort();
		}
		private INode CloneChild(INode currentNode, INode parentNode, IHierarchy parentHierarchy)
		{
			// Children that don't implement lpQ are left out of the clone.
			if (!(currentNode is lpQ hierarchyNode))
			{
				return null;
			}
			return hierarchyNode.Clone(parentNode, parentHierarchy);
		}
		public INode Clone(INode parentNode, IHierarchy parentHierarchy)
		{

			// Only a root clone takes the given hierarchy; the others resolve it through their
			// cloned parents.
			CodeSnippetFolderNode folderNode = new CodeSnippetFolderNode(this.Path, this.isRoot)
			{
				ParentNode = parentNode,
				ParentHierarchy = (this.isRoot ? parentHierarchy : null)
			};
			foreach (INode currentNode in base.InnerList)
			{
				INode item = this.CloneChild(currentNode, folderNode, parentHierarchy);
				if (item != null)
				{
					folderNode.InnerList.Add(item);
				}
			}
			folderNode.IsExpanded = this.IsExpanded;
			return folderNode;
		}
	}
}
