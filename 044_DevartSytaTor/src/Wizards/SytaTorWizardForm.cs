/*
 * Wizard form that adds a Script Changes drop-down button beside the standard buttons. The button
 * follows the enabled state of the Preview button. When execution starts it is shown only if the
 * wizard allows preview. On click it saves the current page's state and then asks the wizard to
 * open its script preview.
 */
using System;
using System.Windows.Forms;
using Devart.SytaTor.Wizards;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using Devart.SytaTor.Resources;
using Devart.Shell;
using Devart.Shell.Wizards;

namespace Devart.SytaTor.Wizards
{
	public class SytaTorWizardForm : WizardForm
	{
		private DevExpress.XtraEditors.DropDownButton btScriptChanges;

		public SytaTorWizardForm()
		{
			InitializeComponent();
			InitializeStrings();
			// Runs after the localized text is applied, so the width fits the translated caption.
			btScriptChanges.Width = btScriptChanges.CalcBestSize().Width;
		}

		private SytaTorWizard Wizard
		{
			// Null when the form hosts a wizard that is not a SytaTorWizard.
			get { return wizard as SytaTorWizard; }
		}

		public DXPopupMenu ScriptChangesButtonPopupMenu
		{
			get { return btScriptChanges.DropDownControl as DXPopupMenu; }
			set { btScriptChanges.DropDownControl = value; }
		}
		
		protected override void UpdateButtons(WizardButtons buttons, bool enabled)
		{
			base.UpdateButtons(buttons, enabled);

			if ((buttons & WizardButtons.PreviewButton) != 0)
				btScriptChanges.Enabled = enabled;
		}

		protected override void InternalStartExecution(IWizard wizardToExecute, bool showNavigationButtons, string actionText)
		{
			base.InternalStartExecution(wizardToExecute, showNavigationButtons, actionText);
			btScriptChanges.Visible = Wizard.AllowPreview;
		}

		private void InitializeComponent()
		{
			this.btScriptChanges = new DevExpress.XtraEditors.DropDownButton();
			this.SuspendLayout();
			this.btScriptChanges.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
			this.btScriptChanges.Location = new System.Drawing.Point(202, 355);
			this.btScriptChanges.DropDownArrowStyle = DropDownArrowStyle.Show;
			this.btScriptChanges.Name = "btScriptChanges";
			this.btScriptChanges.Visible = false;
			this.btScriptChanges.Size = new System.Drawing.Size(95, 24);
			this.btScriptChanges.TabIndex = 7;
			this.btScriptChanges.Click += new System.EventHandler(this.btScriptChanges_Click);
			this.btScriptChanges.Margin = new Padding(12, 0, 0, 0);
			this.btScriptChanges.Text = "Scri&pt Changes";
			this.btScriptChanges.DropDownArrowStyle = DropDownArrowStyle.SplitButton;
			this.btScriptChanges.Width = 125;
			this.btScriptChanges.Image = ServiceManager.Images.GetImage(829);
			this.tlButtonsLayoutPanel.Controls.Add(this.btScriptChanges, 2, 0);
			this.ResumeLayout(false);
		}

		private void InitializeStrings()
		{
			btScriptChanges.Text = UIRes.SytaTorWizardForm_btScriptChanges_Text;
		}

		private void btScriptChanges_Click(object sender, EventArgs e)
		{
			// Saving first lets the preview script include edits made on the current page.
			CurrentPage.SaveState();
			Wizard.Preview();
		}
	}
}
