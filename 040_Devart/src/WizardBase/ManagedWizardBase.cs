/*
 * Base wizard that creates a FinishPageWizardForm and keeps a reference to it. It exposes two
 * finish-page properties: visibility, which is always true, and a checked state that reads and
 * writes the form's close-on-finish flag. Both property accessors need CreateWizardForm to have
 * run first, because until then the stored form is null.
 */
using Devart.SytaTor.Wizards;
using Devart.Shell.Wizards;
using WizardForms;

namespace WizardBase
{
	internal abstract class ManagedWizardBase : SytaTorWizard
	{
		private FinishPageWizardForm wizardForm;

		internal FinishPageWizardForm GetWizardForm()
		{
			return wizardForm;
		}

		private void SetWizardForm(FinishPageWizardForm form)
		{
			wizardForm = form;
		}

		protected override WizardForm CreateWizardForm()
		{
			SetWizardForm(new FinishPageWizardForm());
			return GetWizardForm();
		}

		public override bool IsPropertySupported(string name)
		{
			// Only the two finish-page property names are claimed here; any other name goes to the
			// base class.
			if (!(name == "WizardPropertyVisibleShowFinishPage") && !(name == "WizardPropertyCheckedShowFinishPage"))
			{
				return base.IsPropertySupported(name);
			}
			return true;
		}

		public override object GetProperty(string name)
		{
			switch (name)
			{
			case "WizardPropertyCheckedShowFinishPage":
				return GetWizardForm().IsCloseOnFinish();
			case "WizardPropertyVisibleShowFinishPage":
				return true;
			default:
				return base.GetProperty(name);
			}
		}

		public override void SetProperty(string name, object value)
		{
			if (name == "WizardPropertyCheckedShowFinishPage")
			{
				// Only the checked property can be written, and value must be a boxed bool or the
				// cast throws.
				GetWizardForm().SetCloseOnFinish((bool)value);
			}
			else
			{
				base.SetProperty(name, value);
			}
		}
	}
}
