/*
 * When attached to the shell, the module asks the derived class for an error handler and registers
 * it with the error report service once that service has been created.
 */
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Integration.Interfaces;

namespace Devart.SytaTor
{
	public abstract class DatabaseProviderErrorsModule : ModuleBase
	{
		protected abstract IErrorHandler CreateErrorHandler();

		public override void Attach(IShellIntegration shellIntegration)
		{
			base.Attach(shellIntegration);

			// Created once, before the callback, so the delegate captures this single instance.
			var errorHandler = this.CreateErrorHandler();
			global::Devart.Shell.ServiceManager.DoWhenServiceCreated<IErrorReportService>(
				(IErrorReportService service) =>
					{
						service.AddErrorHandler(errorHandler);
					}, null);
		}
	}
}
