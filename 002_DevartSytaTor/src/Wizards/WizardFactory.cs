/*
 * Maps a wizard type name to a new wizard. The script-execution wizard is built here; the
 * data-export wizard comes from the factory of a separately loaded data-editor module.
 */
using System;

using Devart.Shell;

namespace Devart.SytaTor.Wizards
{
	public abstract class WizardFactory : IWizardFactory
	{
		protected delegate IWizard WizardCreator();

		private IIocContainer container;

		protected WizardFactory(IIocContainer container)
		{
			this.container = container;
		}

		protected virtual Guid ModuleIdDataEditor
		{
			get
			{
				return ModuleGuids.ModuleConstants.ModuleIdDataEditor;
			}
		}

		public virtual IWizard CreateWizard(string wizardType)
		{
			if (wizardType == null)
				throw new ArgumentNullException("wizardType");

			switch (wizardType)
			{
				case "ExecuteScriptWizard":
					return Instantiate(delegate() { return new ExecuteScriptWizard(); });
				case "DataExportWizard":
					IWizardFactory dataEditorWizardFactory = (IWizardFactory)ServiceManager.Modules.LoadModule(ModuleIdDataEditor) 
						?? throw new OperationCanceledException();
					return dataEditorWizardFactory.CreateWizard("DataExportWizard");
			}
			// Any name not handled above is rejected with ArgumentException.
			throw new ArgumentException("wizardType = " + wizardType);
		}

		protected static IWizard Instantiate(WizardCreator creator)
		{
			return creator();
		}
	}
}
