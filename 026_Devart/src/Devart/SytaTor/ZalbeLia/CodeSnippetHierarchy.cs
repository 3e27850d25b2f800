/*
 * Presents a folder tree of code snippet files as a hierarchy for one database provider. A root
 * CodeSnippetCollection is pointed at a folder and scanned, and its folders and snippet nodes are
 * handed to the base hierarchy as children. Added, deleted and moved nodes set a shared modified
 * flag, which Merge combines with another hierarchy's flag and Clone copies. Drag-and-drop works
 * in two steps: DragOver records the node under the cursor in dropTarget, and Drop then moves each
 * dragged file or folder on disk and in the collections, using that recorded target. Nodes are
 * matched by folder path or by comparing snippet fields rather than by reference.
 */
namespace Devart.SytaTor.ZalbeLia
{
	using System;
	using System.Collections;
	using System.IO;
	using System.Text;
	using System.Windows.Forms;
	using Devart.Shell;
	using Devart.Shell.Common;
	using Devart.Shell.Common.Hierarchy;
	using Devart.Shell.Common.Quality;
	using Devart.Shell.Common.Utils;
	using System.Globalization;
	using Devart.Shell.Common.Operation;
	using System.Collections.Generic;

	internal class CodeSnippetHierarchy : HierarchyBase, IHierarchyDropTarget, ICloneable
	{
		private Guid providerId;
		private string rootDirectory = null;
		/// <summary>
		/// The single top-level folder node; GetNodes and CreateChildren both return it as the only
		/// child of the invisible root, and its Path follows rootDirectory.
		/// </summary>
		private CodeSnippetCollection rootCollection;
		/// <summary>
		/// Set by the node added, deleted and moved overrides; AddObject restores its earlier
		/// value, and Merge ORs it with the source's flag.
		/// </summary>
		private bool isModified = false;
		/// <summary>
		/// The last node DragOver accepted as a move target; DoMove reads it to choose the
		/// destination folder, so a Drop depends on a DragOver before it.
		/// </summary>
		private INode dropTarget;
		private string providerName;
		/// <summary>
		/// Raised by DeleteNode before the base deletion runs, so handlers still see the node in
		/// its place.
		/// </summary>
		public event EventHandler<EventArgs<INode>> BeforeNodeDelete;

		/// <summary>
		/// Copy constructor used by Clone: plain fields are copied, the root collection is cloned
		/// with this hierarchy as owner, and its ParentHierarchy is then set explicitly.
		/// </summary>
		private CodeSnippetHierarchy(CodeSnippetHierarchy hierarchy)
			: base(hierarchy.Images, false)
		{
			this.providerId = hierarchy.providerId;
			this.providerName = hierarchy.providerName;
			this.rootDirectory = hierarchy.rootDirectory;
			this.isModified = hierarchy.isModified;
			this.rootCollection = (CodeSnippetCollection)hierarchy.RootSnippetCollection.Clone(null, this);
			this.rootCollection.ParentHierarchy = this;
		}

		public CodeSnippetHierarchy(Guid providerId, string rootDirectory)
			: base(ServiceManager.Images.Images, false)
		{
			this.providerId = providerId;
			// The display name is resolved once here from the provider's container, and ToString
			// returns it.
			this.providerName = ServiceManager.GetContainer(providerId).Resolve<IDatabaseProvider>().DisplayName;
			this.rootCollection = new CodeSnippetCollection(rootDirectory, true);
			this.rootCollection.ParentHierarchy = this;
			this.rootCollection.IsExpanded = true;
			// The root collection must exist before this call, because SetRootFolder writes its
			// Path and Name and scans it.
			SetRootFolder(rootDirectory);
		}

		public Guid ProviderId
		{
			get { return this.providerId; }
		}

		public CodeSnippetCollection RootSnippetCollection
		{
			get { return this.rootCollection; }
		}

