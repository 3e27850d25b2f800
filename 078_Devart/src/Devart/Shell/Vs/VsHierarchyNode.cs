/*
 * Models one node of a Visual Studio hierarchy tree and answers the shell's per-item property
 * queries for it. Children are held twice: in a doubly linked sibling chain starting at
 * firstChild, which fixes their order, and in the items table keyed by item id, which serves
 * lookups. InsertItemIntoSequence and RemoveChildFromSequence keep these two in step. Id lookups
 * from any node climb to the node whose id is VSITEMID_ROOT and search downward from there. That
 * root, when it is a VsHierarchy2, is told of adds, removals and renames and may veto a removal.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Runtime.InteropServices;
using OLE = Microsoft.VisualStudio.OLE.Interop;

using VSConstants = Microsoft.VisualStudio.VSConstants;
using ITextBuffer = Microsoft.VisualStudio.TextManager.Interop.IVsTextBuffer;
using IVsTextLines = Microsoft.VisualStudio.TextManager.Interop.IVsTextLines;
using Devart.Shell.Controls;
using VSCommon = Microsoft.VisualStudio.Shell.Interop;
using VSShell = Microsoft.VisualStudio.Shell.Interop;
using Devart.Shell.Vs;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.Shell.Vs
{
  /// <summary>
  /// Base node: the virtual editor, save, reload and remove hooks here do nothing and report false,
  /// and the flag properties only store and return their fields.
  /// </summary>
  public class VsHierarchyNode
  {
    // Nodes list
    protected VsHierarchyNode prevItem;
    protected VsHierarchyNode nextItem;
    protected VsHierarchyNode parent;
    protected VsHierarchyNode firstChild;
    /// <summary>
    /// Direct children keyed by their boxed uint item id; lookups must pass a uint key, because a
    /// boxed int with the same value counts as a different key. GetNumChildren reports its count.
    /// </summary>
    protected Hashtable items;

    // Item attributes
    protected uint itemId = VSConstants.VSITEMID_NIL;
    protected bool visible = true;
    protected bool hidden;
    protected bool newUnsaved;
    protected bool dirty;
    protected bool removable = true;
    protected bool deletable;
    protected bool expandable;
    protected bool expanded = false;
    protected bool expandedByDefault = false;
    protected bool renamable = true;
    protected bool reloadable;
    /// <summary>
    /// Index 0 for both the collapsed and expanded state, with no overlay or state icon, so a node
    /// shows image-list entry 0 until Icon is replaced.
    /// </summary>
    protected IconDesc icon = new IconDesc(0);
    protected string name = string.Empty;
    protected string documentName = string.Empty;
    protected uint documentCookie;
    /// <summary>
    /// Used by AllocateItemId only on the root and only when it is passed null; it starts at 1 and
    /// is post-incremented, so the first such call returns 1, the next 2.
    /// </summary>
    private uint nextItemId = 1;

    // document data
    protected VSCommon.IVsWindowFrame windowFrame;
    protected object documentData;
    protected object documentView;
    Guid editorFactory;

    public VsHierarchyNode()
    {
      items = new Hashtable();
    }

    public uint ItemId
    {
      get { return itemId; }
      set { itemId = value; }
    }

    public Guid EditorFactory
    {
      get { return editorFactory; }
      set { editorFactory = value; }
    }

    /// <summary>
    /// Climbs Parent links until it meets a node whose ItemId is VSITEMID_ROOT; yields null when
    /// the chain ends first, as it does for a node not yet linked under a root.
    /// </summary>
    public VsHierarchyNode Root
    {
      get
      {
        VsHierarchyNode item = this;
        while (item != null)
        {
          if (item.ItemId == VSConstants.VSITEMID_ROOT)
            break;
          item = item.Parent;
        }
        return item;
      }
    }

    public VsHierarchyNode Parent
    {
      get { return parent; }
      set { parent = value; }
    }

    public VsHierarchyNode PrevSibling
    {
      get { return prevItem; }
      set { prevItem = value; }
    }

    public VsHierarchyNode NextSibling
     {
      get { return nextItem; }
      set { nextItem = value; }
    }

    /// <summary>
    /// Walks prevItem links to the head of the sibling chain; a node with no previous sibling
    /// returns itself.
    /// </summary>
    public VsHierarchyNode FirstSibling
    {
      get
      {
        VsHierarchyNode firstItem = this;
        while (firstItem.prevItem != null)
          firstItem = firstItem.prevItem;

        return firstItem;
      }
    }

    /// <summary>
    /// Walks nextItem links to the tail of the chain; a node with no next sibling returns itself.
    /// </summary>
    public VsHierarchyNode LastSibling
    {
      get
      {
        VsHierarchyNode lastItem = this;
        while (lastItem.nextItem != null)
          lastItem = lastItem.nextItem;

        return lastItem;
      }
    }

    public VsHierarchyNode FirstChild
    {
      get { return firstChild; }
    }

    public virtual bool Visible
    {
      get { return visible; }
      set { visible = value; }
    }

    public virtual bool Hidden
    {
      get { return hidden; }
      set { hidden = value; }
    }

    public virtual bool NewUnsaved
    {
      get { return newUnsaved; }
      set { newUnsaved = value; }
    }

    public virtual bool Dirty
    {
      get { return dirty; }
      set { dirty = value; }
    }

    public virtual bool Removable
    {
      get { return removable; }
      set { removable = value; }
    }

    public virtual bool Deletable
    {
      get { return deletable; }
      set { deletable = value; }
    }

    public virtual bool Expandable
    {
      get { return expandable; }
      set { expandable = value; }
    }

    public virtual bool Expanded
    {
      get { return expanded; }
      set { expanded = value; }
    }

    public virtual bool ExpandedByDefault
    {
      get { return expandedByDefault; }
      set { expandedByDefault = value; }
    }

    // for project rename
    public virtual bool Renamable
    {
      get { return renamable; }
      set { renamable = value; }
    }

    public virtual bool Reloadble
    {
      get { return reloadable; }
      set { reloadable = value; }
    }

    public virtual string Name
    {
      get { return name; }
      set { name = value; }
    }

    /// <summary>
    /// Caption reads and writes through Name, so both share one field unless a subclass overrides
    /// one of them.
    /// </summary>
    public virtual string Caption
    {
      get { return Name; }
      set { Name = value; }
    }

    public virtual IconDesc Icon
    {
      get { return icon; }
      set { icon = value; }
    }

    /// <summary>
    /// Fixed combination marking the document as not savable, not save-as-able and not creatable,
    /// but buildable from memory.
    /// </summary>
    public virtual VsRDTFlags RDTFlags
    {
      get
      {
        return VsRDTFlags.DontSaveAs | VsRDTFlags.NonCreatable |
          VsRDTFlags.DontSave | VsRDTFlags.CanBuildFromMemory;
      }
    }

    /// <summary>
    /// Only a real change is stored and announced: the root, if it is a VsHierarchy2, receives
    /// ItemRenamed with the old and then the new moniker as arguments. SetProperty routes SaveName
    /// here.
    /// </summary>
    public virtual string Moniker
    {
      get { return documentName; }
      set
      {
        if (documentName != value)
        {
          string prevName = documentName;
          documentName = value;
          VsHierarchy2 rootNode = Root as VsHierarchy2;
          if (rootNode != null)
            rootNode.OnNotify(VsHierNotify.ItemRenamed, this, new object[] {prevName, documentName});
        }
      }
    }

    public virtual uint DocCookie
    {
      get { return documentCookie; }
      set { documentCookie = value; }
    }

    /// <summary>
    /// With null here, GetProperty reports BrowseObject as not supplied.
    /// </summary>
    public virtual object BrowseObject
    {
      get { return null;}
    }

    public virtual VSCommon.IVsWindowFrame WindowFrame
    {
      get { return windowFrame; }
      set { windowFrame = value; }
    }

    public virtual object DocumentData
    {
      get { return documentData; }
      set { documentData = value; }
    }

    public virtual object DocumentView
    {
      get { return documentView; }
      set { documentView = value; }
    }

    /// <summary>
    /// Returns true when pvar holds a value for propId and false when the property is not supplied;
    /// some cases still leave a value in pvar while returning false, so the result must be checked
    /// first. Related nodes are reported as IntPtr ids, and a missing node becomes VSITEMID_NIL
    /// through GetItemId.
    /// </summary>
    public virtual bool GetProperty(VsHIProperty propId, out object pvar)
    {
      pvar = null;
      switch (propId)
      {
        case VsHIProperty.Name:
          pvar = Name;
          break;
        case VsHIProperty.Caption:
          pvar = Caption;
          break;
        case VsHIProperty.EditLabel:
          // A node that can't be renamed reports no edit label.
          if (!Renamable)
            return false;
          pvar = Name;
          break;
        case VsHIProperty.SaveName:
          pvar = Name;
          break;
        case VsHIProperty.ProjectDir:
          pvar = String.Empty;
          return false;
        case VsHIProperty.ShowOnlyItemCaption:
          pvar = false;
          break;
        case VsHIProperty.SelContainer:
          pvar = null;
          return false;
        case VsHIProperty.IconHandle:
          // Image icons are reported only when present; an IconDesc built from indexes has no
          // Image.
          if (Icon == null || Icon.Icon == null)
            return false;
          pvar = Icon.Icon;
          break;
        case VsHIProperty.OpenFolderIconHandle:
          if (Icon == null || Icon.ExpandedIcon == null)
            return false;
          pvar = Icon.ExpandedIcon;
          break;
        case VsHIProperty.IconIndex:
          // A negative index means not set; the parameterless IconDesc uses -1, so such a node
          // reports no icon index.
          if (Icon == null || Icon.Index < 0)
            return false;
          pvar = Icon.Index;
          break;
        case VsHIProperty.OpenFolderIconIndex:
          if (Icon == null || Icon.ExpandedIndex < 0)
            return false;
          pvar = Icon.ExpandedIndex;
          break;
        case VsHIProperty.OverlayIconIndex:
          if (Icon == null || Icon.Overlay < 0)
            return false;
          pvar = Icon.Overlay;
          break;
        case VsHIProperty.StateIconIndex:
          if (Icon == null || Icon.State < 0)
            return false;
          pvar = Icon.State;
          break;
        case VsHIProperty.IconImgList:
          // The image list belongs to the root, so every node in a tree reports the same list
          // handle.
          VsHierarchy2 rootNode = Root as VsHierarchy2;
          if (rootNode != null && rootNode.ImageList != null)
          {
            pvar = rootNode.ImageList.Handle;
            return true;
          }
          pvar = null;
          return false;
        case VsHIProperty.Expandable:
          // The Expandable flag alone is not enough: a node flagged expandable but with no
          // children reports false.
          pvar = Expandable && firstChild != null;
          break;
        case VsHIProperty.ExpandByDefault:
          pvar = ExpandedByDefault;
          break;
        case VsHIProperty.Expanded:
          pvar = Expanded;
          break;
        case VsHIProperty.FirstChild:
          // Casting a uint id to int wraps in C#'s default unchecked context, so VSITEMID_NIL for
          // a missing child becomes -1.
          pvar = new IntPtr((int)GetItemId(FirstChild));
          break;
        case VsHIProperty.NextSibling:
          pvar = new IntPtr((int)GetItemId(NextSibling));
          break;
        case VsHIProperty.FirstVisibleChild:
          // Skips invisible children in sibling order; if every child is invisible or there are
          // none, the loop ends at null and NIL is reported.
          VsHierarchyNode firstVisible = FirstChild;
          while (firstVisible != null)
          {
            if (firstVisible.Visible)
              break;
            firstVisible = firstVisible.NextSibling;
          }
          pvar = new IntPtr((int)GetItemId(firstVisible));
          break;
        case VsHIProperty.NextVisibleSibling:
          VsHierarchyNode nextVisible = NextSibling;
          while (nextVisible != null)
          {
            if (nextVisible.Visible)
              break;
            nextVisible = nextVisible.NextSibling;
          }
          pvar = new IntPtr((int)GetItemId(nextVisible));
          break;
        case VsHIProperty.Parent:
          pvar = new IntPtr((int)GetItemId(Parent));
          break;
        case VsHIProperty.ParentHierarchy:
          return false;
        case VsHIProperty.ParentHierarchyItemid:
          return false;
        case VsHIProperty.IsHiddenItem:
          pvar = Hidden;
          break;
        case VsHIProperty.IsNewUnsavedItem:
          pvar = NewUnsaved;
          break;
        case VsHIProperty.IsNonLocalStorage:
          pvar = false;
          break;
        case VsHIProperty.IsNonMemberItem:
          pvar = false;
          break;
        case VsHIProperty.IsNonSearchable:
          pvar = true;
          break;
        case VsHIProperty.ItemDocCookie:
          // The cookie goes into pvar before the check, so a zero cookie leaves IntPtr.Zero in
          // pvar while the call reports false.
          pvar = new IntPtr((int)DocCookie);
          if (DocCookie == 0)
            return false;
          break;
        case VsHIProperty.TypeGuid:
          pvar = Guid.Empty;
          return false;
        case VsHIProperty.ProjectType:
          pvar = string.Empty;
          return false;
        case VsHIProperty.ItemSubType:
          pvar = string.Empty;
          return false;
        case VsHIProperty.ImplantHierarchy:
          pvar = null;
          return false;
        case VsHIProperty.OwnerKey:
          pvar = string.Empty;
          return false;
        case VsHIProperty.StorageType:
          pvar = string.Empty;
          return false;
        case VsHIProperty.HandlesOwnReload:
          pvar = false;
          break;
        case VsHIProperty.HasEnumerationSideEffects:
          pvar = true;
          break;
        case VsHIProperty.IsFindInFilesForegroundOnly:
          pvar = false;
          break;
        case VsHIProperty.AllowEditInRunMode:
          pvar = false;
          break;
        case VsHIProperty.BrowseObject:
          pvar = BrowseObject;
          if (pvar == null)
            return false;
          break;
        case VsHIProperty.CanBuildFromMemory:
          pvar = true;
          break;
        case VsHIProperty.ExtObject:
          pvar = null;
          return false;
        case VsHIProperty.ExtSelectedItem:
          pvar = null;
          return false;
        case VsHIProperty.SortPriority:
          pvar = 0;
          return false;
        case VsHIProperty.StartupServices:
          pvar = null;
          return false;
        case VsHIProperty.UserContext:
          pvar = null;
          return false;
        case VsHIProperty.CmdUIGuid:
          return false;
        case VsHIProperty.PreferredLanguageSID:
          return false;
        case VsHIProperty.ProjectIDGuid:
          return false;
        case VsHIProperty.Root:
          // VSITEMID_ROOT is a constant above int.MaxValue, so the cast has to be marked unchecked
          // to compile.
          pvar = new IntPtr(unchecked((int)VSConstants.VSITEMID_ROOT));
          break;
        case VsHIProperty.ChildrenEnumerated:
          pvar = false;
          return false;
        case VsHIProperty.Container:
          pvar = false;
          return false;
        case VsHIProperty.DebuggeeProcessId:
          pvar = 0;
          return false;
        case VsHIProperty.IsLinkFile:
          pvar = false;
          return false;
        case VsHIProperty.IsUpgradeRequired:
          pvar = false;
          return false;
        case VsHIProperty.KeepAliveDocument:
          pvar = false;
          return false;
        case VsHIProperty.StatusBarClientText:
          pvar = String.Empty;
          break;
        case VsHIProperty.SuppressOutOfDateMessageOnBuild:
          pvar =  true;
          break;
        case VsHIProperty.UseInnerHierarchyIconList:
          pvar =  false;
          return false;
        case VsHIProperty.AddItemTemplatesGuid:
          return false;
        case VsHIProperty.BrowseObjectCATID:
          return false;
        case VsHIProperty.CfgBrowseObjectCATID:
          return false;
        case VsHIProperty.CategoryGuid:
          return false;
        default:
          return false;
      }
      return true;
    }

    /// <summary>
    /// Only the ids handled below are accepted; any other returns false. Name, Caption, EditLabel
    /// and SaveName cast var straight to string, and Expanded to bool, so a value of another type
    /// throws InvalidCastException.
    /// </summary>
    public virtual bool SetProperty(VsHIProperty propId, object var)
    {
      switch (propId)
      {
        case VsHIProperty.Expanded:
          Expanded = (bool)var;
          break;
        case VsHIProperty.ItemDocCookie:
          // The cookie may arrive as int, uint or IntPtr; any other type is refused with false. An
          // int of -1 becomes 0xFFFFFFFF through the uint cast.
          if (var is int)
            DocCookie = (uint)(int)var;
          else if (var is uint)
            DocCookie = (uint)var;
          else if (var is IntPtr)
            DocCookie = (uint)(int)(IntPtr)var;
          else
            return false;
          break;
        case VsHIProperty.ParentHierarchyItemid:
          return false;
        case VsHIProperty.ParentHierarchy:
          return false;
        case VsHIProperty.Name:
          Name = (string)var;
          break;
        case VsHIProperty.Caption:
          Caption = (string)var;
          break;
        case VsHIProperty.EditLabel:
          Name = (string)var;
          break;
        case VsHIProperty.SaveName:
          Moniker = (string)var;
          break;
        // Parent is reported as set but leaves the tree links untouched.
        case VsHIProperty.Parent:
          break;
        default:
          return false;
      }
      return true;
    }

    public virtual bool OpenEditor(Guid logicalView)
    {
      return false;
    }

    /// <summary>
    /// Reports false when no frame is open. fSilently picks which of two option values goes to
    /// CloseFrame; the frame reference is dropped only after CloseFrame returns S_OK, so a refused
    /// close keeps it for another attempt.
    /// </summary>
    public virtual bool CloseEditor(bool fSilently)
    {
      if (WindowFrame != null)
      {
        if (WindowFrame.CloseFrame((uint)(fSilently ? 0x10200 : 0x10400)) != VSConstants.S_OK)
          return false;
        windowFrame = null;
        return true;
      }
      return false;
    }

    public virtual bool Save(VSCommon.VSSAVEFLAGS saveFlags)
    {
      return false;
    }

    public virtual bool Reload()
    {
      return false;
    }

    public virtual bool RemoveFromParent(bool fDelete)
    {
      return false;
    }

    /// <summary>
    /// True when itemid resolves through GetItem and, if targetItem is given, resolves to that same
    /// object. InsertItem reads true as already present, RemoveItem reads false as unknown.
    /// </summary>
    public bool ValidateItem(uint itemid, VsHierarchyNode targetItem)
    {
      VsHierarchyNode item = GetItem(itemid);

      if (item == null)
        return false;

      if (targetItem != null && item != targetItem)
        return false;
      
      return true;
    }

    /// <summary>
    /// Search order is this node's own id, then its direct children's table, then depth-first into
    /// each child in the table's enumeration order, which Hashtable leaves unspecified; the first
    /// match wins.
    /// </summary>
    private VsHierarchyNode FindItem(uint itemid, bool recursive)
    {
      if (itemid == ItemId)
        return this;

      VsHierarchyNode item = items[itemid] as VsHierarchyNode;
      if (item != null)
        return item;

      if(!recursive)
        return null;
      foreach (DictionaryEntry entry in items)
      {
        if (entry.Value is VsHierarchyNode)
        {
          item = (entry.Value as VsHierarchyNode).FindItem(itemid, recursive);
          if (item != null)
            return item;
        }
      }
      return null;
    }

    /// <summary>
    /// NIL and SELECTION never map to a node. Any other id is first compared with this node's own;
    /// a non-root node then passes the search to Root, so lookups run from the top, and only the
    /// root searches downward.
    /// </summary>
    public VsHierarchyNode GetItem(uint itemid)
    {
      switch (itemid)
      {
        case VSConstants.VSITEMID_NIL:
          return null;
        case VSConstants.VSITEMID_SELECTION:
          return null;
        case VSConstants.VSITEMID_ROOT:
          return Root;
        default:
          if (itemid == itemId)
            return this;
          if(itemId != VSConstants.VSITEMID_ROOT)
            return Root.GetItem(itemid);
          return FindItem(itemid, true);
      }
    }

    /// <summary>
    /// Counts entries in items, which holds the same direct children as the sibling chain.
    /// </summary>
    public int GetNumChildren()
    {
      return items.Count;
    }

    /// <summary>
    /// Zero-based position in sibling order: for children A, B, C, passing C walks A(0), B(1) and
    /// returns 2; null or a node that isn't a direct child gives -1.
    /// </summary>
    public int GetChildIndex(VsHierarchyNode item)
    {
      if (item == null)
        return -1;

      VsHierarchyNode curChild = FirstChild;
      int count = 0;
      while(curChild != null)
      {
        if (item == curChild)
          return count;

        curChild = curChild.NextSibling;
        count++;
      }
      return -1;
    }
    
    public uint GetItemId(VsHierarchyNode item)
    {
      if (item == null)
        return VSConstants.VSITEMID_NIL;

      return item.ItemId;
    }

    /// <summary>
    /// For a non-null node the id is its COM IUnknown address: GetIUnknownForObject adds a
    /// reference and the Release right after takes it away again, leaving only the address, cast to
    /// 32 bits. With null the request goes to the root, whose counter hands out 1, 2, 3 and so on.
    /// </summary>
    public virtual uint AllocateItemId(VsHierarchyNode item)
    {
      if (item != null)
      {
        IntPtr itemptr = Marshal.GetIUnknownForObject(item);
        Marshal.Release(itemptr);
        return (uint)(int)itemptr;
      }

      VsHierarchyNode root = Root;
      if (itemId != VSConstants.VSITEMID_ROOT && root != null && root != this)
        return Root.AllocateItemId(item);

      return nextItemId++;
    }

    /// <summary>
    /// Renumbers the whole subtree: each child gets a fresh id and is re-added, then does the same
    /// for its own children. The old table is swapped out first because a Hashtable can't be
    /// changed while it is being enumerated.
    /// </summary>
    public void InvalidateItems()
    {
      Hashtable itemsTable = items;        
      items = new Hashtable();
      VsHierarchyNode node;
      foreach (DictionaryEntry entry in itemsTable)
      {
        node = entry.Value as VsHierarchyNode;
        node.ItemId = AllocateItemId(node);
        items.Add(node.ItemId, node);        
        node.InvalidateItems();
      }
    }

    /// <summary>
    /// Rejects null and any item that already resolves in this tree. A nested hierarchy receives
    /// its parent hierarchy and parent item id through its own SetProperty instead of an ItemId;
    /// other nodes take the new id and then renumber their subtree. Linking happens before
    /// ItemAdded is sent, so listeners see the item in place.
    /// </summary>
    public int InsertItem(VsHierarchyNode item, int position)
    {
      if (item == null || ValidateItem(item.ItemId, item))
        return VSConstants.E_INVALIDARG; // -2147024809;

      uint newItemId = AllocateItemId(item);

      if (item is VSShell.IVsHierarchy)
      {
        ((VSShell.IVsHierarchy)item).SetProperty(VSConstants.VSITEMID_ROOT, (int)VsHIProperty.ParentHierarchy, Root as VSShell.IVsHierarchy);
        ((VSShell.IVsHierarchy)item).SetProperty(VSConstants.VSITEMID_ROOT, (int)VsHIProperty.ParentHierarchyItemid, (int)newItemId);
      }
      else
        item.ItemId = newItemId;

      InsertItemIntoSequence(item, position);
      if (!(item is VSShell.IVsHierarchy))
        item.InvalidateItems();

      VsHierarchy2 rootNode = Root as VsHierarchy2;
      if (rootNode != null)
        rootNode.OnNotify(VsHierNotify.ItemAdded, item, new object[0]);
      
      return VSConstants.S_OK;
    }

    /// <summary>
    /// Fails for an item that already has a parent. Walks up to position children to find the gap:
    /// with children A, B, C, position 1 stops with curPrev = A and curItem = B, so the item lands
    /// between them; position 0 or below makes it first, and a position past the end appends it.
    /// Hashtable.Add throws if a child already uses the same id.
    /// </summary>
    public bool InsertItemIntoSequence(VsHierarchyNode item, int position)
    {
      if (item.Parent != null)
        return false;
      item.Parent = this;

      VsHierarchyNode curPrev = null;
      VsHierarchyNode curItem = firstChild;
      for (int i = 0; i < position && curItem != null; i++, curItem = curItem.NextSibling)
        curPrev = curItem;

      item.PrevSibling = curPrev;
      item.NextSibling = curItem;
      if (curPrev != null)
        curPrev.NextSibling = item;
      else
        firstChild = item;
      if (curItem != null)
        curItem.PrevSibling = item;

      items.Add(item.ItemId, item);

      return true;
    }

    /// <summary>
    /// 100000 is only a position beyond any likely child count, so the walk in
    /// InsertItemIntoSequence runs off the end and the item is appended.
    /// </summary>
    public int AddItem(VsHierarchyNode item)
    {
      return InsertItem(item, 100000);
    }

    /// <summary>
    /// RemoveItem asks the root's version before anything changes; any result other than S_OK
    /// cancels the removal and is passed back. The base returns 0, which is S_OK, so it allows
    /// every removal.
    /// </summary>
    public virtual int PreRemoveItem(VsHierarchyNode item, bool fDelete)
    {
      return 0;
    }

    /// <summary>
    /// Requires item to resolve in this tree. The root's PreRemoveItem may veto, and ItemRemoved is
    /// sent while the item is still linked. Unlinking uses this node's chain and table, and
    /// RemoveChildFromSequence changes nothing unless this node is the item's parent.
    /// </summary>
    public int RemoveItem(VsHierarchyNode item, bool fDelete)
    {
      if (item == null || !ValidateItem(item.ItemId, item))
        return VSConstants.E_INVALIDARG; // -2147024809

      VsHierarchy2 rootNode = Root as VsHierarchy2;

      if (rootNode != null)
      {
        int hr = rootNode.PreRemoveItem(item, fDelete);
        if (hr != VSConstants.S_OK)
          return hr;
      }

      if (rootNode != null)
        rootNode.OnNotify(VsHierNotify.ItemRemoved, item, new object[0]);

      RemoveChildFromSequence(item);

      return VSConstants.S_OK;
    }

    /// <summary>
    /// Splices the item out of the sibling chain and drops its table entry; if it was the first
    /// child, its next sibling becomes first. The item keeps its own PrevSibling and NextSibling
    /// values.
    /// </summary>
    public bool RemoveChildFromSequence(VsHierarchyNode item)
    {
      if (item.Parent != this)
        return false;

      if (firstChild == item)
        firstChild = item.NextSibling;
      if (item.PrevSibling != null)
        item.PrevSibling.NextSibling = item.NextSibling;
      if (item.NextSibling != null)
        item.NextSibling.PrevSibling = item.PrevSibling;

      item.Parent = null;
      items.Remove(item.ItemId);

      return true;
    }

    /// <summary>
    /// Always removes the current first child. If a removal does not return S_OK, the loop stops
    /// and returns that code.
    /// </summary>
    public int RemoveChildren(bool fDelete)
    {
      while (FirstChild != null)
      {
        // A successful removal unlinks the current first child, so the next pass sees its former
        // next sibling.
        int hr = RemoveItem(FirstChild, fDelete);
        if (hr != VSConstants.S_OK)
          return hr;
      }
      return VSConstants.S_OK;
    }

    /// <summary>
    /// Describes a node's icon either by image-list indexes or by images; Overlay and State use 0
    /// for none, and a negative index makes GetProperty report that property as absent.
    /// </summary>
    public class IconDesc
    {
      public int Index;
      public int ExpandedIndex;
      public VSCommon.VSOVERLAYICON Overlay;
      public VSCommon.VsStateIcon State;
      public Image Icon;
      public Image ExpandedIcon;

      public IconDesc()
      {
        Index = -1;
        ExpandedIndex = -1;
        Overlay = 0;
        State = 0;
      }

      /// <summary>
      /// One index serves both the collapsed and the expanded state.
      /// </summary>
      public IconDesc(int ind)
      {
        Index = ExpandedIndex = ind;
        Overlay = 0;
        State = 0;
      }

      public IconDesc(int ind, int expind)
      {
        Index = ind;
        ExpandedIndex = expind;
        Overlay = 0;
        State = 0;
      }

      public IconDesc(int ind, int expind, VSCommon.VSOVERLAYICON overlay)
      {
        Index = ind;
        ExpandedIndex = expind;
        Overlay = overlay;
        State = 0;
      }

      public IconDesc(int ind, int expind, VSCommon.VSOVERLAYICON overlay, VSCommon.VsStateIcon state)
      {
        Index = ind;
        ExpandedIndex = expind;
        Overlay = overlay;
        State = state;
      }

      /// <summary>
      /// Both images are the same, and the indexes keep int's default of 0 rather than -1, so
      /// GetProperty still reports icon index 0.
      /// </summary>
      public IconDesc(Image icon)
      {
        Icon = ExpandedIcon = icon;
        Overlay = 0;
        State = 0;
      }
    }
  }
}
