// Stand-in for the DevExpress XtraBars CustomizationForm: the form that customizes a bar manager's bars through a
// CustomizationControl: bars shown or hidden, made, renamed, reset and deleted; commands listed by category; options.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.XtraBars.Localization;
using DevExpress.XtraEditors;

namespace DevExpress.XtraBars.Customization
{
  public class CustomizationForm : XtraForm
  {
    protected CustomizationControl localizationManager;
    private BarManager manager;
    private Bar renamedBar;
    private bool filling;

    public CustomizationForm() : this(BarLocalizer.Active.CreateControl(), UserLookAndFeel.Default)
    {
    }

    public CustomizationForm(CustomizationControl control, UserLookAndFeel lookAndFeel)
    {
      localizationManager = control ?? new CustomizationControl();
      if (lookAndFeel != null)
        LookAndFeel.Assign(lookAndFeel);
      Text = BarLocalizer.Active.GetLocalizedString(BarString.CustomizeWindowCaption);
      FormBorderStyle = FormBorderStyle.FixedToolWindow;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.CenterParent;
      localizationManager.Dock = DockStyle.Fill;
      ClientSize = localizationManager.Size;
      Controls.Add(localizationManager);
    }

    /// <summary>The customization control the form shows.</summary>
    public CustomizationControl LManager
    {
      get { return localizationManager; }
    }

    public BarManager Manager
    {
      get { return manager; }
    }

    /// <summary>Binds the form to the manager: fills the lists and options and wires the controls.</summary>
    public virtual void Init(BarManager barManager)
    {
      manager = barManager;
      InitToolbarsBox(manager.Bars.Count > 0 ? manager.Bars[0] : null);
      InitCommands();
      InitOptions();
      HandleEvents();
    }

    /// <summary>Gives the look and feel to the control and the editors inside it.</summary>
    protected void UpdateLookAndFeel(UserLookAndFeel lookAndFeel, Control control)
    {
      if (lookAndFeel == null || control == null)
        return;
      BaseControl baseControl = control as BaseControl;
      if (baseControl != null)
        baseControl.LookAndFeel.Assign(lookAndFeel);
      foreach (Control child in control.Controls)
        UpdateLookAndFeel(lookAndFeel, child);
    }

    protected virtual void HandleEvents()
    {
      CustomizationControl c = localizationManager;
      c.btClose.Click += delegate { Close(); };
      c.toolBarsList.ItemCheck += OnToolbarCheck;
      c.btNewBar.Click += btNewBar_Click;
      c.btRenameBar.Click += btRenameBar_Click;
      c.btDeleteBar.Click += btDeleteBar_Click;
      c.btResetBar.Click += btResetBar_Click;
      c.btNBDlgOk.Click += btNBDlgOk_Click;
      c.btNBDlgCancel.Click += delegate { c.pnlNBDlg.Visible = false; };
      c.lbCategories.SelectedIndexChanged += delegate { FillCommands(); };
      c.lbCommands.SelectedIndexChanged += delegate
      {
        BarItem item = c.lbCommands.SelectedItem as BarItem;
        c.lbDescription.Text = item == null ? string.Empty : item.Description ?? item.Hint ?? string.Empty;
      };
      c.cbOptionsShowFullMenus.CheckedChanged += delegate { manager.ShowFullMenus = c.cbOptionsShowFullMenus.Checked; };
      c.cbOptions_showFullMenusAfterDelay.CheckedChanged += delegate { manager.ShowFullMenusAfterDelay = c.cbOptions_showFullMenusAfterDelay.Checked; };
      c.cbOptions_largeIcons.CheckedChanged += delegate { manager.LargeIcons = c.cbOptions_largeIcons.Checked; };
      c.cbOptions_showTips.CheckedChanged += delegate
      {
        manager.ShowScreenTipsInToolbars = c.cbOptions_showTips.Checked;
        c.cbOptions_ShowShortcutInTips.Enabled = c.cbOptions_showTips.Checked;
      };
      c.cbOptions_ShowShortcutInTips.CheckedChanged += delegate { manager.ShowShortcutInScreenTips = c.cbOptions_ShowShortcutInTips.Checked; };
      c.cbOptions_MenuAnimation.SelectedIndexChanged += delegate
      {
        if (c.cbOptions_MenuAnimation.SelectedItem is AnimationType)
          manager.MenuAnimationType = (AnimationType)c.cbOptions_MenuAnimation.SelectedItem;
      };
      c.btOptions_Reset.Click += delegate { InitOptions(); };
    }

