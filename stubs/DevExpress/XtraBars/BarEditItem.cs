// Stand-in for the DevExpress XtraBars BarEditItem: an editor (combo box, text box...) on a bar, hosted in a ToolStripControlHost.
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
  public class BarEditItem : BarItem
  {
    private RepositoryItem edit;
    private object editValue;
    private int width = 100;

    public event EventHandler EditValueChanged;

    public event EventHandler ShownEditor;

    public event ItemCancelEventHandler ShowingEditor;

    public BarEditItem()
    {
    }

    public BarEditItem(BarManager manager, RepositoryItem edit) : base(manager, string.Empty)
    {
      this.edit = edit;
    }

    public RepositoryItem Edit
    {
      get { return edit; }
      set
      {
        edit = value;
        UpdateLinks();
      }
    }

    public object EditValue
    {
      get { return editValue; }
      set
      {
        if (Equals(editValue, value))
          return;
        editValue = value;
        foreach (BarItemLink link in Links)
        {
          BarEditItemLink editLink = link as BarEditItemLink;
          BaseEdit editor = editLink == null ? null : editLink.Editor;
          if (editor != null && !Equals(editor.EditValue, value))
            editor.EditValue = value;
        }
        if (EditValueChanged != null)
          EditValueChanged(this, EventArgs.Empty);
      }
    }

    public int Width
    {
      get { return width; }
      set
      {
        width = value;
        UpdateLinks();
      }
    }

    public int EditHeight { get; set; }

    /// <summary>Whether a click on the item opens its editor.</summary>
    public bool CanOpenEdit { get; set; } = true;

    public bool AutoFillWidth { get; set; }

    public DevExpress.XtraEditors.Controls.BorderStyles Border { get; set; }

    public CaptionAlignment CaptionAlignment { get; set; }

    protected internal override ToolStripItem CreateToolItem(BarItemLink link, bool inMenu)
    {
      if (edit == null)
        return base.CreateToolItem(link, inMenu);
      BaseEdit editor = edit.CreateEditor();
      editor.UseProperties(edit);
      editor.EditValue = editValue;
      editor.EditValueChanged += delegate { EditValue = editor.EditValue; };
      // Only the active editor raises its settings' list events (the list changed by code on an idle bar raises none).
      editor.InactiveInBar = true;
      editor.Enter += delegate
      {
        editor.InactiveInBar = false;
        if (Manager != null)
          Manager.ActiveEditItemLink = link as BarEditItemLink;
        ShowingEditor?.Invoke(this, new ItemCancelEventArgs(this));
        if (ShownEditor != null)
          ShownEditor(this, EventArgs.Empty);
      };
      editor.Leave += delegate
      {
        editor.InactiveInBar = true;
        if (Manager != null && Manager.ActiveEditItemLink == link)
          Manager.ActiveEditItemLink = null;
      };
      BarEditItemLink editLink = link as BarEditItemLink;
      if (editLink != null)
        editLink.Editor = editor;
      ToolStripControlHost host = new EditHost(editor);
      host.AutoSize = false;
      // Mono's host disposes its editor from its finalizer, off the UI thread, which ends the process at exit
      // once the editor was drawn; the editor is disposed with the link's tool item or its form.
      GC.SuppressFinalize(host);
      return host;
    }

    protected internal override void UpdateToolItem(BarItemLink link, ToolStripItem item, bool inMenu)
    {
      base.UpdateToolItem(link, item, inMenu);
      ToolStripControlHost host = item as ToolStripControlHost;
      if (host == null)
        return;
      host.Text = string.Empty;
      host.Width = width;
      if (EditHeight > 0)
        host.Height = EditHeight;
    }

    internal override BarItemLink CreateLink(BarItemLinkCollection links)
    {
      return new BarEditItemLink(links, this);
    }

    /// <summary>Hosts the item's editor: the item's caption is the host's own text, the editor keeps its value.</summary>
    private class EditHost : ToolStripControlHost
    {
      private string caption = string.Empty;

      public EditHost(Control editor) : base(editor)
      {
      }

      public override string Text
      {
        get { return caption; }
        set { caption = value ?? string.Empty; }
      }
    }
  }

  public class BarEditItemLink : BarItemLink
  {
    public BarEditItemLink(BarItemLinkCollection links, BarEditItem item) : base(links, item)
    {
    }

    public BaseEdit Editor { get; internal set; }

    public new BarEditItem Item
    {
      get { return (BarEditItem)base.Item; }
    }

    public BarEditItem EditItem
    {
      get { return Item; }
    }

    public void ShowEditor()
    {
      if (Editor != null)
        Editor.Focus();
    }

    public void CloseEditor()
    {
      if (Editor != null && Editor.ContainsFocus && Editor.Parent != null)
        Editor.Parent.Focus();
    }
  }

  public enum CaptionAlignment
  {
    Default,
    Left,
    Right
  }
}
