using System;
using System.Windows.Forms;

namespace VelneNo.Editor
{
  /// <summary>
  /// A pane beside one of the editor's scroll bars (an item of RichTextScrollManager's pane
  /// lists): a small control with a name, a text or image index, shown or hidden by the
  /// scroll manager's layout; a click on it activates the pane (RichTextScrollManager.OnPaneEvent).
  /// </summary>
  internal class EditorSnippet : IListItem, IHostedPane
  {
    private readonly VelneNo.Common.r control;
    private RichTextScrollManager owner;
    private string name = string.Empty;
    private bool visible;

    public EditorSnippet()
    {
      control = new VelneNo.Common.r();
      control.Click += new EventHandler(OnControlClick);
    }

    /// <summary>The control that stands for the pane on the editor.</summary>
    public VelneNo.Common.r d()
    {
      return control;
    }

    /// <summary>Ties the pane to its owner (a RichTextScrollManager): its control goes on the owner's editor.</summary>
    public void a(IItemOwner owner)
    {
      this.owner = owner as RichTextScrollManager;
      Control host = this.owner != null ? this.owner.GetHost() : null;
      if (host != null && control.Parent != host)
      {
        control.Parent = host;
        control.BringToFront();
      }
    }

    /// <summary>Copies name, text, image index and visibility of another pane.</summary>
    public void azp(IListItem item)
    {
      EditorSnippet source = item as EditorSnippet;
      if (source == null)
        return;
      azr(source.azq());
      azx(source.azw());
      azt(source.azs());
      azz(source.azy());
    }

    public string azq()
    {
      return name;
    }

    public void azr(string value)
    {
      name = value ?? string.Empty;
    }

    public int azs()
    {
      return control.ImageIndex;
    }

    public void azt(int value)
    {
      control.ImageIndex = value;
    }

    public string azw()
    {
      return control.Text;
    }

    public void azx(string value)
    {
      control.Text = value ?? string.Empty;
    }

    public bool azy()
    {
      return visible;
    }

    public void azz(bool visible)
    {
      this.visible = visible;
      control.Visible = visible;
    }

    public override string ToString()
    {
      return name;
    }

    private void OnControlClick(object sender, EventArgs e)
    {
      if (owner != null)
        owner.OnPaneEvent(sender, e);
    }
  }
}