    /// <summary>The bar selected in the toolbars list, or null.</summary>
    protected Bar GetSelectedToolBar()
    {
      DevExpress.XtraEditors.Controls.CheckedListBoxItem item = localizationManager.toolBarsList.SelectedItem as DevExpress.XtraEditors.Controls.CheckedListBoxItem;
      return item == null ? null : item.Value as Bar;
    }

    /// <summary>Lists the manager's bars, checked where visible, and selects the given one.</summary>
    protected void InitToolbarsBox(Bar selected)
    {
      CheckedListBoxControl list = localizationManager.toolBarsList;
      filling = true;
      try
      {
        list.Items.Clear();
        foreach (Bar bar in manager.Bars)
          if (!bar.OptionsBar.Hidden)
            list.Items.Add(bar, bar.Visible);
        for (int i = 0; selected != null && i < list.Items.Count; i++)
          if (list.Items[i].Value == selected)
            list.SelectedIndex = i;
      }
      finally
      {
        filling = false;
      }
    }

    private void OnToolbarCheck(object sender, DevExpress.XtraEditors.Controls.ItemCheckEventArgs e)
    {
      if (filling)
        return;
      Bar bar = localizationManager.toolBarsList.Items[e.Index].Value as Bar;
      if (bar != null)
        bar.Visible = e.State == CheckState.Checked;
    }

    private void btNewBar_Click(object sender, EventArgs e)
    {
      renamedBar = null;
      ShowNameDialog(string.Format(BarLocalizer.Active.GetLocalizedString(BarString.NewToolbarName), manager.Bars.Count + 1));
    }

    private void btRenameBar_Click(object sender, EventArgs e)
    {
      renamedBar = GetSelectedToolBar();
      if (renamedBar != null)
        ShowNameDialog(renamedBar.Text);
    }

    private void ShowNameDialog(string name)
    {
      localizationManager.tbNBDlgName.Text = name;
      localizationManager.pnlNBDlg.Visible = true;
      localizationManager.pnlNBDlg.BringToFront();
      localizationManager.tbNBDlgName.Focus();
    }

    private void btNBDlgOk_Click(object sender, EventArgs e)
    {
      string name = localizationManager.tbNBDlgName.Text;
      if (string.IsNullOrEmpty(name))
        return;
      localizationManager.pnlNBDlg.Visible = false;
      Bar bar = renamedBar;
      if (bar == null)
      {
        bar = manager.RaiseCreateToolbar(name);
        bar.Text = name;
        bar.IsCustomizedByUser = true;
        if (!manager.Bars.Contains(bar))
          manager.Bars.Add(bar);
      }
      else
        bar.Text = name;
      InitToolbarsBox(bar);
    }

    protected void btDeleteBar_Click(object sender, EventArgs e)
    {
      Bar bar = GetSelectedToolBar();
      if (bar == null)
        return;
      bar.Dispose();
      InitToolbarsBox(manager.Bars.Count > 0 ? manager.Bars[0] : null);
    }

    private void btResetBar_Click(object sender, EventArgs e)
    {
      Bar bar = GetSelectedToolBar();
      if (bar != null)
        bar.Reset();
    }

    private void InitCommands()
    {
      ListBoxControl categories = localizationManager.lbCategories;
      categories.Items.Clear();
      foreach (BarManagerCategory category in manager.Categories)
        if (category.Visible)
          categories.Items.Add(category);
      if (categories.Items.Count > 0)
        categories.SelectedIndex = 0;
      else
        FillCommands();
    }

    private void FillCommands()
    {
      BarManagerCategory category = localizationManager.lbCategories.SelectedItem as BarManagerCategory;
      ListBoxControl commands = localizationManager.lbCommands;
      commands.Items.Clear();
      foreach (BarItem item in manager.Items)
        if (category == null || item.Category == category || item.CategoryGuid == category.Guid)
          commands.Items.Add(item);
    }

    private void InitOptions()
    {
      CustomizationControl c = localizationManager;
      c.cbOptionsShowFullMenus.Checked = manager.ShowFullMenus;
      c.cbOptions_showFullMenusAfterDelay.Checked = manager.ShowFullMenusAfterDelay;
      c.cbOptions_largeIcons.Checked = manager.LargeIcons;
      c.cbOptions_showTips.Checked = manager.ShowScreenTipsInToolbars;
      c.cbOptions_ShowShortcutInTips.Checked = manager.ShowShortcutInScreenTips;
      c.cbOptions_ShowShortcutInTips.Enabled = manager.ShowScreenTipsInToolbars;
      c.cbOptions_MenuAnimation.SelectedItem = manager.MenuAnimationType;
    }
  }
}
