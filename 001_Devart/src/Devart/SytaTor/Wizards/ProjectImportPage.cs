/*
 * A wizard page that adds nothing to WizardPage; its constructor only hands the wizard to the
 * base.
 */
using DevExpress.Data.Filtering;
using DbObjectType = Devart.SytaTor.DbObjects.DbObjectType;
using Devart.SytaTor.Interfaces;
using Devart.Shell;
using Devart.Shell.Wizards;
using Devart.Shell.Resources;

namespace Devart.SytaTor.Wizards
{
	public class ProjectImportPage : WizardPage
	{

		public ProjectImportPage(IWizard wizard) : base(wizard)
		{
		}
	}
}
