/*
 * Wizard form that adds a Script Changes drop-down button to the button row. The button is shown
 * only for wizards whose AllowPreview is true and follows the Script flag in button updates. On
 * click, it saves the current page and opens the wizard's preview.
 */
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Wizards;
using System;

namespace Devart.SytaTor.Wizards
{
  public class SytaTorWizardForm : WizardForm
  {
    private DevExpress.XtraEditors.DropDownButton btScriptChanges;

    public SytaTorWizardForm()
    {
      this.InitializeComponent();
      this.InitializeLocalizableComponent();
      // Runs after the localized text is set, so the width fits that text and replaces the 125 set
      // in InitializeComponent.
      this.btScriptChanges.Width = this.btScriptChanges.CalcBestSize().Width;
    }

    private SytaTorWizard Wizard => this.wizard as SytaTorWizard;

    public DevExpress.Utils.Menu.DXPopupMenu ScriptChangesButtonPopupMenu
    {
      get => this.btScriptChanges.DropDownControl as DevExpress.Utils.Menu.DXPopupMenu;
      set => this.btScriptChanges.DropDownControl = (DevExpress.Utils.Menu.IDXDropDownControl) value;
    }

    protected override void UpdateButtons(WizardButtons buttons, bool enabled)
    {
      base.UpdateButtons(buttons, enabled);
      // Leaves the button untouched when the update does not include the Script flag.
      if ((buttons & WizardButtons.Script) == WizardButtons.None)
        return;
      this.btScriptChanges.Enabled = enabled;
    }

    protected override void InternalStartExecution(
      IWizard wizardToExecute,
      bool showNavigationButtons,
      string actionText)
    {
      base.InternalStartExecution(wizardToExecute, showNavigationButtons, actionText);
      this.btScriptChanges.Visible = this.Wizard.AllowPreview;
    }

    private void InitializeComponent()
    {
      this.btScriptChanges = new DevExpress.XtraEditors.DropDownButton();
      this.SuspendLayout();
      this.btScriptChanges.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
      this.btScriptChanges.Location = new System.Drawing.Point(202, 355);
      this.btScriptChanges.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Hide;
      this.btScriptChanges.Name = "btScriptChanges";
      this.btScriptChanges.Visible = false;
      this.btScriptChanges.Size = new System.Drawing.Size(95, 24);
      this.btScriptChanges.TabIndex = 7;
      this.btScriptChanges.Click += new EventHandler(this.btScriptChanges_Click);
      this.btScriptChanges.Margin = new System.Windows.Forms.Padding(12, 0, 0, 0);
      this.btScriptChanges.Text = "Scri&pt Changes";
      this.btScriptChanges.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Show;
      this.btScriptChanges.Width = 125;
      this.btScriptChanges.Image = ServiceManager.Images.GetImage(829);
      this.tlButtonsLayoutPanel.Controls.Add((System.Windows.Forms.Control) this.btScriptChanges, 2, 0);
      this.ResumeLayout(false);
    }

    private void InitializeLocalizableComponent() => this.btScriptChanges.Text = UIRes.SytaTorWizardForm_btScriptChanges_Text;

    private void btScriptChanges_Click(object sender, EventArgs e)
    {
      // Saves the page first so that the previewed script includes values just entered.
      this.CurrentPage.SaveState();
      this.Wizard.Preview();
    }
  }
}
