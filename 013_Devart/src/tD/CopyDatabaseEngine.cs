using System;
using System.Threading;
using System.Threading.Tasks;
using Devart.SytaTor;
using Devart.SytaTor.SchemaTools.CopyDatabase;
using Devart.Shell;

namespace tD
{
	/// <summary>
	/// Represents an engine that copies databases from the source server to the target server.
	/// </summary>
	partial class CopyDatabaseEngine
	{
		private readonly IOptionGroup options;

		private readonly IDataConnectionSupport sourceConnection;

		private readonly IDataConnectionSupport targetConnection;

		/// <summary>
		/// Initializes a new instance of the <see cref="CopyDatabaseEngine" />
		/// class with the specified database connections and copying options.
		/// </summary>
		/// <param name="copySchemaOptions">The currently available options.</param>
		/// <param name="sourceConnection">The <see cref="T:Devart.SytaTor.IDataConnectionSupport" />
		/// object which provides an access to the database connection.</param>
		/// <param name="targetConnection">The <see cref="T:Devart.SytaTor.IDataConnectionSupport" />
		/// object which provides an access to the database connection.</param>
		public CopyDatabaseEngine(IOptionGroup copySchemaOptions, IDataConnectionSupport sourceConnection, IDataConnectionSupport targetConnection)
		{
			// Works on a clone, so the overrides below never change the caller's option group.
			this.options = (IOptionGroup)((ICloneable)copySchemaOptions).Clone();
			// Copying continues past individual errors, which are reported through
			// ItemErrorProvider.
			this.options.SetValue("ErrorHandlingMode", ErrorHandlingMode.ContinueOnError);
			// The script creates the target database as well.
			this.options.SetValue("ScriptCreateDatabase", true);
			this.sourceConnection = sourceConnection;
			this.targetConnection = targetConnection;
		}
		
		/// <summary>
		/// Copies the database of the specified item from the source server to the target
		/// server.
		/// </summary>
		/// <param name="cancellationToken">The token to monitor for cancellation requests.</param>
		/// <param name="progress">An object which will receive notifications about the operation progress.</param>
		/// <param name="errorReporter">The reporter to which the errors are to be sent.</param>
		/// <param name="itemModel">The database item to copy.</param>
		public Task Run(CancellationToken cancellationToken, IProgress<int> progress, NkL errorReporter, CopyDatabaseItemModel itemModel)
		{
			// Runs on a pool thread; a token canceled before start makes the task canceled without
			// running.
			return Task.Run(delegate { this.xkX(cancellationToken, progress, errorReporter, itemModel); }, cancellationToken);
		}

        /// <summary>
        /// Forwards each error of one item to the shared reporter, tagged with that item.
        /// </summary>
        private sealed class ItemErrorProvider : IErrorProvider
		{
			
			public readonly NkL errorReporter;

            public readonly CopyDatabaseItemModel itemModel;

            public ItemErrorProvider(NkL errorReporter, CopyDatabaseItemModel itemModel)
			{
				this.errorReporter = errorReporter;
				this.itemModel = itemModel;
				return;
			}
			
			public IError AddError(ErrorCategory category, string message, string fileName, object context)
			{
				this.errorReporter.ReportError(this.itemModel, category, message);
				// Returns a new error without a source or position, which is why navigation is not
				// offered.
				return new Devart.Shell.Common.Error(null, category, message, fileName, TextSpan.Empty);
			}
			
			public bool CanNavigate(IError error)
			{
				return false;
			}
			
			public void NavigateToError(IError error)
			{
				throw new NotImplementedException();
			}
			
			public void OnRemoveError(IError error)
			{
				throw new NotImplementedException();
			}
		}
	}
}
