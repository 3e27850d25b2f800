using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Globalization;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.SytaTor.UI.Hierarchy;
#region Reviewed
namespace Devart.SytaTor.UI.FindReplace
{
	/// <summary>
	/// Item of the tree node which represents file system folder or child hierarchy
	/// </summary>
	public class FolderItem : CollectionBase, INode, IHierarchyDropSource, IFileSystemObject, ITrackModificationTime
	{
		#region Fields

		private string         path;
		private bool           canBeDeleted;
		private bool           canEditText;
		private IHierarchy     parentHierarchy;
		private INode          node;
		private DateTime       modificationTime;
		protected int          iconIndex;
		private int            overlayIndex;
		private bool           isExpanded;
		private readonly bool  isVirtual;
		protected string       name;

		protected string objectType;
		protected string dataFormat = "CF_FILESYSTEM_OBJECT";
		#endregion

		#region Constructors

		/// <summary>
		///   Creates Folder object
		/// </summary>
		/// <param name="folder">Folder name</param>
		/// <param name="isVirtual">Indicates if folder is virtual</param>
		public FolderItem(string folder, bool isVirtual)
		{
			IconIndex = 828;
			OverlayIndex = 45;
			this.isVirtual = isVirtual;
			// Trailing backslashes are stripped so that child paths built as Path + "\\" + name
			// never hold a doubled separator, e.g. "C:\\Data\\" becomes "C:\\Data".
			path = folder.TrimEnd(new char[] {'\\'});
			// A real folder missing on disk keeps overlay 45, cannot be deleted or renamed, and
			// reports no data object.
			if (isVirtual || Directory.Exists(folder))
			{
				if (!isVirtual)
					ModificationTime = Directory.GetLastWriteTime(folder); 
				canBeDeleted = true;
				canEditText = true;
				overlayIndex = -1;
			}
			objectType = "FolderItem";
			// Path.GetFileName throws ArgumentException on invalid path characters; Name then
			// stays null.
			try
			{
				Name = System.IO.Path.GetFileName(folder);
			}
			catch(ArgumentException)
			{
			}
		}
		
		#endregion

		#region Properties
		
		/// <summary>
		///   Represents folder last modification time
		/// </summary>
		[Browsable(false)]
		public DateTime ModificationTime
		{
			get { return modificationTime; }
			set { modificationTime = value; }
		}

		/// <summary>
		///   Items count
		/// </summary>
		[Browsable(false)]
		public new int Count
		{
			get { return base.Count; }
		}

		/// <summary>
		///   Items capacity
		/// </summary>
		[Browsable(false)]
		public new int Capacity
		{
			get { return base.Capacity; }
		}

		/// <summary>
		///  Indicates if folder has any nodes, parent ignored
		/// </summary>
		[Browsable(false)]
		public bool HasNodes
		{
			get { return InnerList.Count > 0; }
		}

		/// <summary>
		///   Item of node with given index
		/// </summary>
		/// <param name="index">Index of node</param>
		[Browsable(false)]
		public object this[int index]
		{
			get
			{
				lock (List.SyncRoot)
					return InnerList[index];
			}
		}

		/// <summary>
		///   Indicates if children of node have to be filtered
		/// </summary>
		[Browsable(false)]
		public bool AllowFilterChildren
		{
			get { return false; }
		}

