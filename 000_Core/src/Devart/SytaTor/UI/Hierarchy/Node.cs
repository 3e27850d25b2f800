using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell;

namespace Devart.SytaTor.UI.Hierarchy
{
  /// <summary>
  /// The base of a hierarchy's nodes (project files and objects, snippets ...): the object it stands for, its place
  /// in the hierarchy, its text, icon and overlay, and what it allows (delete, rename, drag).
  /// </summary>
  public abstract class Node : INode
  {
    protected int iconIndex = -1;
    protected int overlayIndex = -1;
    private string editText;
    private bool isAlwaysLeaf;
    private bool isExpanded;

    protected Node(object nodeObject)
    {
      NodeObject = nodeObject;
    }

    [Browsable(false)]
    public object NodeObject { get; protected set; }

    [Browsable(false)]
    public virtual INode ParentNode { get; set; }

    [Browsable(false)]
    public virtual IHierarchy ParentHierarchy { get; set; }

    [Browsable(false)]
    public virtual IHierarchy NestedHierarchy
    {
      get { return null; }
    }

    [Browsable(false)]
    public virtual bool HasNestedHierarchy
    {
      get { return NestedHierarchy != null; }
    }

    [Browsable(false)]
    public virtual object BrowseObject
    {
      get { return NodeObject; }
    }

    [Browsable(false)]
    public virtual string Text
    {
      get { return ToString(); }
    }

    [Browsable(false)]
    public virtual string DisplayText
    {
      get { return Text; }
    }

    [Browsable(false)]
    public virtual string EditText
    {
      get { return editText ?? Text; }
      set { editText = value; }
    }

    [Browsable(false)]
    public virtual string ToolTip
    {
      get { return Text; }
    }

    [Browsable(false)]
    public virtual int IconIndex
    {
      get { return iconIndex; }
    }

    [Browsable(false)]
    public virtual Image Image
    {
      get { return null; }
    }

    [Browsable(false)]
    public virtual int OverlayIndex
    {
      get { return overlayIndex; }
    }

    [Browsable(false)]
    public virtual Font Font
    {
      get { return null; }
    }

    [Browsable(false)]
    public virtual bool CanDeleteNode
    {
      get { return false; }
    }

    [Browsable(false)]
    public virtual bool CanEditText
    {
      get { return false; }
    }

    [Browsable(false)]
    public virtual bool AllowFilterChildren
    {
      get { return false; }
    }

    public virtual bool AllowCountChildren
    {
      get { return false; }
    }

    public virtual bool HasDataObject
    {
      get { return false; }
    }

    [Browsable(false)]
    public virtual bool HasReferences
    {
      get { return false; }
    }

    [Browsable(false)]
    public virtual bool IsAlwaysLeaf
    {
      get { return isAlwaysLeaf; }
      set { isAlwaysLeaf = value; }
    }

    [Browsable(false)]
    public virtual bool IsExpanded
    {
      get { return isExpanded; }
      set { isExpanded = value; }
    }

    public virtual bool ConfirmDeleteNode()
    {
      return true;
    }

    /// <summary>The data a drag or a copy of this node carries: the node itself.</summary>
    public virtual IDataObject CreateDataObject()
    {
      DataObject data = new DataObject();
      data.SetData(GetType(), this);
      return data;
    }

    /// <summary>Takes the node out of its hierarchy.</summary>
    public virtual void OnDelete(bool deleteNodeObject)
    {
      if (ParentHierarchy != null)
        ParentHierarchy.DeleteNode(this);
    }

    public virtual bool OnDoubleClick()
    {
      return false;
    }
  }
}
