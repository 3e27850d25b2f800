/*
 * A wizard page that adds nothing to its WizardPage base.
 */
using System.Windows.Forms;

using Devart.Shell.Wizards;

namespace Devart.SytaTor.Wizards
{
	public class ProjectNamePage : WizardPage
	{
		/// <summary>
		/// Only forwards the wizard to the base constructor.
		/// </summary>
		public ProjectNamePage(Devart.Shell.IWizard wizard) : base(wizard)
		{
			
		}

	}
}
