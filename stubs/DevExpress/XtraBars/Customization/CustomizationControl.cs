// Stand-in for the DevExpress XtraBars CustomizationControl: the pages of the bars' customization form (toolbars, commands,
// options), a UserControl whose controls are public so that the form and derived controls reach them.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace DevExpress.XtraBars.Customization
{
  [ToolboxItem(false)]
  public class CustomizationControl : XtraUserControl
  {
    public DevExpress.XtraBars.BarTabControl.BarTabControl tabControl;
    public TabPage tpToolbars;
    public TabPage tpCommands;
    public TabPage tpOptions;
    public LabelControl lbToolbarCaption;
    public CheckedListBoxControl toolBarsList;
    public SimpleButton btNewBar;
    public SimpleButton btRenameBar;
    public SimpleButton btDeleteBar;
    public SimpleButton btResetBar;
    public Panel pnlNBDlg;
    public LabelControl lbNBDlgCaption;
    public TextEdit tbNBDlgName;
    public SimpleButton btNBDlgOk;
    public SimpleButton btNBDlgCancel;
    public LabelControl lbCategoriesCaption;
    public ListBoxControl lbCategories;
    public LabelControl lbCommandsCaption;
    public ListBoxControl lbCommands;
    public LabelControl lbDescCaption;
    public LabelControl lbDescription;
    public LabelControl lbOptions_PCaption;
    public CheckEdit cbOptionsShowFullMenus;
    public CheckEdit cbOptions_showFullMenusAfterDelay;
    public SimpleButton btOptions_Reset;
    public LabelControl lbDivider3;
    public LabelControl lbOptions_Other;
    public CheckEdit cbOptions_largeIcons;
    public CheckEdit cbOptions_showTips;
    public CheckEdit cbOptions_ShowShortcutInTips;
    public LabelControl lbOptions_MenuAnimation;
    public ComboBoxEdit cbOptions_MenuAnimation;
    public SimpleButton btClose;

    public CustomizationControl()
    {
      SuspendLayout();
      tabControl = new DevExpress.XtraBars.BarTabControl.BarTabControl { Location = new Point(4, 4), Size = new Size(364, 276), Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right };
      tpToolbars = new TabPage("Toolbars");
      tpCommands = new TabPage("Commands");
      tpOptions = new TabPage("Options");
      tabControl.TabPages.AddRange(new TabPage[] { tpToolbars, tpCommands, tpOptions });

      lbToolbarCaption = new LabelControl { Text = "Toolbars:", Location = new Point(8, 8) };
      toolBarsList = new CheckedListBoxControl { Location = new Point(8, 26), Size = new Size(220, 210), CheckOnClick = true, IntegralHeight = false };
      btNewBar = new SimpleButton { Text = "&New", Location = new Point(236, 26), Size = new Size(112, 24) };
      btRenameBar = new SimpleButton { Text = "R&ename", Location = new Point(236, 56), Size = new Size(112, 24) };
      btDeleteBar = new SimpleButton { Text = "&Delete", Location = new Point(236, 86), Size = new Size(112, 24) };
      btResetBar = new SimpleButton { Text = "&Reset", Location = new Point(236, 116), Size = new Size(112, 24) };
      pnlNBDlg = new Panel { Location = new Point(8, 150), Size = new Size(340, 80), Visible = false, BorderStyle = BorderStyle.FixedSingle };
      lbNBDlgCaption = new LabelControl { Text = "&Toolbar Name:", Location = new Point(6, 8) };
      tbNBDlgName = new TextEdit { Location = new Point(6, 26), Size = new Size(326, 20) };
      btNBDlgOk = new SimpleButton { Text = "OK", Location = new Point(176, 50), Size = new Size(75, 24) };
      btNBDlgCancel = new SimpleButton { Text = "Cancel", Location = new Point(257, 50), Size = new Size(75, 24) };
      pnlNBDlg.Controls.AddRange(new Control[] { lbNBDlgCaption, tbNBDlgName, btNBDlgOk, btNBDlgCancel });
      tpToolbars.Controls.AddRange(new Control[] { pnlNBDlg, lbToolbarCaption, toolBarsList, btNewBar, btRenameBar, btDeleteBar, btResetBar });

      lbCategoriesCaption = new LabelControl { Text = "Categories:", Location = new Point(8, 8) };
      lbCategories = new ListBoxControl { Location = new Point(8, 26), Size = new Size(120, 170), IntegralHeight = false };
      lbCommandsCaption = new LabelControl { Text = "Commands:", Location = new Point(136, 8) };
      lbCommands = new ListBoxControl { Location = new Point(136, 26), Size = new Size(176, 170), IntegralHeight = false };
      lbDescCaption = new LabelControl { Text = "Description", Location = new Point(8, 204) };
      lbDescription = new LabelControl { Location = new Point(8, 222), Size = new Size(340, 20), AutoSizeMode = LabelAutoSizeMode.None };
      tpCommands.Controls.AddRange(new Control[] { lbCategoriesCaption, lbCategories, lbCommandsCaption, lbCommands, lbDescCaption, lbDescription });

      lbOptions_PCaption = new LabelControl { Text = "Personalized Menus and Toolbars", Location = new Point(16, 8) };
      cbOptionsShowFullMenus = new CheckEdit { Location = new Point(24, 28), Size = new Size(300, 20) };
      cbOptionsShowFullMenus.Properties.Caption = "&Always show full menus";
      cbOptions_showFullMenusAfterDelay = new CheckEdit { Location = new Point(40, 52), Size = new Size(300, 20) };
      cbOptions_showFullMenusAfterDelay.Properties.Caption = "&Show full menus after a short delay";
      btOptions_Reset = new SimpleButton { Text = "&Reset my usage data", Location = new Point(24, 80), Size = new Size(150, 24) };
      lbDivider3 = new LabelControl { Location = new Point(8, 173), Size = new Size(333, 2), AutoSizeMode = LabelAutoSizeMode.None, BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Style3D };
      lbOptions_Other = new LabelControl { Text = "Other", Location = new Point(16, 112) };
      cbOptions_largeIcons = new CheckEdit { Location = new Point(24, 130), Size = new Size(300, 20) };
      cbOptions_largeIcons.Properties.Caption = "&Large icons";
      cbOptions_showTips = new CheckEdit { Location = new Point(24, 180), Size = new Size(300, 20) };
      cbOptions_showTips.Properties.Caption = "Show Screen&Tips on toolbars";
      cbOptions_ShowShortcutInTips = new CheckEdit { Location = new Point(40, 204), Size = new Size(300, 20) };
      cbOptions_ShowShortcutInTips.Properties.Caption = "Show s&hortcut keys in ScreenTips";
      lbOptions_MenuAnimation = new LabelControl { Text = "&Menu animations:", Location = new Point(24, 232) };
      cbOptions_MenuAnimation = new ComboBoxEdit { Location = new Point(140, 228), Size = new Size(140, 20) };
      foreach (AnimationType type in System.Enum.GetValues(typeof(AnimationType)))
        cbOptions_MenuAnimation.Properties.Items.Add(type);
      tpOptions.Controls.AddRange(new Control[] { lbOptions_PCaption, cbOptionsShowFullMenus, cbOptions_showFullMenusAfterDelay, btOptions_Reset, lbDivider3, lbOptions_Other, cbOptions_largeIcons, cbOptions_showTips, cbOptions_ShowShortcutInTips, lbOptions_MenuAnimation, cbOptions_MenuAnimation });

      btClose = new SimpleButton { Text = "Close", Location = new Point(252, 288), Size = new Size(112, 24), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
      Controls.Add(tabControl);
      Controls.Add(btClose);
      Size = new Size(372, 320);
      ResumeLayout(false);
    }

    /// <summary>A new control of the same kind, for the next customization form.</summary>
    public virtual CustomizationControl Clone()
    {
      return new CustomizationControl();
    }
  }
}
