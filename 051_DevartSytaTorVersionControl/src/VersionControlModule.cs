/*
 * Shell module that plugs version control into the host. Attach runs a trial check, wires the
 * repository commands to handlers in this class, adds an error handler to the shell's error-report
 * service and initializes the assembly resolver; Detach removes that handler again. SetupUI
 * registers the command group under this class's GUID and places its commands in the menus. The
 * new, edit and delete handlers each resolve the editor form and the version-control service from
 * the shell container per call, and return without doing anything when no editor form is
 * registered.
 */
using Devart.Shell;
using Devart.Shell.Common;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Devart.SytaTor.VersionControl
{
	[Guid("C6FF565A-796B-4463-B8C5-266769FED4B0")]
	class VersionControlModule : CommandTargetHelper, IModule
	{
		/// <summary>
		/// One instance is created per module, so Detach can remove the exact handler object that
		/// Attach added.
		/// </summary>
		private VersionControlShellExceptionHandler errorHandler;
		
		public VersionControlModule()
		{
			this.errorHandler = new VersionControlShellExceptionHandler();
		}

		#region IModule implementation

		public void Attach()
		{
			// This runs first, so if the check throws, no handlers or error handler are
			// registered.
			TrialChecks.Check();
			this.RegisterCommandHandlers();

			ServiceManager.GetService<IErrorReportService>().AddErrorHandler(errorHandler);

			VersionControlAssemblyResolver.Initialize();
		}

		public IToolWindowControl CreateToolWindowControl(Guid windowId)
		{
			return null;
		}

		public void Detach()
		{
			// TryGetService is used so Detach still finishes when the service is gone; a null
			// result skips the removal.
			IErrorReportService reportService = ServiceManager.TryGetService<IErrorReportService>();
			if (reportService != null)
				reportService.RemoveErrorHandler(this.errorHandler);
		}

		public object GetService(Guid serviceId)
		{
			return null;
		}
		#endregion

		#region Methods

		public void SetupUI()
		{
			ICommandService commands = ServiceManager.Commands;

			string commandGroupId = "VersionControl";
			// The GUID comes from the Guid attribute on this class, tying the command group to
			// this module as command target.
			commands.RegisterCommandGroup(commandGroupId, this.GetType().GUID);
			commands.AddCommand("NewRepository", commandGroupId, "Database");
			commands.AddCommand("EditRepository", commandGroupId, "Database");
			commands.AddCommand("DeleteRepository", commandGroupId, "Database");
			commands.AddCommand("Refresh", commandGroupId, "VersionControl");
			commands.AddCommand("Find", commandGroupId, "VersionControl");
		}

		private void RegisterCommandHandlers()
		{
			this.RegisterCommandHandlers("NewRepository", "VersionControl", this.NewRepository_Invoke, null);
			this.RegisterCommandHandlers("EditRepository", "VersionControl", this.EditRepository_Invoke, null);
			this.RegisterCommandHandlers("DeleteRepository", "VersionControl", this.DeleteRepository_Invoke, null);
		}

		/// <summary>
		/// Shows the editor with an empty RepositoryInfo and adds whatever it holds afterwards only
		/// on OK; AddRepository throws when a repository with the same name, compared
		/// case-insensitively, already exists.
		/// </summary>
		private void NewRepository_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			if (!ServiceManager.Container.IsRegistered<IRepositoryEditorForm>())
				return;

			var repositoryEditorForm = ServiceManager.Container.Resolve<IRepositoryEditorForm>();
			try
			{
				repositoryEditorForm.RepositoryInfo = null;
				if (repositoryEditorForm.ShowDialog() == DialogResult.OK)
					ServiceManager.Container.Resolve<IVersionControlService>().AddRepository(repositoryEditorForm.RepositoryInfo);
			}
			finally
			{
				// The form is disposed in finally even if the dialog or AddRepository throws;
				// forms that are not IDisposable are skipped.
				var disposable = repositoryEditorForm as IDisposable;
				if (disposable != null)
					disposable.Dispose();
			}			
		}

		/// <summary>
		/// Edits a clone, so cancelling leaves the original untouched; on OK the clone's values are
		/// copied into the original object and the whole repository list is saved. The instance
		/// must be an IRepositoryInfo that also implements ICloneable, and its clone must implement
		/// ICopyable.
		/// </summary>
		private void EditRepository_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			if (!ServiceManager.Container.IsRegistered<IRepositoryEditorForm>())
				return;

			Guard.CheckObjectType<IRepositoryInfo>(instance);

			IRepositoryInfo repositoryInfo = (IRepositoryInfo)instance;
			
			IRepositoryEditorForm form = ServiceManager.Container.Resolve<IRepositoryEditorForm>();
			try
			{
				IRepositoryInfo cloneRepositoryInfo = (IRepositoryInfo) ((ICloneable) instance).Clone();
				form.RepositoryInfo = cloneRepositoryInfo;
				if (form.ShowDialog() == DialogResult.OK)
				{
					((ICopyable)cloneRepositoryInfo).CopyTo(repositoryInfo);
					ServiceManager.Container.Resolve<IVersionControlService>().SaveRepositories();
				}
			}
			finally
			{
				var disposable = form as IDisposable;
				if (disposable != null)
					disposable.Dispose();
			}
		}

		/// <summary>
		/// Expects a List of IRepositoryInfo; one item gets a confirmation that names it, any other
		/// count a generic plural question. Removal happens only after a positive answer.
		/// </summary>
		private void DeleteRepository_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			if (!ServiceManager.Container.IsRegistered<IRepositoryEditorForm>())
				return;

			Guard.CheckObjectType<System.Collections.Generic.List<IRepositoryInfo>>(instance);

			var repositories = (System.Collections.Generic.List<IRepositoryInfo>)instance;
			bool doDelete = false;
			if (repositories.Count == 1)
			{
				doDelete = ServiceManager.Messages.AskQuestionFormatted(null, VersionControlSR.ConfirmDeleteRepository, repositories[0].Name);
			}
			else
			{
				doDelete = ServiceManager.Messages.AskQuestionFormatted(null, VersionControlSR.ConfirmDeleteRepositories);
			}

			if (doDelete)
			{
				foreach (var repositoryInfo in repositories)
				{
					// Each removal saves the file and raises its own change event.
					ServiceManager.Container.Resolve<IVersionControlService>().RemoveRepository(repositoryInfo);
				}
			}
		}

		#endregion
	}
}
