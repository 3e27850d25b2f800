/*
 * As the repository error handler, this class records whether any error-level exception has been
 * reported and forwards each message to the error provider. For a ScriptObjectBuilderException
 * whose model location is a script location, it appends the location's moniker to the message and
 * passes the location's span. HasErrors stays true until ResetErrors is called.
 */
namespace Devart.SytaTor.SourceControl {
	using System;
	using System.Threading;
	using Devart.SytaTor.Repository;
	using Devart.SytaTor.ScriptSupport;
	using Devart.Shell;

	internal class SourceControlErrorTarget : Devart.SytaTor.Repository.IErrorHandler {
		private IErrorProvider errorProvider;
		private Boolean hasErrors;
		private CancellationToken cancellationToken;

		public IErrorProvider ErrorProvider {
			get { return this.errorProvider; }
			set { this.errorProvider = value; }
		}

		public Boolean HasErrors {
			get { return this.hasErrors; }
			private set { this.hasErrors = value; }
		}

		public CancellationToken CancellationToken {
			get { return this.cancellationToken; }
			set { this.cancellationToken = value; }
		}

		public Boolean ProcessException(Exception ex, ErrorCategory category) {
			// Only the Error, FatalError and UserException categories set HasErrors; other
			// categories are reported but leave the flag unchanged.
			if (category == ErrorCategory.Error || category == ErrorCategory.FatalError || category == ErrorCategory.UserException) {
				this.HasErrors = true;
			}
			// With no provider, or once cancellation has been requested, nothing is forwarded, but
			// HasErrors has already been updated. Every path returns true.
			if (this.ErrorProvider == null || this.CancellationToken.IsCancellationRequested) {
				return true;
			}
			String message = ex.Message;
			TextSpan span = TextSpan.Empty;
			ScriptObjectBuilderException builderException = ex as ScriptObjectBuilderException;
			if (builderException != null && builderException.Model != null) {
				IScriptLocation location = builderException.Model.Location as IScriptLocation;
				if (location != null) {
					// For example, message "X" with moniker "M" becomes "X (M)".
					message = String.Format("{0} ({1})", ex.Message, location.Moniker);
					span = location.Span;
				}
			}
			this.ErrorProvider.AddError(category, message, null, span);
			return true;
		}

		public void ResetErrors() {
			this.HasErrors = false;
		}
	}
}
