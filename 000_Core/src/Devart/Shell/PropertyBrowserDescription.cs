using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Shell
{
  /// <summary>
  /// The description pane of the property browser: the focused property's name and description
  /// and, with ShowVerbs, the designer verbs of the selected component as links that run them.
  /// </summary>
  internal class PropertyBrowserDescription : UserControl
  {
    private readonly Label lbName;
    private readonly Label lbDescription;
    private readonly FlowLayoutPanel pnVerbs;
    private PropertyBrowserVGrid grid;
    private bool showVerbs;

    public PropertyBrowserDescription()
    {
      lbName = new Label { Dock = DockStyle.Top, AutoSize = false, Height = 18, UseMnemonic = false };
      lbName.Font = new Font(Font, FontStyle.Bold);
      lbDescription = new Label { Dock = DockStyle.Fill, AutoSize = false, UseMnemonic = false };
      pnVerbs = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, WrapContents = true, Visible = false };
      Controls.Add(lbDescription);
      Controls.Add(pnVerbs);
      Controls.Add(lbName);
      Padding = new Padding(3);
    }

    /// <summary>Whether the selected component's designer verbs are offered as links.</summary>
    [DefaultValue(false)]
    public bool ShowVerbs
    {
      get { return showVerbs; }
      set
      {
        showVerbs = value;
        UpdateVerbs();
      }
    }

    /// <summary>Follows the given grid's focused property from now on.</summary>
    public void SetGrid(PropertyBrowserVGrid grid)
    {
      if (this.grid != null)
        this.grid.FocusedPropertyChanged -= OnFocusedPropertyChanged;
      this.grid = grid;
      if (grid != null)
        grid.FocusedPropertyChanged += OnFocusedPropertyChanged;
      UpdateContent();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && grid != null)
      {
        grid.FocusedPropertyChanged -= OnFocusedPropertyChanged;
        grid = null;
      }
      base.Dispose(disposing);
    }

    private void OnFocusedPropertyChanged(object sender, EventArgs e)
    {
      UpdateContent();
    }

    private void UpdateContent()
    {
      PropertyDescriptor property = grid == null ? null : grid.FocusedProperty;
      lbName.Text = property == null ? string.Empty : property.DisplayName;
      lbDescription.Text = property == null ? string.Empty : property.Description;
      UpdateVerbs();
    }

    private void UpdateVerbs()
    {
      pnVerbs.SuspendLayout();
      try
      {
        foreach (Control control in pnVerbs.Controls)
          control.Dispose();
        pnVerbs.Controls.Clear();
        DesignerVerbCollection verbs = showVerbs ? GetVerbs() : null;
        if (verbs != null)
        {
          foreach (DesignerVerb verb in verbs)
          {
            if (!verb.Visible)
              continue;
            DesignerVerb current = verb;
            LinkLabel link = new LinkLabel { Text = verb.Text.Replace("&", string.Empty), AutoSize = true, Enabled = verb.Enabled };
            link.LinkClicked += (s, e) => current.Invoke();
            pnVerbs.Controls.Add(link);
          }
        }
        pnVerbs.Visible = pnVerbs.Controls.Count > 0;
      }
      finally
      {
        pnVerbs.ResumeLayout(true);
      }
    }

    private DesignerVerbCollection GetVerbs()
    {
      if (grid == null)
        return null;
      IComponent component = grid.SelectedObject as IComponent;
      ISite site = component == null ? null : component.Site;
      if (site == null)
        return null;
      IMenuCommandService menuCommands = site.GetService(typeof(IMenuCommandService)) as IMenuCommandService;
      if (menuCommands != null && menuCommands.Verbs != null && menuCommands.Verbs.Count > 0)
        return menuCommands.Verbs;
      IDesignerHost host = site.GetService(typeof(IDesignerHost)) as IDesignerHost;
      IDesigner designer = host == null ? null : host.GetDesigner(component);
      return designer == null ? null : designer.Verbs;
    }
  }
}
