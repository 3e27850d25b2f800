/*
 * Holds the tree of code-snippet folders for one database provider, rooted at a directory on disk.
 * Setting the root path normalizes it and rescans the directory into the root folder node. Node
 * add, move and delete events mark the tree as modified. Drag and drop runs in two steps: DragOver
 * records the drop target, and Drop moves each dragged file or directory on disk before moving its
 * node under the target folder. Clone makes a deep copy of the tree, and Merge folds another
 * tree's root folder into this one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

using System.Windows.Forms;

using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Integration;

using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;
using Devart.SytaTor.UI.Hierarchy;

namespace gp
{
	internal class CodeSnippetHierarchy : HierarchyBase, IHierarchyDropTarget, ICloneable
	{
		private string rootPath;

		/// <summary>
		/// Set by the add, move and delete event overrides, restored by AddObject, and combined by
		/// OR in Merge.
		/// </summary>
		private bool isModified;
		private readonly CodeSnippetFolderNode rootFolder;

		/// <summary>
		/// Set only by DragOver and read by MoveObject, so a drop relies on an earlier DragOver
		/// over the same target.
		/// </summary>
		private INode dropTargetNode;

		private readonly string providerName;

		private readonly Guid providerId;

		private bool sortDescending;

		/// <summary>
		/// Copy constructor used by Clone. The root folder is deep-cloned with this instance as its
		/// hierarchy.
		/// </summary>
		private CodeSnippetHierarchy(CodeSnippetHierarchy pc) :
			base(pc.Images, false)
		{
			providerId = pc.ProviderId;
			providerName = pc.providerName;
			rootPath = pc.rootPath;
			isModified = pc.isModified;

			SortDescending = pc.SortDescending;

			rootFolder = (CodeSnippetFolderNode)pc.RootFolder.Clone(null, this);
			RootFolder.ParentHierarchy = this;
		}

		/// <summary>
		/// Q is the provider id, used to look up the display name that ToString returns. z is the
		/// snippet directory. The root node is created as the root, so it can't be renamed or
		/// deleted, and SetRootPath fills it from disk.
		/// </summary>
		public CodeSnippetHierarchy(Guid Q, string z)
			: base(ServiceManager.Images.Images, false)
		{
			providerId = Q;
			providerName = ServiceManager.GetContainer(Q).Resolve<IDatabaseProvider>().DisplayName;
			rootFolder = new CodeSnippetFolderNode(z, true)
			{
				ParentHierarchy = this,
				IsExpanded = true
			};
			SetRootPath(z);
		}

		#region Properties
		public Guid ProviderId
		{
			get { return this.providerId; }
		}

		public CodeSnippetFolderNode RootFolder
		{
			get { return this.rootFolder; }
		}

		public bool SortDescending
		{
			get { return this.sortDescending; }
			set { this.sortDescending = value; }
		}
		#endregion

		public void SetRootPath(string folderPath)
		{
			try
			{
				// Trailing separators are trimmed, except from a drive's root, otherwise
				// Path.GetFileName would return an empty name for the root.
				this.rootPath = Path.GetFullPath(folderPath);
				// For "C:\Snippets\" the root "C:\" is 3 characters, shorter than the 12-character
				// path, so the path is trimmed to "C:\Snippets". For "C:\" the lengths are equal
				// and nothing is trimmed.
				if (this.rootPath.Length > Path.GetPathRoot(this.rootPath).Length)
					this.rootPath = this.rootPath.TrimEnd('\\', '/');
				this.RootFolder.Path = this.rootPath;
				this.RootFolder.Name = Path.GetFileName(this.rootPath);
				this.ScanForSnippets();
			}
			catch (Exception tf) when (tf is MessageException || tf is IOException)
			{
				// Scan errors are shown to the user instead of thrown; exceptions of any other
				// type still propagate.
				ServiceManager.Messages.ShowError(null, tf.Message);
			}
		}

		public override string ToString()
		{
			return this.providerName;
		}

		private void ScanForSnippets()
		{
			// If the root directory is missing, the existing children are kept and no scan takes
			// place.
			if (!Directory.Exists(this.RootFolder.Path))
				return;

			long start = MiscUtils.StartTiming();

			this.RootFolder.ClearNodes();
			this.RootFolder.CreateChildren(null);

			Tracer.WriteInfoLine(string.Format(
				CultureInfo.InvariantCulture,
				"ScanForSnippets: {0} s", MiscUtils.FinishTiming(start)));
		}

		/// <summary>
		/// Keeps the last object enumerated and succeeds only when that object is non-null.
		/// </summary>
		private bool TryGetDraggedNode(IDataObject dataObject, out INode node)
		{
			node = null;
			foreach (INode i in this.GetDraggedObjects(dataObject))
				node = i;
			return (node != null);
		}

		/// <summary>
		/// Yields a single snippet node when present. Otherwise it yields every snippet node in a
		/// "CF_DATA_OBJECTS" list, which may be none. If neither format is present, it yields one
		/// null.
		/// </summary>
		private IEnumerable GetDraggedObjects(IDataObject dataObject)
		{
			if (dataObject.GetDataPresent("CF_CODE_SNIPPET_NODE"))
			{
				yield return dataObject.GetData("CF_CODE_SNIPPET_NODE", false);
				yield break;
			}
			if (dataObject.GetDataPresent("CF_DATA_OBJECTS"))
			{
				foreach (IDataObject data in (List<IDataObject>)dataObject.GetData("CF_DATA_OBJECTS"))
				{
					if (data.GetDataPresent("CF_CODE_SNIPPET_NODE"))
						yield return data.GetData("CF_CODE_SNIPPET_NODE", false);
				}
			}
			else
			{
				yield return null;
			}
		}

		public string GetNodePath(INode node)
		{
			if (node.ParentNode != null)
			{
				StringBuilder stringBuilder = new StringBuilder();
				this.AppendParentPath(stringBuilder, node.ParentNode);
				stringBuilder.AppendFormat("{0}{1}", '\u0001', node.DisplayText);
				return stringBuilder.ToString();
			}
			return node.DisplayText;
		}

		private void AppendParentPath(StringBuilder sb, INode pn)
		{
			if (pn.ParentNode != null)
			{
				this.AppendParentPath(sb, pn.ParentNode);
				sb.AppendFormat("{0}{1}", '\u0001', pn.DisplayText);
				return;
			}
			sb.AppendFormat("{0}", pn.DisplayText);
		}

		public event EventHandler<EventArgs<INode>> NodeDeleting;

		/// <summary>
		/// Subscribers are notified before the base deletion runs.
		/// </summary>
		public override void DeleteNode(INode node)
		{
			if (this.NodeDeleting != null)
			{
				this.NodeDeleting(this, new EventArgs<INode>(node));
			}
			base.DeleteNode(node);
		}
		#region Internal
		/// <summary>
		/// Two nodes are the same snippet when IsSameObject matches them and, if both are mDN
		/// nodes, their XDd values are also equal.
		/// </summary>
		internal bool IsSameSnippet(INode source, INode destination)
		{
			bool same = IsSameObject(source, destination);
			if (same)
			{
				if (source is mDN dn && destination is mDN dn2)
				{
					return dn.XDd == dn2.XDd;
				}
			}
			return same;
		}

		internal void RaiseNodeAdded(INode node)
		{
			CodeSnippetFolderNode folderSet = (CodeSnippetFolderNode)node.ParentNode;
			// The previous sibling is the node one index earlier; at index 0, or when the node is
			// not found, it is null.
			int num = ((IList)folderSet).IndexOf(node) - 1;
			NodeAddedEventArgs ev = new NodeAddedEventArgs(this, folderSet, (num < 0) ? null : (INode)folderSet[num], node);
			this.OnNodeAdded(ev);
		}
		#endregion

		public override void OnNodeMoved(INode node, INode oldParentNode, INode oldPrevSiblingNode)
		{
			this.isModified = true;
			base.OnNodeMoved(node, oldParentNode, oldPrevSiblingNode);
		}
		protected override void OnNodeAdded(NodeAddedEventArgs e)
		{
			this.isModified = true;
			base.OnNodeAdded(e);
		}
		protected override void OnNodeDeleted(NodeEventArgs e)
		{
			this.isModified = true;
			base.OnNodeDeleted(e);
		}
		/// <summary>
		/// Accepts only folder nodes whose parent is already set. The node is inserted at the
		/// position its parent computes, and the parent is expanded.
		/// </summary>
		public override INode AddObject(object item)
		{
			CodeSnippetFolderNode newNode = (CodeSnippetFolderNode)item;

			CodeSnippetFolderNode folderNode = (CodeSnippetFolderNode)newNode.ParentNode;
			int num = folderNode.GetPosition(newNode);

			folderNode.Insert(num, newNode);
			newNode.ParentHierarchy = this;

			newNode.ParentNode.IsExpanded = true;
			this.UpdateNodeStatus(newNode.ParentNode);

			INode prev = null;
			if (num != 0)
			{
				prev = (INode)folderNode[num - 1];
			}
			NodeAddedEventArgs e = new NodeAddedEventArgs(this, newNode.ParentNode, prev, newNode);

			bool wasModified = this.isModified;
			this.OnNodeAdded(e);
			// Unlike the other node events, adding through here leaves the modified flag as it
			// was, because this reset runs after OnNodeAdded.
			this.isModified = wasModified;

			return (INode)item;
		}

		/// <summary>
		/// A null parent returns a list holding only the root. A folder with children returns the
		/// folder itself; anything else returns an empty list. The existence status of each
		/// returned item is refreshed first.
		/// </summary>
		protected override IList GetNodes(INode parenNode)
		{
			IList result = null;
			if (parenNode == null)
			{
				result = new ArrayList { RootFolder };
			}
			else if (parenNode is CodeSnippetFolderNode sfn && sfn.HasNodes)
			{
				result = sfn;
			}
			if (result != null)
			{
				foreach (object o in result)
				{
					if (o is CodeSnippetFolderNode sfn)
						sfn.CheckExists();
					else if (o is mDN SnippetNode)
						SnippetNode.lDU();
				}
			}
			return result ?? new ArrayList();
		}
		public INode FindNode(INode node)
		{
			if (node == null)
				return null;

			return this.RootFolder.FindNode(node);
		}

		protected override INode CreateNode(INode parenNode, object item)
		{
			if (item != null)
			{
				return (INode)item;
			}
			// A null item maps to the root folder; any other item is already a node.
			INode subState = this.RootFolder;
			return subState;
		}

		protected override void ChangeNodeObject(INode node, object newObject)
		{
			return;
		}

		protected override IList CreateChildren(
			object parentObject, bool doRead, CancellationToken cancellationToken)
		{
			ArrayList list = new ArrayList();
			if (parentObject == null)
			{
				list.Add(this.RootFolder);
			}
			else if (parentObject == this.RootFolder)
			{
				// The root is cleared and re-read from disk each time it is expanded. Other
				// folders return their existing children without reading the disk.
				this.RootFolder.IsExpanded = true;
				this.RootFolder.Clear();
				this.RootFolder.CreateChildren(null);
				list.AddRange(this.RootFolder);
			}
			else
				list.AddRange((ICollection)parentObject);

			return list;
		}

		/// <summary>
		/// Folders match by path, ignoring case. Snippet nodes and snippets match when their file
		/// path, title, description, shortcuts and code are all equal. A folder never matches a
		/// snippet.
		/// </summary>
		protected override bool IsSameObject(object lhs, object rhs)
		{
			if (lhs == null || rhs == null)
				return false;

			CodeSnippetFolderNode sLhs = lhs as CodeSnippetFolderNode;
			CodeSnippetFolderNode sRhs;
			if (sLhs != null && (sRhs = rhs as CodeSnippetFolderNode) != null)
				return (string.Compare(sLhs.Path, sRhs.Path, StringComparison.InvariantCultureIgnoreCase) == 0);

			CodeSnippet iLhs = (lhs as mDN)?.Snippet ?? lhs as CodeSnippet;
			CodeSnippet iRhs = (rhs as mDN)?.Snippet ?? rhs as CodeSnippet;
			return iLhs != null &&
				iRhs != null &&
				iLhs.FilePath == iRhs.FilePath &&
				iLhs.Title == iRhs.Title &&
				iLhs.Description == iRhs.Description &&
				iLhs.Shortcut == iRhs.Shortcut &&
				iLhs.ComplexShortcut == iRhs.ComplexShortcut &&
				iLhs.Code == iRhs.Code;
		}

		public int DragEnter(IDataObject dataObject, int keyState, INode targetNode, out DragDropEffects effect)
		{
			// Always reports no effect; DragOver decides whether a drop is allowed.
			effect = DragDropEffects.None;
			return 0;
		}

		public int DragLeave()
		{
			return 0;
		}

		/// <summary>
		/// Allows a move unless the target is already the dragged node's parent, or is a snippet in
		/// the same folder as the dragged node. Dropping onto a folder elsewhere, or onto a snippet
		/// in another folder, records that node as the drop target.
		/// </summary>
		public int DragOver(IDataObject dataObject, int keyState, INode targetNode, out DragDropEffects effect)
		{
			effect = DragDropEffects.None;
			INode node;
			if (dataObject != null && targetNode != null && TryGetDraggedNode(dataObject, out node))
			{
				if (targetNode == node.ParentNode)
				{
					return 0;
				}
				if (targetNode.ParentNode != node.ParentNode || !(targetNode is mDN))
				{
					this.dropTargetNode = targetNode;
					effect = DragDropEffects.Move;
				}
			}
			return 0;
		}

		public int Drop(IDataObject dataObject, int keyState, INode[] node, INode targetNode, out DragDropEffects effect)
		{
			effect = DragDropEffects.None;
			if (dataObject == null)
			{
				return 0;
			}

			// Each dragged object is moved and any error is reported on its own. Once any item
			// moves, the effect stays Move.
			foreach (object item in this.GetDraggedObjects(dataObject))
				this.MoveObject(targetNode, (IFileSystemObject)item, ref effect);

			return 0;
		}

		private int MoveObject(INode targetNode, IFileSystemObject o, ref DragDropEffects effect)
		{
			INode sourceNode = (INode)o;
			// Dropping a folder onto itself is ignored.
			if (sourceNode is CodeSnippetFolderNode && sourceNode == this.dropTargetNode)
			{
				return 0;
			}
			try
			{
				// A target that CheckExists marked as missing is refused.
				if (this.dropTargetNode.OverlayIndex == 45)
					throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
						ZalbeLiaSR.CodeSnippets_TargetInvalid, ((IFileSystemObject)this.dropTargetNode).Path));

				if (!o.Exists)
					throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
						ZalbeLiaSR.CodeSnippets_DragingNotExists, o.Path));

				// With no target node the root is used. A folder target is used as is, and a
				// snippet target is replaced by its parent folder.
				INode parent = (targetNode != null) ? (this.dropTargetNode is CodeSnippetFolderNode ? this.dropTargetNode : this.dropTargetNode.ParentNode) : this.RootFolder;
				if (!parent.IsExpanded)
				{
					parent.IsExpanded = true;
					this.UpdateNodeStatus(parent);
				}
				int position = this.MoveFileSystemObject(o, (IFileSystemObject)parent);

				INode prevSiblingNode = (position == 0) ? null : (INode)((CodeSnippetFolderNode)parent)[position - 1];
				this.OnNodeMoved(parent, prevSiblingNode, sourceNode);
				effect = DragDropEffects.Move;
			}
			catch (DirectoryNotFoundException)
			{
				ServiceManager.Messages.ShowError(null, ZalbeLiaSR.CodeSnippets_TargetFolderNotExists);
			}
			catch (Exception ex)
			{
				ServiceManager.Messages.ShowError(null, ex.Message);
			}
			return 0;
		}

		/// <summary>
		/// Builds the destination as the target path, a separator and the object's name, then moves
		/// the file or directory on disk. Because the disk move runs first, a failure there leaves
		/// the tree unchanged. The node is then inserted at its sorted position in the target,
		/// removed from its old parent, and given its new parent and path. Returns the insertion
		/// index.
		/// </summary>
		private int MoveFileSystemObject(IFileSystemObject o, IFileSystemObject target)
		{
			if (target == null)
			{
				// With no target, the root's first child is used.
				target = (IFileSystemObject)this.RootFolder[0];
			}
			string destFileName = target.Path + Path.DirectorySeparatorChar + o.Name;
			if (o is mDN)
			{
				File.Move(o.Path, destFileName);
			}
			else
			{
				Directory.Move(o.Path, destFileName);
			}
			CodeSnippetFolderNode folderNode = (CodeSnippetFolderNode)target;
			int position = folderNode.GetPosition(o);
			folderNode.Insert(position, o);
			if (o.Parent != null)
			{
				((CodeSnippetFolderNode)o.Parent).Remove(o);
			}
			else
			{
				this.RootFolder.Remove(o);
			}
			o.Parent = target;
			o.Path = destFileName;

			folderNode = (o as CodeSnippetFolderNode);
			folderNode?.ChangePath(folderNode);

			return position;
		}

		public void Merge(CodeSnippetHierarchy pc)
		{
			// The merged tree counts as modified if either tree was modified.
			this.isModified |= pc.isModified;
			this.RootFolder.Merge(pc.RootFolder);
		}

		public void Sort()
		{
			this.RootFolder.Sort();
		}

		/// <summary>
		/// Returns a deep copy of the whole node tree, bound to the new hierarchy.
		/// </summary>
		public object Clone()
		{
			return new CodeSnippetHierarchy(this);
		}
	}
}
