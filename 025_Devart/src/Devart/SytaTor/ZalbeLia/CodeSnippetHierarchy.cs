/*
 * Holds one snippet tree rooted at a folder and serves it to the shell's hierarchy view.
 * SetRootFolder normalises the path and scans the tree through
 * CodeSnippetCollection.CreateChildren. That scan calls back into OnNodeAdded and OnNodeRemoved
 * here, which raise the base events and set a dirty flag. Drag and drop first moves the file or
 * folder on disk and then relinks the node, using the target that DragOver recorded. IsSameObject
 * decides whether a rescanned node matches an existing one, while Clone copies a tree and Merge
 * brings this tree in line with another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Devart.Shell;
using System.Text;
using System.Windows.Forms;
using Devart.Shell.Common;
using Devart.Shell.Common.Hierarchy;
using Devart.SytaTor;
using System.Collections;
using Devart.Shell.Common.Utils;
using System.Globalization;
using Devart.SytaTor.UI.Hierarchy;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;

namespace Devart.SytaTor.ZalbeLia
{
	internal class CodeSnippetHierarchy : HierarchyBase, IHierarchyDropTarget, ICloneable
	{
		Guid providerId;
		string rootFolder;
		CodeSnippetCollection rootSnippetCollection;
		/// <summary>
		/// Added, deleted and moved events set this flag. AddObject restores the earlier value
		/// afterwards, and Merge ORs in the source's value.
		/// </summary>
		bool dirty;
		/// <summary>
		/// Holds the target recorded by the last DragOver that allowed a move; DropNode uses it to
		/// pick the destination folder.
		/// </summary>
		INode dragOverObject;
		string name;

		/// <summary>
		/// Copy constructor used by Clone. It shares the image list but clones the node tree and
		/// attaches the cloned root to the new hierarchy.
		/// </summary>
		private CodeSnippetHierarchy(CodeSnippetHierarchy hierarchy)
			: base(hierarchy.Images, false)
		{
			this.providerId = hierarchy.providerId;
			this.name = hierarchy.name;
			this.rootFolder = hierarchy.rootFolder;
			this.dirty = hierarchy.dirty;
			this.rootSnippetCollection = (CodeSnippetCollection)hierarchy.RootSnippetCollection.Clone(null, this);
			this.rootSnippetCollection.ParentHierarchy = this;
		}

		/// <summary>
		/// The display name comes from the provider registered for providerId. The root starts
		/// expanded, and SetRootFolder scans it at once.
		/// </summary>
		public CodeSnippetHierarchy(Guid providerId, string rootDirectory)
			: base(ServiceManager.Images.Images, false)
		{
			this.providerId = providerId;
			name = ServiceManager.GetContainer(providerId).Resolve<IDatabaseProvider>().DisplayName;
			rootSnippetCollection = new CodeSnippetCollection(rootDirectory, true);
			rootSnippetCollection.ParentHierarchy = this;
			rootSnippetCollection.IsExpanded = true;
			SetRootFolder(rootDirectory);
		}

		public Guid ProviderId { get { return providerId; } }

		public CodeSnippetCollection RootSnippetCollection { get { return rootSnippetCollection; } }

		public void SetRootFolder(string folder)
		{
			// Trailing separators are trimmed, except from a drive's root, so that GetFileName
			// returns the folder name rather than an empty string.
			rootFolder = Path.GetFullPath(folder);
			// Example: C:\Snippets\ becomes C:\Snippets with the name Snippets, while C:\ is kept
			// as it is.
			if (rootFolder.Length > Path.GetPathRoot(rootFolder).Length)
				rootFolder = rootFolder.TrimEnd(new char[] { '\\', '/' });
			rootSnippetCollection.Path = rootFolder;
			rootSnippetCollection.Name = Path.GetFileName(rootFolder);
			ScanForSnippets();
		}

		public override string ToString()
		{
			return name;
		}

		private void ScanForSnippets()
		{
			// If the root folder is missing, nothing is scanned and the tree is left as it is.
			if (!Directory.Exists(rootSnippetCollection.Path))
				return;

			long startTime = MiscUtils.StartTiming();
			rootSnippetCollection.CreateChildren(null);
			Tracer.WriteInfoLine(string.Format(CultureInfo.InvariantCulture, "ScanForSnippets: {0} s", MiscUtils.FinishTiming(startTime)));
		}

		/// <summary>
		/// Walks every node in the data object and keeps the last one; the result is true only when
		/// that node is not null.
		/// </summary>
		private bool TryGetCodeSnippetNode(IDataObject dataObject, out INode node)
		{
			node = null;

			foreach (object dataItem in GetCodeSnippetNodes(dataObject))
				node = (INode)dataItem;

			return node != null;
		}

		/// <summary>
		/// Reads either a single node format or a list of data objects stored under
		/// CF_DATA_OBJECTS, yielding each inner node. Any other data yields a single null.
		/// </summary>
		private IEnumerable GetCodeSnippetNodes(IDataObject dataObject)
		{
			if (dataObject.GetDataPresent("CF_CODE_SNIPPET_NODE"))
				yield return dataObject.GetData("CF_CODE_SNIPPET_NODE", false);
			else if (dataObject.GetDataPresent("CF_DATA_OBJECTS"))
			{
				List<IDataObject> dobjs = (List<IDataObject>)dataObject.GetData("CF_DATA_OBJECTS");
				foreach (IDataObject data in dobjs)
					if (data.GetDataPresent("CF_CODE_SNIPPET_NODE"))
						yield return data.GetData("CF_CODE_SNIPPET_NODE", false);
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
				StringBuilder builder = new StringBuilder();
				BuildNodePath(builder, node.ParentNode);
				builder.AppendFormat("{0}{1}", '\u0001', node.Text);
				return builder.ToString();
			}
			return node.Text;
		}

		private void BuildNodePath(StringBuilder builder, INode node)
		{
			if (node.ParentNode != null)
			{
				BuildNodePath(builder, node.ParentNode);
				builder.AppendFormat("{0}{1}", '\u0001', node.Text);
			}
			else
				builder.AppendFormat("{0}", node.Text);
		}

		/// <summary>
		/// BeforeNodeDelete fires before the base deletion, so handlers still see the node in
		/// place.
		/// </summary>
		public override void DeleteNode(INode node)
		{
			if (BeforeNodeDelete != null)
				BeforeNodeDelete(this, new Devart.Shell.EventArgs<INode>(node));
			base.DeleteNode(node);
		}

		public event EventHandler<Devart.Shell.EventArgs<INode>> BeforeNodeDelete;

		/// <summary>
		/// Two snippet nodes that pass IsSameObject must also share IsRenamed, so a renamed node
		/// never matches an unrenamed one during a rescan.
		/// </summary>
		internal bool IsEqual(INode newObject, INode oldObject)
		{
			bool baseIsEqual = IsSameObject(newObject, oldObject);
			if (baseIsEqual)
			{
				CodeSnippetNode newsn, oldsn;
				if ((newsn = newObject as CodeSnippetNode) != null)
					if ((oldsn = oldObject as CodeSnippetNode) != null)
						return newsn.IsRenamed == oldsn.IsRenamed;
			}
			return baseIsEqual;
		}

		/// <summary>
		/// The node must already be in its parent's list. Its previous sibling, or null when it is
		/// first, tells the view where to insert it.
		/// </summary>
		internal void OnNodeAdded(INode node)
		{
			CodeSnippetCollection parent = (CodeSnippetCollection)node.ParentNode;
			int idx = ((System.Collections.IList)parent).IndexOf(node) - 1;
			NodeAddedEventArgs e = new NodeAddedEventArgs(this, parent, idx < 0 ? null : (INode)parent[idx], node);
			base.OnNodeAdded(e);
		}

		internal void OnNodeRemoved(INode node)
		{
			OnNodeDeleted(new NodeEventArgs(this, node));
		}

		internal void OnNodeChanged(INode node)
		{
			OnNodeChanged(new NodeEventArgs(this, node));
		}

		internal void ChildrenInvalidated(INode node)
		{
			OnNodeChildrenInvalidated(node);
		}

		public override void OnNodeMoved(INode parentNode, INode prevSiblingNode, INode node)
		{
			dirty = true;
			base.OnNodeMoved(parentNode, prevSiblingNode, node);
		}

		protected override void OnNodeAdded(NodeAddedEventArgs e)
		{
			dirty = true;
			base.OnNodeAdded(e);
		}

		protected override void OnNodeDeleted(NodeEventArgs e)
		{
			dirty = true;
			base.OnNodeDeleted(e);
		}
		public override void UpdateNodeStatus(INode node)
		{
			base.UpdateNodeStatus(node);
			CodeSnippetCollection collection = node as CodeSnippetCollection;
			if (collection != null)
				collection.UpdateHasNodesFlag();
		}

		/// <summary>
		/// Adds a new folder node at the position the parent computes, expands the parent and
		/// raises the added event with the previous sibling.
		/// </summary>
		public override INode AddObject(object nodeObject)
		{
			CodeSnippetCollection newCollection = (CodeSnippetCollection)nodeObject;
			CodeSnippetCollection parent = (CodeSnippetCollection)newCollection.ParentNode;
			int idx = parent.GetPosition(newCollection);
			parent.Insert(idx, newCollection);
			newCollection.ParentHierarchy = this;
			newCollection.ParentNode.IsExpanded = true;
			UpdateNodeStatus(newCollection.ParentNode);
			INode previous = null;
			if (idx != 0)
				previous = (INode)parent[idx - 1];
			NodeAddedEventArgs nodeAddedEvenArgs = new NodeAddedEventArgs(this, newCollection.ParentNode, previous, newCollection);
			bool wasDirty = dirty;
			this.OnNodeAdded(nodeAddedEvenArgs);
			// Adding a folder here does not by itself leave the tree marked as changed, although
			// OnNodeAdded set the flag; earlier changes stay marked.
			dirty = wasDirty;
			return (INode)nodeObject;
		}

		/// <summary>
		/// With null, returns a list holding only the root; a folder with children returns itself,
		/// and anything else gives an empty list. Each returned child is validated first, so
		/// missing folders carry their overlay before they are shown.
		/// </summary>
		protected override IList GetNodes(INode node)
		{
			IList result = null;
			if (node == null)
			{
				node = rootSnippetCollection;
				result = new ArrayList { rootSnippetCollection };
			}
			else
			{
				CodeSnippetCollection collection = node as CodeSnippetCollection;
				if (collection != null && collection.HasNodes)
					result = collection;
			}
			if (result != null)
				foreach (object child in result)
				{
					CodeSnippetCollection col = child as CodeSnippetCollection;
					if (col != null)
						col.Validate();
					else
					{
						CodeSnippetNode node2 = child as CodeSnippetNode;
						if (node2 != null)
							node2.Validate();
					}
				}

			return result ?? new ArrayList();
		}

		/// <summary>
		/// Searches the whole tree with NodeComparer, checking children before their parent, and
		/// returns the first node that compares equal, or null.
		/// </summary>
		public INode FindNode(INode node)
		{
			if (node == null) return null;
			return FindNode(node, GetChildren(rootSnippetCollection), new NodeComparer());
		}

		private INode FindNode(INode node, IList rootCollection, NodeComparer comparer)
		{
			INode tNode = null;
			foreach (INode nod in rootCollection)
			{
				if (!nod.IsAlwaysLeaf)
					if ((tNode = FindNode(node, GetChildren(nod), comparer)) != null)
						return tNode;
				if (comparer.Compare(node, nod) == 0)
					return nod;
			}
			return null;
		}

		protected override INode CreateNode(INode parentNode, object nodeObject)
		{
			if (nodeObject == null)
				return rootSnippetCollection;
			return (INode)nodeObject;
		}

		protected override void ChangeNodeObject(INode node, object newObject)
		{
		}

		/// <summary>
		/// Null gives the root. The root is rescanned from disk before its children are returned,
		/// and any other node's current children are copied as they are.
		/// </summary>
		protected override IList CreateChildren(object nodeObject, bool force, IAsyncOperation asyncOperation)
		{
			ArrayList nodes = new ArrayList();
			if (nodeObject == null)
			{
				nodes.Add(rootSnippetCollection);
			}
			else if (nodeObject == rootSnippetCollection)
			{
				rootSnippetCollection.IsExpanded = true;
				rootSnippetCollection.CreateChildren(null);
				nodes.AddRange(rootSnippetCollection);
			}
			else
			{
				nodes.AddRange((ICollection)nodeObject);
			}
			return nodes;
		}

		/// <summary>
		/// Folders match by path, ignoring case. Snippets, as nodes or as CodeSnippet objects,
		/// match only when file path, title, description, both shortcuts and code are all equal, so
		/// a rescan treats an edited snippet as removed and re-added.
		/// </summary>
		protected override bool IsSameObject(object newObject, object oldObject)
		{
			if (newObject == null || oldObject == null)
				return false;

			CodeSnippetCollection newSC = newObject as CodeSnippetCollection;
			if (newSC != null)
			{
				CodeSnippetCollection oldSC = oldObject as CodeSnippetCollection;
				if (oldSC != null)
					return 0 == string.Compare(newSC.Path, oldSC.Path, StringComparison.InvariantCultureIgnoreCase);
			}

			CodeSnippet newsn = null, oldsn = null;
			CodeSnippetNode newsnn = newObject as CodeSnippetNode;
			if (newsnn != null)
				newsn = newsnn.Snippet;
			else
				newsn = newObject as CodeSnippet;
			if (newsn == null)
				return false;
			CodeSnippetNode oldsnn = oldObject as CodeSnippetNode;
			if (oldsnn != null)
				oldsn = oldsnn.Snippet;
			else
				oldsn = oldObject as CodeSnippet;
			if (oldsn == null)
				return false;

			return newsn.FilePath == oldsn.FilePath
				&& newsn.Title == oldsn.Title
				&& newsn.Description == oldsn.Description
				&& newsn.Shortcut == oldsn.Shortcut
				&& newsn.ComplexShortcut == oldsn.ComplexShortcut
				&& newsn.Code == oldsn.Code;
		}

		public int DragEnter(IDataObject dataObject, int keyState, INode node, out DragDropEffects effect)
		{
			effect = DragDropEffects.None;
			return 0;
		}

		public int DragLeave()
		{
			return 0;
		}

		/// <summary>
		/// Dropping a node onto its own parent is refused. Within one folder a snippet target is
		/// refused, so siblings cannot be reordered; any other target is recorded in dragOverObject
		/// and allows a move.
		/// </summary>
		public int DragOver(IDataObject dataObject, int keyState, INode node, out DragDropEffects effect)
		{
			effect = DragDropEffects.None;
			INode objectNode;

			if (dataObject != null && node != null && TryGetCodeSnippetNode(dataObject, out objectNode))
			{
				if (node == objectNode.ParentNode)
					return 0;

				if (node.ParentNode != objectNode.ParentNode || !(node is CodeSnippetNode))
				{
					dragOverObject = node;
					effect = DragDropEffects.Move;
				}
			}

			return 0;
		}

		public int Drop(IDataObject dataObject, int keyState, INode[] nodes, INode node, out DragDropEffects effect)
		{
			// The tree hands the target node; the dragged snippets are read from the data object.
			INode parentNode = node == null ? null : node.ParentNode;
			effect = DragDropEffects.None;

			if (dataObject == null)
				return 0;

			// Each dragged node is moved separately; effect stays Move once any move succeeds.
			foreach (object obj in GetCodeSnippetNodes(dataObject))
			{
				DropNode(parentNode, node, (IFileSystemObject)obj, ref effect);
			}

			return 0;
		}

		/// <summary>
		/// A folder dropped on its current parent is ignored. The destination is the root when
		/// there is no target, otherwise the recorded folder or the recorded snippet's folder.
		/// Failures are shown as error messages and leave effect unchanged.
		/// </summary>
		private int DropNode(INode parentNode, INode node, IFileSystemObject fileObject, ref DragDropEffects effect)
		{
			INode objectNode = (INode)fileObject;

			if (node is CodeSnippetCollection && node == objectNode.ParentNode)
				return 0;

			try
			{
				if (dragOverObject.OverlayIndex == CodeSnippetCollection.RedOverlayIndex)
					throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, ZalbeLiaSR.CodeSnippets_TargetInvalid, ((IFileSystemObject)dragOverObject).Path));

				if (!fileObject.Exists)
					throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, ZalbeLiaSR.CodeSnippets_DragingNotExists, fileObject.Path));

				if (node == null && parentNode == null)
					parentNode = rootSnippetCollection;
				else if (dragOverObject is CodeSnippetCollection)
					parentNode = dragOverObject;
				else
					parentNode = dragOverObject.ParentNode;

				// The destination is expanded first, so the moved node shows once it arrives.
				if (!parentNode.IsExpanded)
				{
					parentNode.IsExpanded = true;
					UpdateNodeStatus(parentNode);
				}

				// The returned index locates the previous sibling that the move event reports.
				int	idx = ObjectMove(fileObject, (IFileSystemObject)parentNode);

				INode prevSibl = idx == 0 ? null : (INode)((CodeSnippetCollection)parentNode)[idx - 1];

				OnNodeMoved(parentNode, prevSibl, objectNode);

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
		/// Moves the item on disk first, so if that throws, the tree is left untouched. It then
		/// inserts the node at its sorted position in the destination, removes it from its old
		/// parent and returns that position. A null destination falls back to the root's first
		/// child.
		/// </summary>
		private int ObjectMove(IFileSystemObject source, IFileSystemObject destination)
		{
			if (destination == null)
				destination = (IFileSystemObject)rootSnippetCollection[0];
			string path = destination.Path;
			string newPath = path + Path.DirectorySeparatorChar + source.Name;
			if (source is CodeSnippetNode)
				File.Move(source.Path, newPath);
			else
				Directory.Move(source.Path, newPath);

			CodeSnippetCollection destColl = (CodeSnippetCollection)destination;
			int position = destColl.GetPosition(source);
			destColl.Insert(position, source);
			if (source.Parent != null)
				((CodeSnippetCollection)source.Parent).Remove(source);
			else
				rootSnippetCollection.Remove(source);

			// Parent and Path change only after the node has been relinked, and a moved folder
			// also has ChangePath called on itself.
			source.Parent = destination;
			source.Path = newPath;
			destColl = source as CodeSnippetCollection;
			if (destColl != null)
				destColl.ChangePath(destColl);
			return position;
		}

		/// <summary>
		/// Combines the dirty flags and brings this tree in line with the source's, raising an
		/// event for each difference.
		/// </summary>
		public void Merge(CodeSnippetHierarchy source)
		{
			dirty |= source.dirty;
			rootSnippetCollection.Merge(source.RootSnippetCollection);
		}

		public object Clone()
		{
			return new CodeSnippetHierarchy(this);
		}
	}
}
