using System.ComponentModel;
using System.Windows.Forms;
using Devart.Shell;
using Devart.SytaTor.OperationControl;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>
  /// Base of an object editor's pages: a control that shows the editor's object (LoadToControls)
  /// and writes the user's edits to the editor's local copy of it (LocalObject).
  /// </summary>
  public abstract class EditorPage : UserControl, IEditorPage
  {
    public virtual string Id
    {
      get { return Name; }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public DbObjectEditor Editor { get; set; }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public PageState State { get; set; }

    /// <summary>True while the page fills its controls from the object.</summary>
    [Browsable(false)]
    public bool Loading { get; private set; }

    [DefaultValue(null)]
    public string HelpKeyword { get; set; }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IHelpContext HelpContext { get; set; }

    /// <summary>The editor's copy of the object, which the page edits.</summary>
    protected DbObject LocalObject
    {
      get { return Editor.LocalObject; }
    }

    /// <summary>The object as it was given to the editor.</summary>
    protected virtual IDbObject GetDbObject()
    {
      return Editor.GetDbObject();
    }

    public void LoadToControls(DbObject dbObject)
    {
      Loading = true;
      try
      {
        LoadToControlsInternal(dbObject);
        State = PageState.Valid;
      }
      finally
      {
        Loading = false;
      }
    }

    protected virtual void LoadToControlsInternal(DbObject dbObject)
    {
    }

    /// <summary>Tells the editor that the page changed its object.</summary>
    protected void OnDbObjectChanged()
    {
      if (Editor != null)
        Editor.OnDbObjectChanged();
    }

    public virtual void BeforeApplyChanges()
    {
    }

    public virtual void AfterApplyChanges()
    {
    }

    public virtual void Activate()
    {
      Select();
    }

    /// <summary>A page that keeps values in its controls until they are applied writes them here; the base page writes its object as its controls change.</summary>
    public virtual void SaveControlsState()
    {
    }
  }
}
