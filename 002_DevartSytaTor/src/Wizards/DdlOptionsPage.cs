/*
 * Shows the wizard's option group in an options editor and warns when the user sets certain
 * options to given values. The options load on reload from the wizard's OptionGroup and
 * OptionGroupName properties.
 */
using System.Collections.Generic;

using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Wizards;

namespace Devart.SytaTor.Wizards
{
	public class DdlOptionsPage : WizardPage
	{
		private OptionsEditControl ddlOptions;
    	
    	/// <summary>
    	/// Maps an option ID to the value that triggers a warning and the message to show. It is
    	/// null when the wizard does not provide the property.
    	/// </summary>
    	private IDictionary<string, KeyValuePair<bool, string>> optionWarnings;

		public DdlOptionsPage(IWizard wizard) : base(wizard)
		{
			InitializeComponent();

			ddlOptions.Size = new System.Drawing.Size(497, 268);
			ddlOptions.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;

			if (wizard.IsPropertySupported("WizardPropertyOptionWarnings"))
				optionWarnings = (IDictionary<string, KeyValuePair<bool, string>>)
					wizard.GetProperty("WizardPropertyOptionWarnings");
		}

    	protected override void LoadStateInternal(bool reload)
    	{
    		base.LoadStateInternal(reload);

			if (!reload)
				return;

  			ddlOptions.LoadOptionsGroup((IOptionGroup) Wizard.GetProperty("OptionGroup"), null);
			ddlOptions.OptionsId = (string) Wizard.GetProperty("OptionGroupName");
    	}

    	private void InitializeComponent()
		{
			this.ddlOptions = new Devart.Shell.Controls.OptionsEditControl();
			this.SuspendLayout();
			// 
			// ddlOptions
			// 
			this.ddlOptions.Location = new System.Drawing.Point(0, 0);
			this.ddlOptions.Name = "ddlOptions";
			this.ddlOptions.TabIndex = 0;
			this.ddlOptions.ShowDefaultButtons = true;
			this.ddlOptions.EnableDefaultButtons = true;
			this.ddlOptions.ShowDescription = true;
			this.ddlOptions.ValueChanged += ddlOptions_ValueChanged;
			// 
			// DdlOptionsPage
			// 
			this.Location = new System.Drawing.Point(0, 72);
			this.Controls.Add(this.ddlOptions);
			this.Name = "DdlOptionsPage";
			this.Size = new System.Drawing.Size(497, 268);
			this.ResumeLayout(false);
		}

		private void ddlOptions_ValueChanged(object sender, SelectedItemChangedEventArgs e)
		{
			if (optionWarnings != null && e.IsOption && optionWarnings.ContainsKey(e.ID))
			{
				// The option's value must be a bool. The warning appears when that value equals
				// the pair's key; for example, an entry of (false, message) warns when that option
				// is switched off.
				if ((bool)ddlOptions.OptionGroup.GetValue(e.ID) == optionWarnings[e.ID].Key)
				{
					ServiceManager.Messages.ShowWarning(this, optionWarnings[e.ID].Value);
				}
			}
		}
	}
}