		/// <summary>
		///   Indicates if child nodes count have to be displayed in node text
		/// </summary>
		[Browsable(false)]
		public bool AllowCountChildren
		{
			get { return false; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Finds the index positon for the specified item in a sorted hierarchy 
		/// </summary>
		/// <param name="item"> File system object </param>
		/// <returns> The index position </returns>
		public virtual int GetPosition(IFileSystemObject item)
		{
			bool isFolder = item is FolderItem;
			for (int i = 0; i < Count; i++)
			{
				if (isFolder && this[i] is FileItem)
					return i;
				if (this[i].GetType() == item.GetType() && string.Compare(item.Name, ((IFileSystemObject) this[i]).Name) < 0)
					return i;
			}
			return Count;
		}

		/// <summary>
		///   Adds item to collection
		/// </summary>
		/// <param name="item">Item to add</param>
		public int Add(IFileSystemObject item)
		{
			lock (List.SyncRoot)
				return InnerList.Add(item);
		}

		/// <summary>
		///   Adds range of objects to collection
		/// </summary>
		/// <param name="list">list of objects to put them in collection</param>
		public void AddRange(ICollection list)
		{
			lock (List.SyncRoot)
				InnerList.AddRange(list);
		}

		/// <summary>
		/// Two folders are equal only when both path and modification time match. Virtual folders
		/// never set the time, so for them the path alone decides.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (this == obj)
				return true;
			FolderItem folder = obj as FolderItem;
			return folder != null && ModificationTime == folder.ModificationTime && Path == folder.Path;
		}

		/// <summary>
		/// Hashes on Path alone, so items that are equal always share a hash.
		/// </summary>
		public override int GetHashCode()
		{
			return Path.GetHashCode();
		}

		/// <summary>
		/// Removes the first occurrence of a specific object from the collection.
		/// </summary>
		/// <param name="item"> The object to remove from the collection </param>
		public void Remove(object item)
		{
			InnerList.Remove(item);
		}

		/// <summary>
		/// Inserts item in the specified position
		/// </summary>
		/// <param name="index"> The zero-based index at which value should be inserted </param>
		/// <param name="item"> The object to insert </param>
		public void Insert(int index, IFileSystemObject item)
		{
			if (item == null)
				return;

			if (isVirtual && NameExists(item.Name))
			{
				string folderExistsMsg;
				if (Path == string.Empty)
					folderExistsMsg = string.Format(UtilsSR.FolderAlreadyExistsInRoot, item.Name);
				else
					folderExistsMsg = string.Format(UtilsSR.FolderAlreadyExists, item.Name, Path);
				throw new MessageException(folderExistsMsg);
			}
			InnerList.Insert(index, item);
		}

		/// <summary>
		///   Copies this object to specified
		/// </summary>
		/// <param name="newFolder">Destination for copying</param>
		public void CopyTo(FolderItem newFolder)
		{
			newFolder.path = path;
			newFolder.Name = Name;
			newFolder.ParentHierarchy = ParentHierarchy;
			newFolder.ParentNode = ParentNode;
			newFolder.OverlayIndex = OverlayIndex;
		}

		/// <summary>
		/// Creates children of node
		/// </summary>
		/// <param name="list"></param>
		public virtual void CreateChildren(IList list)
		{
		}

		/// <summary>
		///  The first step of moving folder
		/// </summary>
		/// <param name="folderItem">Item to move</param>
		public void ChangePath(FolderItem folderItem)
		{
			string currentPath = folderItem.Path;
			if (currentPath != "")
				currentPath += "\\";
			foreach (IFileSystemObject item in folderItem)
			{
				if (!isVirtual || item is FolderItem)
				{
					item.Path = currentPath + item.Name;
					if (item is FolderItem)
						ChangePath(item as FolderItem);
				}
			}
		}

		/// <summary>
		/// If this folder is missing on disk it is marked with overlay 45 and nothing is created.
		/// Otherwise it probes NewFolder1, NewFolder2, and so on, until a name is free, checking
		/// children for virtual folders and the disk for real ones.
		/// </summary>
		public void AddNewFolder()
		{
			if (!Exists)
			{
				overlayIndex = 45;
				return;
			}
			int folderIndex = 1;
			string newPath = string.Empty;
			do
			{
				newPath = Path;
				if (newPath != "")
					newPath += "\\";
				newPath = newPath + "NewFolder" + folderIndex.ToString(CultureInfo.CurrentCulture);
				folderIndex++;
			} while (isVirtual ? FolderExists(newPath) : Directory.Exists(newPath));
			FolderItem folder;
			try
			{
				if (!isVirtual)
					Directory.CreateDirectory(newPath);
				else if (newPath.Length > 259)
					throw new MessageException(UtilsSR.FolderNameTooLong);
				folder = CreateNewFolder(newPath);
				folder.IsExpanded = true;
				folder.ParentNode = this;
				// The node is added to the hierarchy first, then put straight into text editing so
				// that the user can name it.
				INode node = ((HierarchyBase)ParentHierarchy).AddObject(folder);
				if (folder.ParentHierarchy.HierarchyWindow != null)
					folder.ParentHierarchy.HierarchyWindow.EditNodeText(node);
				folder.ParentHierarchy.UpdateNodeStatus(this);
			}
			catch (Exception e)
			{
				ServiceManager.HandleException(this, e);
			}
		}

		/// <summary>
		/// Creates a new folder object
		/// </summary>
		/// <param name="path"> The folder's path </param>
		protected virtual FolderItem CreateNewFolder(string path)
		{
			return new FolderItem(path, isVirtual);
		}

		/// <summary>
		/// Renames the folder
		/// </summary>
		/// <param name="text"> The folder text </param>
		protected virtual void Rename(string text)
		{
			if (!Devart.Shell.Utils.FileUtils.IsFolderNameValid(text))
				throw new MessageException(String.Format(UtilsSR.InvalidFolderName, FileUtils.GetInvalidCharsString(false)));
			int sepPos = this.path.LastIndexOf('\\');
			string newPath = "";
			if (sepPos > -1)
				newPath = this.path.Substring(0, sepPos) + "\\";
			newPath += text;
			if (newPath.Length > 259)
				throw new MessageException(UtilsSR.FolderNameTooLong);

			FolderItem folderItem = (FolderItem)this.ParentNode;
			if (!isVirtual)
			{
				try
				{
					Devart.Shell.Utils.FileUtils.MoveDirectory(this.Path, newPath);
				}
				catch (Exception e)
				{
					throw new MessageException(e.Message, e);
				}
			}
			else if (folderItem.FolderExists(newPath))
			{
				string folderExistsMsg;
				if (folderItem.Path == string.Empty)
					folderExistsMsg = String.Format(UtilsSR.FolderAlreadyExistsInRoot, text);
				else
					folderExistsMsg = string.Format(UtilsSR.FolderAlreadyExists, text, folderItem.Path);
				throw new MessageException(folderExistsMsg);
			}
			
			// The old index must be read before removal, and the new slot after Name is changed,
			// because GetPosition sorts by name.
			int oldIndex = folderItem.GetPosition(this);
			folderItem.Remove(this);

			Name = text;
			path = newPath;
			ChangePath(this);
			int newIndex = folderItem.GetPosition(this);
			folderItem.Insert(newIndex, this);
			int newPos = folderItem.GetPosition(this);

			// The hierarchy is told of a move only when the sorted position changed. prevNode is
			// the sibling now in front, or null when the node becomes first.
			if (oldIndex != newPos)
			{
				INode prevNode = null;
				if (newIndex != 0)
					prevNode = (INode)folderItem[newIndex - 1];
				((HierarchyBase)ParentHierarchy).OnNodeMoved(ParentNode, prevNode, this);
			}
			ParentHierarchy.UpdateNodeStatus(this);
		}

		/// <summary>
		/// The argument is a full path, compared against child paths without regard to case.
		/// </summary>
		private bool FolderExists(string name)
		{
			foreach (object item in this)
			{
				if (string.Compare(((IFileSystemObject) item).Path, name, true) == 0)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Only child folders count as a name clash, compared without regard to case; files with
		/// the same name do not block.
		/// </summary>
		private bool NameExists(string name)
		{
			foreach (IFileSystemObject item in this)
				if (item is FolderItem && string.Compare(item.Name, name, true) == 0)
					return true;

			return false;
		}

		#endregion
		#region IBrowsable Members

		/// <summary>
		///   Object for create objects in list
		/// </summary>
		[Browsable(false)]
		public object BrowseObject
		{
			get
			{
				return BrowseComponentBuilder.GetBrowseComponent(objectType, this, Name, false);
			}
		}
		#endregion

		#region INode Members

		[Browsable(false)]
		public string DisplayText
		{
			get { return Name; }
		}

		[Browsable(false)]
		public IHierarchy NestedHierarchy
		{
			get { return null; }
		}

		/// <summary>
		/// Gets or sets the parent node for the current node
		/// </summary>
		[Browsable(false)]
		public virtual INode ParentNode
		{
			get { return node; }
			set { node = value; }
		}

		[Browsable(false)]
		public object NodeObject
		{
			get { return this; }
		}

		/// <summary>
		///   Text of node
		/// </summary>
		[Browsable(false)]
		public string Text
		{
			get { return Name; }
		}

		/// <summary>
		///    Text in the tooltip
		/// </summary>
		[Browsable(false)]
		public string ToolTip
		{
			get { return DisplayText; }
		}

		[Browsable(false)]
		public int IconIndex
		{
			get
			{
				return iconIndex;
			}
			protected set
			{
				iconIndex = value;
			}
		}

		[Browsable(false)]
		public Image Image
		{
			get
			{
				return null;
			}
		}

		[Browsable(false)]
		public int OverlayIndex
		{
			get
			{
				return overlayIndex;
			}
			set
			{
				overlayIndex = value;
			}
		}

		[Browsable(false)]
		public virtual bool CanDeleteNode
		{
			get { return canBeDeleted; }
			set { canBeDeleted = value; }
		}

		[Browsable(false)]
		public virtual bool CanEditText
		{
			// Overlay 45 marks a folder that did not exist when it was created or checked, and
			// such a folder is not editable.
			get { return overlayIndex != 45 && Exists && canEditText; }
			set { canEditText = value; }
		}

		/// <summary>
		///  editing of text has been permitted
		/// </summary>
		/// <param name="text">new text</param>
		[Browsable(false)]
		public string EditText
		{
			get { return Name; }
			set
			{
				// Trailing dots and spaces are trimmed, e.g. "Docs. " becomes "Docs". A name that
				// trims to empty, or does not change, causes no rename.
				string text = value.TrimEnd(new char[]{'.', ' '});
				if (text == string.Empty || Name == text)
					return;

				Rename(text);
			}
		}

		[Browsable(false)]
		public virtual bool HasDataObject
		{
			get { return !(overlayIndex == 45); }
		}

		[Browsable(false)]
		public bool HasNestedHierarchy
		{
			get { return false; }
		}

		/// <summary>
		///   Hierarchy which contains current object
		/// </summary>
		[Browsable(false)]
		public virtual IHierarchy ParentHierarchy
		{
			get { return parentHierarchy; }
			set { parentHierarchy = value; }
		}

		[Browsable(false)]
		public bool IsAlwaysLeaf
		{
			get { return false; }
			set { throw new NotSupportedException(); }
		}

		/// <summary>
		/// Indicates whether this node has references
		/// </summary>
		[Browsable(false)]
		public bool HasReferences
		{
			get { return false; }
		}

		[Browsable(false)]
		public bool IsExpanded
		{
			get { return isExpanded; }
			set { isExpanded = value; }
		}

		/// <summary>
		/// Gets the <i>Font</i> that will be used to draw node's text.
		/// </summary>
		[Browsable(false)]
		public Font Font
		{
			get { return VisualStyleConstants.FontUI; }
		}

		#endregion

		#region INode Methods

		/// <summary>
		///   Shows confirmation while deleting example
		/// </summary>
		/// <returns></returns>
		public virtual bool ConfirmDeleteNode()
		{
			return ServiceManager.Messages.AskQuestion(null, string.Format(UtilsSR.AskFolderDelete, Name));
		}

		/// <summary>
		/// Creates Drag-Drop object for moving or copying example
		/// </summary>
		/// <returns> The created data object </returns>
		public virtual IDataObject CreateDataObject()
		{
			DataObject dataObject = new DataObject(dataFormat, this);
			dataObject.SetData(DataFormats.UnicodeText, Path);
			return dataObject;
		}

		/// <summary>
		/// Only a real folder that still exists is removed from disk, and only when
		/// deleteNodeObject is set. The node is always detached from its parent, which must be a
		/// FolderItem.
		/// </summary>
		public void OnDelete(bool deleteNodeObject)
		{
			if (!isVirtual && deleteNodeObject && Directory.Exists(Path))
				DoDelete(Path);
			((FolderItem)ParentNode).Remove(this);
		}

		/// <summary>
		/// Deletes depth first, because Directory.Delete fails on a folder that is not empty.
		/// Read-only files are cleared first, since File.Delete refuses them. Any failure is
		/// wrapped as a MessageException, and entries already deleted stay deleted.
		/// </summary>
		private void DoDelete(string path)
		{
			try
			{
				string[] contents = Directory.GetFileSystemEntries(path);
				foreach (string item in contents)
				{
					if (Directory.Exists(item))
						DoDelete(item);
					else
					{
						if ((File.GetAttributes(item) & FileAttributes.ReadOnly) > 0)
							File.SetAttributes(item, FileAttributes.Normal);
						File.Delete(item);
					}
				}
				Directory.Delete(path);
			}
			catch (Exception e)
			{
				throw new MessageException(e.Message, e);
			}
		}

		public bool OnDoubleClick()
		{
			return false;
		}

		#endregion

		/// <summary>
		///  Gets or sets path to attachment
		/// </summary>
		public virtual string Path
		{
			get { return path; }
			set { path = value; }
		}

		[Browsable(false)]
		public string Name
		{
			get { return name; }
			set { name = value;}
		}

		/// <summary>
		///   Gets true if folder is vitual or directory exists
		/// </summary>
		[Browsable(false)]
		public bool Exists
		{
			get { return isVirtual || Directory.Exists(Path); }
		}

		/// <summary>
		///   Parent folder or item
		/// </summary>
		[Browsable(false)]
		IFileSystemObject IFileSystemObject.Parent
		{
			get { return (IFileSystemObject)ParentNode; }
			set { ParentNode = (INode)value; }
		}
	}
}
#endregion