		public void SetRootFolder(String folder)
		{
			// Trailing separators are trimmed, except from a drive's root, so that GetFileName
			// returns the folder name instead of an empty string.
			this.rootDirectory = Path.GetFullPath(folder);
			// For example, C:\Snippets\ becomes C:\Snippets, while C:\ is kept because its length
			// equals the length of its root.
			if (this.rootDirectory.Length > Path.GetPathRoot(this.rootDirectory).Length)
				this.rootDirectory = this.rootDirectory.TrimEnd('\\', '/');
			this.rootCollection.Path = this.rootDirectory;
			this.rootCollection.Name = Path.GetFileName(this.rootDirectory);
			// Changing the folder rebuilds the children at once.
			this.ScanForCodeSnippets();
		}

		public override String ToString()
		{
			return this.providerName;
		}

		private void ScanForCodeSnippets()
		{
			// A missing folder leaves the collection without newly scanned children and logs no
			// timing.
			if (!Directory.Exists(this.rootCollection.Path))
				return;

			long time = MiscUtils.StartTiming();

			this.rootCollection.CreateChildren(null);

			Tracer.WriteInfoLine(String.Format(CultureInfo.InvariantCulture, "ScanForSnippets: {0} s", MiscUtils.FinishTiming(time)));
		}

		/// <summary>
		/// Walks every dragged entry and keeps the last one. It returns false when there are none,
		/// or when the data has neither known format and GetDraggedList yields a single null.
		/// </summary>
		private bool GetDraggedItem(IDataObject dataObject, out INode dragged)
		{
			dragged = null;
			foreach (object o in GetDraggedList(dataObject))
			{
				dragged = (INode)o;
			}
			return dragged != null;
		}

		/// <summary>
		/// Yields one node from the CF_CODE_SNIPPET_NODE format, or else each node in that format
		/// among the IDataObjects stored under CF_DATA_OBJECTS, skipping entries without it.
		/// </summary>
		private IEnumerable GetDraggedList(IDataObject dataObject)
		{
			if (dataObject.GetDataPresent("CF_CODE_SNIPPET_NODE"))
			{
				yield return dataObject.GetData("CF_CODE_SNIPPET_NODE", false);
			}
			else if (dataObject.GetDataPresent("CF_DATA_OBJECTS"))
			{
				List<IDataObject> dataObjs = (List<IDataObject>)dataObject.GetData("CF_DATA_OBJECTS");
				foreach (IDataObject data in dataObjs)
				{
					if (data.GetDataPresent("CF_CODE_SNIPPET_NODE"))
						yield return data.GetData("CF_CODE_SNIPPET_NODE", false);
				}
			}
			else 
				yield return null;
		}

		/// <summary>
		/// Joins node texts from the top ancestor down, separated by the character with code 1. A
		/// node Select inside Queries under root Snippets gives Snippets, Queries and Select joined
		/// by that character. A node without a parent gives just its text.
		/// </summary>
		public String GetNodePath(INode node)
		{
			if (node.ParentNode != null)
			{
				StringBuilder path = new StringBuilder();
				AppendPath(path, node.ParentNode);
				path.AppendFormat("{0}{1}", '\x0001', node.Text);

				return path.ToString();
			}
			else
				return node.Text;
		}

		/// <summary>
		/// Recurses to the top ancestor first so texts are appended root-first; the top one gets no
		/// leading separator.
		/// </summary>
		private void AppendPath(StringBuilder path, INode node)
		{
			if (node.ParentNode != null)
			{
				AppendPath(path, node.ParentNode);
				path.AppendFormat("{0}{1}", '\x0001', node.Text);
			}
			else
			{
				path.AppendFormat("{0}", node.Text);
			}
		}

		public override void DeleteNode(INode node)
		{
			if (BeforeNodeDelete != null)
				BeforeNodeDelete(this, new EventArgs<INode>(node));

			base.DeleteNode(node);
		}

		/// <summary>
		/// Equal when IsSameObject matches the two and, if both are snippet nodes, their IsRenamed
		/// flags agree, so a rename alone makes them differ.
		/// </summary>
		internal bool IsEqual(INode newObject, INode oldObject)
		{
			bool result = IsSameObject(newObject, oldObject);

			CodeSnippetNode newNode, oldNode;
			if (result && (newNode = newObject as CodeSnippetNode) != null)
			{
				if ((oldNode = oldObject as CodeSnippetNode) != null)
					result = newNode.IsRenamed == oldNode.IsRenamed;
			}

			return result;
		}

