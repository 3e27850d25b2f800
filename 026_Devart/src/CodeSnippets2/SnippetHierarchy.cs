/*
 * Keeps a tree of snippet folders and snippet files, rooted at one directory, for one database
 * provider, and serves it to the shell's hierarchy base through GetNodes, CreateChildren and
 * CreateNode. The constructor builds the root folder node, SetRootPath normalizes its path, and
 * ScanSnippets fills its children from disk. Add, delete and move events all set a shared
 * isModified flag, and MergeFrom ORs in another hierarchy's flag. For drag and drop, DragOver
 * records the node being hovered, and Drop later uses it to choose the folder that receives the
 * moved file or directory. Clone copies the whole tree into a new hierarchy whose nodes point back
 * to the copy.
 */
using App.Snippets.Comparison;
using App.Snippets.Tree;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.Common.Hierarchy;
using koQAGtRTMEPYsNINRlh;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace CodeSnippets2
{
	internal class SnippetHierarchy : HierarchyBase, IHierarchyDropTarget, ICloneable
	{
		/// <summary>
		/// Passed to the service manager to look up the container whose IDatabaseProvider supplies
		/// providerName.
		/// </summary>
		private Guid providerId;
		private string rootPath;
		/// <summary>
		/// The single top node: GetNodes(null) and CreateChildren(null) return a list holding only
		/// this folder.
		/// </summary>
		private SnippetFolderNode rootFolder;
		/// <summary>
		/// Set by node added, deleted and moved events, put back to its earlier value by AddObject,
		/// and ORed in by MergeFrom.
		/// </summary>
		private bool isModified;
		/// <summary>
		/// Set only when DragOver accepts a move, and read by MoveDroppedObject to pick the
		/// destination, so it keeps the last accepted hover target.
		/// </summary>
		private INode dropTargetNode;
		private string providerName;

		/// <summary>
		/// Copies the scalar fields, then clones the root folder with this instance as its owner,
		/// so the clone's nodes report to the clone and not to the source.
		/// </summary>
		private SnippetHierarchy(SnippetHierarchy source)
			: base(source.Images, false)
		{
			providerId = source.providerId;
			providerName = source.providerName;
			rootPath = source.rootPath;
			isModified = source.isModified;
			rootFolder = (SnippetFolderNode)source.GetRootFolder().Clone(null, this);
			rootFolder.ParentHierarchy = this;
		}

		/// <summary>
		/// The root folder must exist before SetRootPath runs, because SetRootPath writes its Path
		/// and Name and then scans the disk.
		/// </summary>
		public SnippetHierarchy(Guid providerId, string path)
			: base(ServiceManager.Images.Images, false)
		{
			this.providerId = providerId;
			providerName = ServiceManager.GetContainer(providerId).Resolve<IDatabaseProvider>().DisplayName;
			rootFolder = new SnippetFolderNode(path, true);
			rootFolder.ParentHierarchy = this;
			rootFolder.IsExpanded = true;
			SetRootPath(path);
		}

		public Guid ProviderId
		{
			get
			{
				return providerId;
			}
		}

		public SnippetFolderNode GetRootFolder()
		{
			return rootFolder;
		}

		public void SetRootPath(string path)
		{
			// Trailing separators are trimmed, except from a drive root, so that Path.GetFileName
			// returns the last folder name rather than an empty string, and the full path keeps
			// folder comparisons consistent.
			rootPath = Path.GetFullPath(path);
			// For "C:\Snippets\" the root "C:\" is shorter, so the path becomes "C:\Snippets" and
			// the name "Snippets"; for "C:\" the lengths match, so nothing is trimmed.
			if (rootPath.Length > Path.GetPathRoot(rootPath).Length)
			{
				rootPath = rootPath.TrimEnd(new char[2]
				{
					'\\',
					'/'
				});
			}
			rootFolder.Path = rootPath;
			rootFolder.Name = Path.GetFileName(rootPath);
			ScanSnippets();
		}

		public override string ToString()
		{
			return providerName;
		}

		private void ScanSnippets()
		{
			// When the directory is missing, no scan is done and the root keeps whatever children
			// it already had.
			if (!Directory.Exists(rootFolder.Path))
			{
				return;
			}
			long startTime = Devart.Shell.Common.Utils.MiscUtils.StartTiming();
			rootFolder.CreateChildren(null);
			Devart.Shell.Common.Tracer.WriteInfoLine(string.Format(CultureInfo.InvariantCulture, "ScanForSnippets: {0} s", new object[1]
			{
				Devart.Shell.Common.Utils.MiscUtils.FinishTiming(startTime)
			}));
		}

		/// <summary>
		/// Walks every dragged object and keeps the last one; the result is false when nothing is
		/// yielded or the only item yielded is null.
		/// </summary>
		private bool TryGetDraggedNode(IDataObject dataObject, out INode node)
		{
			node = null;
			foreach (object item in EnumerateDraggedObjects(dataObject))
			{
				node = (INode)item;
			}
			return node != null;
		}

		/// <summary>
		/// Yields lazily: a direct snippet node format wins, then a list of data objects filtered
		/// by that format, and otherwise a single null.
		/// </summary>
		private IEnumerable EnumerateDraggedObjects(IDataObject dataObject)
		{
			if (dataObject.GetDataPresent("CF_CODE_SNIPPET_NODE"))
			{
				yield return dataObject.GetData("CF_CODE_SNIPPET_NODE", false);
			}
			else if (dataObject.GetDataPresent("CF_DATA_OBJECTS"))
			{
				foreach (IDataObject item in (List<IDataObject>)dataObject.GetData("CF_DATA_OBJECTS"))
				{
					if (item.GetDataPresent("CF_CODE_SNIPPET_NODE"))
					{
						yield return item.GetData("CF_CODE_SNIPPET_NODE", false);
					}
				}
			}
			else
			{
				yield return null;
			}
		}

		/// <summary>
		/// Joins node texts from the top ancestor down, separated by the character '\x1', so root
		/// "Snippets", folder "SQL" and snippet "Select" give "Snippets\x1SQL\x1Select"; a node
		/// without a parent gives just its own text.
		/// </summary>
		public string GetNodePath(INode node)
		{
			if (node.ParentNode != null)
			{
				StringBuilder stringBuilder = new StringBuilder();
				AppendNodePath(stringBuilder, node.ParentNode);
				stringBuilder.AppendFormat("{0}{1}", '\x1', node.Text);
				return stringBuilder.ToString();
			}
			return node.Text;
		}

		/// <summary>
		/// Recurses up to the topmost ancestor first, so texts are appended from root to leaf, and
		/// only the topmost one has no separator in front of it.
		/// </summary>
		private void AppendNodePath(StringBuilder builder, INode node)
		{
			if (node.ParentNode != null)
			{
				AppendNodePath(builder, node.ParentNode);
				builder.AppendFormat("{0}{1}", '\x1', node.Text);
			}
			else
			{
				builder.AppendFormat("{0}", node.Text);
			}
		}

		/// <summary>
		/// Handlers of NodeDeleting run before the base deletion is called.
		/// </summary>
		public override void DeleteNode(INode node)
		{
			if (NodeDeleting != null)
			{
				NodeDeleting(this, new EventArgs<INode>(node));
			}
			base.DeleteNode(node);
		}

		/// <summary>
		/// When IsSameObject matches two SnippetNodes, they must also have equal S2ckKVZpY3 values;
		/// any other pair gets the IsSameObject result unchanged.
		/// </summary>
		internal bool AreEquivalentNodes(INode first, INode second)
		{
			bool flag = IsSameObject(first, second);
			SnippetNode firstSnippet = null;
			SnippetNode secondSnippet = null;
			if (flag)
			{
				if ((firstSnippet = (first as SnippetNode)) != null)
				{
					if ((secondSnippet = (second as SnippetNode)) != null)
					{
						return firstSnippet.S2ckKVZpY3 == secondSnippet.S2ckKVZpY3;
					}
				}
			}
			return flag;
		}

		internal void NotifyNodeAdded(INode node)
		{
			SnippetFolderNode parentFolder = (SnippetFolderNode)node.ParentNode;
			// The node must already sit in a SnippetFolderNode parent; at index 0 this gives -1,
			// so the previous sibling is null.
			int num = ((IList)parentFolder).IndexOf(node) - 1;
			NodeAddedEventArgs args = new NodeAddedEventArgs(this, parentFolder, (num >= 0) ? ((INode)parentFolder[num]) : null, node);
			OnNodeAdded(args);
		}

		internal void NotifyNodeDeleted(INode node)
		{
			OnNodeDeleted(new NodeEventArgs(this, node));
		}

		internal void NotifyNodeChanged(INode node)
		{
			OnNodeChanged(new NodeEventArgs(this, node));
		}

		internal void NotifyChildrenInvalidated(INode node)
		{
			OnNodeChildrenInvalidated(node);
		}

		public override void OnNodeMoved(INode parentNode, INode previousNode, INode node)
		{
			isModified = true;
			base.OnNodeMoved(parentNode, previousNode, node);
		}

		protected override void OnNodeAdded(NodeAddedEventArgs args)
		{
			isModified = true;
			base.OnNodeAdded(args);
		}

		protected override void OnNodeDeleted(NodeEventArgs args)
		{
			isModified = true;
			base.OnNodeDeleted(args);
		}

		/// <summary>
		/// After the base update, a folder recomputes HasNodes so the tree knows whether it can
		/// expand.
		/// </summary>
		public override void UpdateNodeStatus(INode node)
		{
			base.UpdateNodeStatus(node);
			SnippetFolderNode folder = node as SnippetFolderNode;
			if (folder != null)
			{
				folder.UpdateHasNodes();
			}
		}

		/// <summary>
		/// obj must be a SnippetFolderNode whose ParentNode is already a SnippetFolderNode; it is
		/// inserted at the position GetPosition returns, and its parent is expanded and refreshed.
		/// </summary>
		public override INode AddObject(object obj)
		{
			SnippetFolderNode folder = (SnippetFolderNode)obj;
			SnippetFolderNode collection = (SnippetFolderNode)folder.ParentNode;
			int position = collection.GetPosition(folder);
			collection.Insert(position, folder);
			folder.ParentHierarchy = this;
			folder.ParentNode.IsExpanded = true;
			UpdateNodeStatus(folder.ParentNode);
			INode previousSibling = null;
			if (position != 0)
			{
				previousSibling = (INode)collection[position - 1];
			}
			NodeAddedEventArgs args = new NodeAddedEventArgs(this, folder.ParentNode, previousSibling, folder);
			bool wasModified = isModified;
			OnNodeAdded(args);
			// Adding a folder through this method leaves the modified flag as it was before, even
			// though OnNodeAdded has just set it.
			isModified = wasModified;
			return (INode)obj;
		}

		/// <summary>
		/// A null node yields a list with only the root; a folder with HasNodes is returned as its
		/// own list; anything else yields an empty list. Each returned child folder is checked
		/// against the disk first, and each snippet gets peHkUDgCcl called.
		/// </summary>
		protected override IList GetNodes(INode node)
		{
			IList list = null;
			if (node == null)
			{
				node = rootFolder;
				list = new ArrayList
				{
					rootFolder
				};
			}
			else
			{
				SnippetFolderNode folder = node as SnippetFolderNode;
				if (folder != null && folder.HasNodes)
				{
					list = folder;
				}
			}
			if (list != null)
			{
				foreach (object item in list)
				{
					SnippetFolderNode childFolder = item as SnippetFolderNode;
					if (childFolder != null)
					{
						childFolder.CheckFolderExists();
						continue;
					}
					SnippetNode snippetNode = item as SnippetNode;
					if (snippetNode != null)
					{
						snippetNode.peHkUDgCcl();
					}
				}
			}
			return list ?? new ArrayList();
		}

		/// <summary>
		/// Searches depth-first from the root's children with a SnippetNodeComparer and returns the
		/// first node that compares equal, or null for a null argument.
		/// </summary>
		public INode FindNode(INode node)
		{
			if (node == null)
			{
				return null;
			}
			return FindNodeRecursive(node, GetChildren(rootFolder), new SnippetNodeComparer());
		}

		private INode FindNodeRecursive(INode node, IList children, SnippetNodeComparer comparer)
		{
			INode found = null;
			foreach (INode item in children)
			{
				// A non-leaf item's descendants are searched before the item itself is compared,
				// so a matching descendant is returned ahead of its matching ancestor.
				if (!item.IsAlwaysLeaf && (found = FindNodeRecursive(node, GetChildren(item), comparer)) != null)
				{
					return found;
				}
				if (comparer.Compare(node, item) == 0)
				{
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Nodes are the model objects themselves; a null object stands for the root folder.
		/// </summary>
		protected override INode CreateNode(INode parentNode, object obj)
		{
			if (obj == null)
			{
				return rootFolder;
			}
			return (INode)obj;
		}

		protected override void ChangeNodeObject(INode node, object obj)
		{
		}

		/// <summary>
		/// For the root, children are rebuilt from disk before they are copied; for any other
		/// object, the object must be an ICollection whose items are copied.
		/// </summary>
		protected override IList CreateChildren(object obj, bool refresh, IAsyncOperation operation)
		{
			ArrayList arrayList = new ArrayList();
			if (obj == null)
			{
				arrayList.Add(rootFolder);
			}
			else if (obj == rootFolder)
			{
				rootFolder.IsExpanded = true;
				rootFolder.CreateChildren(null);
				arrayList.AddRange(rootFolder);
			}
			else
			{
				arrayList.AddRange((ICollection)obj);
			}
			return arrayList;
		}

		protected override bool IsSameObject(object first, object second)
		{
			// Folders match on path, compared case-insensitively with the invariant culture.
			// Otherwise each side is turned into a CodeSnippet, either through SnippetNode.Snippet
			// or directly, and both must agree on file path, title, description, both shortcuts
			// and code.
			if (first == null || second == null)
			{
				return false;
			}
			SnippetFolderNode firstFolder = first as SnippetFolderNode;
			if (firstFolder != null)
			{
				SnippetFolderNode secondFolder = second as SnippetFolderNode;
				if (secondFolder != null)
				{
					return string.Compare(firstFolder.Path, secondFolder.Path, StringComparison.InvariantCultureIgnoreCase) == 0;
				}
			}
			CodeSnippet codeSnippet = null;
			CodeSnippet codeSnippet2 = null;
			SnippetNode snippetNode = first as SnippetNode;
			if (snippetNode != null)
			{
				codeSnippet = snippetNode.Snippet;
			}
			else
			{
				codeSnippet = (first as CodeSnippet);
			}
			if (codeSnippet == null)
			{
				return false;
			}
			snippetNode = (second as SnippetNode);
			if (snippetNode != null)
			{
				codeSnippet2 = snippetNode.Snippet;
			}
			else
			{
				codeSnippet2 = (second as CodeSnippet);
			}
			if (codeSnippet2 == null)
			{
				return false;
			}
			return codeSnippet.FilePath == codeSnippet2.FilePath && codeSnippet.Title == codeSnippet2.Title && codeSnippet.Description == codeSnippet2.Description && codeSnippet.Shortcut == codeSnippet2.Shortcut && codeSnippet.ComplexShortcut == codeSnippet2.ComplexShortcut && codeSnippet.Code == codeSnippet2.Code;
		}

		public event EventHandler<EventArgs<INode>> NodeDeleting;

		/// <summary>
		/// Entering reports no effect; acceptance is decided in DragOver.
		/// </summary>
		public int DragEnter(IDataObject dataObject, int keyState, INode node, out DragDropEffects effect)
		{
			effect = DragDropEffects.None;
			return 0;
		}

		public int DragLeave()
		{
			return 0;
		}

		public int DragOver(IDataObject dataObject, int keyState, INode node, out DragDropEffects effect)
		{
			effect = DragDropEffects.None;
			INode draggedNode;
			// A move is refused over the dragged node's own parent and over a snippet in the same
			// folder, so dragging snippet A out of folder F is refused over F and over snippet B
			// in F, but allowed over subfolder G in F.
			if (dataObject != null && node != null && TryGetDraggedNode(dataObject, out draggedNode) && node != draggedNode.ParentNode && (node.ParentNode != draggedNode.ParentNode || !(node is SnippetNode)))
			{
				dropTargetNode = node;
				effect = DragDropEffects.Move;
			}
			return 0;
		}

		/// <summary>
		/// Each dragged object is moved in turn, and effect becomes Move once any move succeeds;
		/// the destination comes from dropTargetNode, not from the node argument.
		/// </summary>
		public int Drop(IDataObject dataObject, int keyState, INode parentNode, INode node, out DragDropEffects effect)
		{
			effect = DragDropEffects.None;
			if (dataObject == null)
			{
				return 0;
			}
			foreach (object item in EnumerateDraggedObjects(dataObject))
			{
				MoveDroppedObject(parentNode, node, (IFileSystemObject)item, ref effect);
			}
			return 0;
		}

		private int MoveDroppedObject(INode parentNode, INode targetNode, IFileSystemObject source, ref DragDropEffects effect)
		{
			INode sourceNode = (INode)source;
			// Dropping onto the folder that already holds the source does nothing.
			if (targetNode is SnippetFolderNode && targetNode == sourceNode.ParentNode)
			{
				return 0;
			}
			try
			{
				// A drop target whose overlay index is 57 raises an error naming that target's
				// path.
				if (dropTargetNode.OverlayIndex == 57)
				{
					throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, ZalbeLiaSR.CodeSnippets_TargetInvalid, ((IFileSystemObject)(object)dropTargetNode).Path));
				}
				if (!source.Exists)
				{
					throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, ZalbeLiaSR.CodeSnippets_DragingNotExists, source.Path));
				}
				// With neither a target nor a parent the destination is the root; a folder target
				// receives the node directly; a snippet target places it in that snippet's folder.
				if (targetNode == null && parentNode == null)
				{
					parentNode = rootFolder;
				}
				else if (dropTargetNode is SnippetFolderNode)
				{
					parentNode = dropTargetNode;
				}
				else
				{
					parentNode = dropTargetNode.ParentNode;
				}
				if (!parentNode.IsExpanded)
				{
					parentNode.IsExpanded = true;
					UpdateNodeStatus(parentNode);
				}
				int num = MoveFileSystemObject(source, (IFileSystemObject)parentNode);
				// A position of 0 means the moved node is first in its new folder, so there is no
				// previous node.
				INode previousNode = (num == 0) ? null : ((INode)(object)((SnippetFolderNode)parentNode)[num - 1]);
				OnNodeMoved(parentNode, previousNode, sourceNode);
				effect = DragDropEffects.Move;
				return 0;
			}
			catch (DirectoryNotFoundException)
			{
				ServiceManager.Messages.ShowError(null, ZalbeLiaSR.CodeSnippets_TargetFolderNotExists);
				return 0;
			}
			catch (Exception ex)
			{
				ServiceManager.Messages.ShowError(null, ex.Message);
				return 0;
			}
		}

		/// <summary>
		/// Builds the new path from the target path, the separator and the source name. The disk is
		/// moved first, as a file for snippets and as a directory otherwise, so a failing move
		/// throws before the tree is touched; a null target falls back to the root's first child.
		/// </summary>
		private int MoveFileSystemObject(IFileSystemObject source, IFileSystemObject target)
		{
			if (target == null)
			{
				target = (IFileSystemObject)rootFolder[0];
			}
			string path = target.Path;
			string newPath = path + Path.DirectorySeparatorChar + source.Name;
			if (source is SnippetNode)
			{
				System.IO.File.Move(source.Path, newPath);
			}
			else
			{
				System.IO.Directory.Move(source.Path, newPath);
			}
			SnippetFolderNode folder = (SnippetFolderNode)(object)target;
			int position = folder.GetPosition(source);
			folder.Insert(position, source);
			// A source without a parent is taken to live directly under the root.
			if (source.Parent != null)
			{
				((SnippetFolderNode)source.Parent).Remove(source);
			}
			else
			{
				rootFolder.Remove(source);
			}
			source.Parent = target;
			source.Path = newPath;
			folder = (source as SnippetFolderNode);
			if (folder != null)
			{
				// A moved folder also gets ChangePath, called after its own Path has been set.
				folder.ChangePath(folder);
			}
			return position;
		}

		public void MergeFrom(SnippetHierarchy other)
		{
			// The flag is ORed so that pending changes from either hierarchy are kept.
			isModified |= other.isModified;
			rootFolder.SyncChildren(other.GetRootFolder());
		}

		public object Clone()
		{
			return new SnippetHierarchy(this);
		}
	}
}
