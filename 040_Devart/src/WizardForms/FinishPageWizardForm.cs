/*
 * Wizard form that holds a close-on-finish flag, starting at false, and saves and restores it in
 * the registry under CloseFinishPageProperty before passing to the base save and load.
 */
namespace WizardForms
{
	internal class FinishPageWizardForm : Devart.Shell.Wizards.WizardForm
	{
		private bool closeOnFinish;

		public FinishPageWizardForm()
		{
			SetCloseOnFinish(value: false);
		}

		public bool IsCloseOnFinish()
		{
			return closeOnFinish;
		}

		public void SetCloseOnFinish(bool value)
		{
			closeOnFinish = value;
		}

		protected override void SaveRegistryAdditionalInfo(Microsoft.Win32.RegistryKey key)
		{
			key.SetValue("CloseFinishPageProperty", IsCloseOnFinish());
			base.SaveRegistryAdditionalInfo(key);
		}

		protected override void LoadRegistryAdditionalInfo(Microsoft.Win32.RegistryKey key)
		{
			// If the value is missing it defaults to "True", so the restored flag is true.
			// bool.Parse throws if the stored text is not a boolean.
			SetCloseOnFinish(bool.Parse(key.GetValue("CloseFinishPageProperty", "True").ToString()));
			base.LoadRegistryAdditionalInfo(key);
		}
	}
}