		internal void OnNodeAdded(INode node)
		{
			CodeSnippetCollection collection = (CodeSnippetCollection)node.ParentNode;
			// The index minus one gives the previous sibling; a node at index 0 gives -1, which is
			// reported as no previous sibling.
			int nodePos = collection.IndexOf(node) - 1;
			NodeAddedEventArgs args = new NodeAddedEventArgs(this, collection, nodePos < 0 ? null : collection[nodePos], node);
			OnNodeAdded(args);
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
			this.OnNodeChildrenInvalidated(node);
		}

		public override void OnNodeMoved(INode parentNode, INode prevSiblingNode, INode node)
		{
			// Each structural change marks the hierarchy modified before listeners are notified,
			// as the added and deleted overrides below also do.
			this.isModified = true;
			base.OnNodeMoved(parentNode, prevSiblingNode, node);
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

		public override void UpdateNodeStatus(INode node)
		{
			base.UpdateNodeStatus(node);

			CodeSnippetCollection collection;
			// Folders refresh their HasNodes flag after the base update; GetNodes checks that flag
			// before listing children.
			if ((collection = node as CodeSnippetCollection) != null)
				collection.UpdateHasNodesFlag();
		}

		public override INode AddObject(object nodeObject)
		{
			// Only folders are accepted here: the object must be a CodeSnippetCollection whose
			// ParentNode is already set to the destination folder.
			CodeSnippetCollection collection = (CodeSnippetCollection)nodeObject;
			CodeSnippetCollection destination = (CodeSnippetCollection)collection.ParentNode;

			// GetPosition picks the insertion index, and the previous sibling for the event is
			// taken from the slot just before it.
			int pos = destination.GetPosition(collection);

			destination.Insert(pos, collection);

			collection.ParentHierarchy = this;

			// The parent is expanded and its status refreshed so the new folder shows under it.
			collection.ParentNode.IsExpanded = true;
			UpdateNodeStatus(collection.ParentNode);

			INode prevSibling = null;
			if (pos != 0)
				prevSibling = destination[pos - 1];

			NodeAddedEventArgs args = new NodeAddedEventArgs(
				this,
				collection.ParentNode,
				prevSibling,
				collection);

			bool wasModified = this.isModified;
			OnNodeAdded(args);

			// The flag is restored after raising the event, because the OnNodeAdded override sets
			// it to true; adding a whole folder through this method therefore leaves earlier
			// changes marked and marks none of its own.
			this.isModified = wasModified;

			return (INode)nodeObject;
		}

		protected override IList GetNodes(INode parent)
		{
			IList nodes = null;

			// A null parent stands for the invisible root, whose single child is rootCollection.
			if (parent == null)
			{
				// Create virtual root node
				parent = this.rootCollection;
				nodes = new ArrayList { this.rootCollection };
			}
			else
			{
				CodeSnippetCollection collection;
				// A folder whose HasNodes is false, or a snippet node, yields an empty list.
				if ((collection = parent as CodeSnippetCollection) != null && collection.HasNodes)
					nodes = collection;
			}

			if (nodes != null)
			{
				// Each child is validated as it is handed out, folders and snippets each through
				// their own Validate.
				foreach (object node in nodes)
				{
					CodeSnippetCollection collection;
					CodeSnippetNode codeNode;
					if ((collection = node as CodeSnippetCollection) != null)
						collection.Validate();
					else if ((codeNode = node as CodeSnippetNode) != null)
						codeNode.Validate();
				}
			}

			if (nodes != null)
				return nodes;
			return new ArrayList();
		}

		public INode FindNode(INode node)
		{
			if (node == null)
				return null;

			// Searches depth-first from the root folder's children with NodeComparer; a null
			// lookup returns null.
			return this.FindNode(node, this.GetChildren(this.rootCollection), new NodeComparer());
		}

		private INode FindNode(INode lookupObject, IList children, NodeComparer comparer)
		{
			INode node = null;

			foreach (INode child in children)
			{
				// Descendants are searched before the child itself, so a match deeper in a subtree
				// wins over its ancestor; nodes marked always-leaf are not descended into.
				if (!child.IsAlwaysLeaf && (node = this.FindNode(lookupObject, GetChildren(child), comparer)) != null)
					return node;
				if (comparer.Compare(lookupObject, child) == 0)
					return child;
			}

			return null;
		}

		protected override INode CreateNode(INode parentNode, object nodeObject)
		{
			// A null object maps to the root folder; any other object already is the node.
			if (nodeObject == null)
				return this.rootCollection;
			return (INode)nodeObject;
		}

		protected override void ChangeNodeObject(INode node, object newObject)
		{
		}

		protected override IList CreateChildren(object nodeObject, bool force, IAsyncOperation asyncOperation)
		{
			ArrayList result = new ArrayList();
			// Null yields the root folder. The root folder is expanded and rescanned from disk
			// each time its children are requested, while any other folder returns its current
			// items without a rescan.
			if (nodeObject == null)
				result.Add(this.rootCollection);
			else if (nodeObject == this.rootCollection)
			{
				this.rootCollection.IsExpanded = true;
				this.rootCollection.CreateChildren(null);
				result.AddRange(this.rootCollection);
			}
			else
				result.AddRange((ICollection)nodeObject);
			return result;
		}

		protected override bool IsSameObject(object newObject, object oldObject)
		{
			// Folders match by path, ignoring case. Snippets, given directly or through a
			// CodeSnippetNode, match only when file path, title, description, both shortcuts and
			// code are all equal.
			if (newObject == null || oldObject == null)
				return false;

			CodeSnippetCollection newObjectFolder;
			if ((newObjectFolder = newObject as CodeSnippetCollection) != null)
			{
				CodeSnippetCollection oldObjectFolder;
				if ((oldObjectFolder = oldObject as CodeSnippetCollection) != null)
					return string.Compare(newObjectFolder.Path, oldObjectFolder.Path, StringComparison.InvariantCultureIgnoreCase) == 0;
			}

			CodeSnippet newSnippet = null, oldSnippet = null;

			CodeSnippetNode codeNode;
			if ((codeNode = newObject as CodeSnippetNode) != null)
				newSnippet = codeNode.Snippet;
			else
				newSnippet = newObject as CodeSnippet;

			if (newSnippet == null)
				return false;

			if ((codeNode = oldObject as CodeSnippetNode) != null)
				oldSnippet = codeNode.Snippet;
			else
				oldSnippet = oldObject as CodeSnippet;

			if (oldSnippet == null)
				return false;
			return
				(newSnippet.FilePath == oldSnippet.FilePath) &&
				(newSnippet.Title == oldSnippet.Title) &&
				(newSnippet.Description == oldSnippet.Description) &&
				(newSnippet.Shortcut == oldSnippet.Shortcut) &&
				(newSnippet.ComplexShortcut == oldSnippet.ComplexShortcut) &&
				(newSnippet.Code == oldSnippet.Code);
		}

		public int DragEnter(IDataObject dataObject, int keyState, INode node, out DragDropEffects effect)
		{
			// At the moment we should not support dragging from the desktop
			effect = DragDropEffects.None;

			return HR.S_OK;
		}

		public int DragLeave()
		{
			return HR.S_OK;
		}

		public int DragOver(IDataObject dataObject, int keyState, INode node, out DragDropEffects effect)
		{
			effect = DragDropEffects.None;

			INode dragged;
			if (dataObject != null && node != null && GetDraggedItem(dataObject, out dragged))
			{
				// Hovering over the folder that holds the dragged item accepts nothing and leaves
				// dropTarget unchanged.
				if (node == dragged.ParentNode)
					return HR.S_OK;

				// Accepted targets are any node in another folder than the dragged item's, or a
				// folder in the same one; a sibling snippet is refused.
				if (node.ParentNode != dragged.ParentNode || !(node is CodeSnippetNode))
				{
					dropTarget = node;
					effect = DragDropEffects.Move;
				}
			}

			return HR.S_OK;
		}

		public int Drop(IDataObject dataObject, int keyState, INode parentNode, INode node, out DragDropEffects effect)
		{
			effect = DragDropEffects.None;

			if (dataObject == null)
				return HR.S_OK;

			// Each dragged entry is moved on its own; DoMove reports each failure, and the loop
			// goes on.
			foreach (object dragged in GetDraggedList(dataObject))
			{
				DoMove(parentNode, node, (IFileSystemObject)dragged, ref effect);
			}
			return HR.S_OK;
		}

		private int DoMove(INode parentNode, INode node, IFileSystemObject dragged, ref DragDropEffects effect)
		{
			INode draggedNode = (INode)dragged;
			// Dropping onto the folder that already holds the item does nothing.
			if (node is CodeSnippetCollection && node == draggedNode.ParentNode)
				return HR.S_OK;

			try
			{
				// A target whose overlay index is 45 is refused with the invalid-target message.
				if (dropTarget.OverlayIndex == 45)
					throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, ZalbeLiaSR.CodeSnippets_TargetInvalid, ((IFileSystemObject)dropTarget).Path));

				if (!dragged.Exists)
					throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, ZalbeLiaSR.CodeSnippets_DragingNotExists, dragged.Path));

				// With no node and no parent the item goes to the root folder; otherwise
				// dropTarget decides, a folder receiving it directly and a snippet passing it to
				// its own folder.
				if (node == null && parentNode == null)
				{
					// Move to root
					parentNode = this.rootCollection;
				}
				else
				{
					if (dropTarget is CodeSnippetCollection)
						parentNode = dropTarget;
					else
						parentNode = dropTarget.ParentNode;
				}

				// The destination is expanded and its status updated before the move.
				if (!parentNode.IsExpanded)
				{
					parentNode.IsExpanded = true;
					UpdateNodeStatus(parentNode);
				}

				int pos = DoMove(dragged, (IFileSystemObject)parentNode);

				INode prevSibling;
				// Position 0 means the item is first in its new folder and has no previous
				// sibling.
				if (pos == 0)
					prevSibling = null;
				else
					prevSibling = ((CodeSnippetCollection)parentNode)[pos - 1];

				OnNodeMoved(parentNode, prevSibling, draggedNode);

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

			return HR.S_OK;
		}

		private int DoMove(IFileSystemObject source, IFileSystemObject destination)
		{
			// A null destination falls back to the root collection's first item.
			if (destination == null)
				destination = rootCollection[0];

			// The new path is the destination folder plus the source's current name, so if that
			// name is taken, File.Move or Directory.Move throws before any collection changes.
			string newPath = destination.Path + System.IO.Path.DirectorySeparatorChar + source.Name;

			if (source is CodeSnippetNode)
			{
				File.Move(source.Path, newPath);
			}
			else
			{
				Directory.Move(source.Path, newPath);
			}

			CodeSnippetCollection destCol = (CodeSnippetCollection)destination;

			// The item is inserted into the destination before it is removed from its old parent.
			int pos = destCol.GetPosition(source);
			
			destCol.Insert(pos, source);

			if (source.Parent != null)
				((CodeSnippetCollection)source.Parent).Remove(source);
			else
				((CodeSnippetCollection)rootCollection).Remove(source);

			// Parent and Path are updated after the collections change, and a moved folder then
			// has ChangePath called on itself.
			source.Parent = destination;
			source.Path = newPath;

			CodeSnippetCollection folder;
			if ((folder = source as CodeSnippetCollection) != null)
				folder.ChangePath((FolderItem)folder);
			return pos;
		}

		public void Merge(CodeSnippetHierarchy source)
		{
			// Unsaved changes on either side keep the merged hierarchy marked modified.
			this.isModified = this.isModified || source.isModified;

			this.rootCollection.Merge(source.RootSnippetCollection);
		}

		/// <summary>
		/// Returns a new hierarchy with a cloned root collection, built by the copy constructor.
		/// </summary>
		public object Clone()
		{
			return new CodeSnippetHierarchy(this);
		}
	}
}
