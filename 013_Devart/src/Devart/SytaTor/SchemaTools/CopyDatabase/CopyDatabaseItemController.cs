/*
 * Runs a database copy as a background task using its own copy of the export options. The
 * constructor clones the given option group and, on the clone, forces skip-on-error handling and
 * create-database scripting. SyncDatabase starts DoSyncDatabase on the thread pool with the
 * caller's cancellation token, progress sink, error sink and item model. The nested adapter lets
 * code written against the shell's error provider interface forward each error to the caller's
 * IErrorProvider, together with the item model.
 */
#region Using Directives

using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;

using Devart.Common;
using Devart.SytaTor;
using Devart.SytaTor.Interfaces;
using Devart.SytaTor.Interfaces.SchemaTools;
using Devart.SytaTor.SchemaTools;
using Devart.SytaTor.SchemaTools.CopyDatabase;
using Devart.SytaTor.UI;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Core.CommandLine;
using Devart.Shell.Core.IO;

#endregion

namespace Devart.SytaTor.SchemaTools.CopyDatabase
{
	internal partial class CopyDatabaseItemController
	{
		private readonly IOptionGroup copyOptions;
		private readonly IDataConnectionSupport sourceConnection;
		private readonly IDataConnectionSupport targetConnection;

		public CopyDatabaseItemController(IOptionGroup copyOptions, IDataConnectionSupport sourceConnection, IDataConnectionSupport targetConnection)
		{
			this.copyOptions = (IOptionGroup)copyOptions.Clone();
			this.copyOptions.SetValue("ErrorHandlingMode", ErrorHandlingMode.Skip);
			this.copyOptions.SetValue("ScriptCreateDatabase", true);
			this.sourceConnection = sourceConnection;
			this.targetConnection = targetConnection;
		}

		public Task SyncDatabase(CancellationToken cancellationToken, IProgress<int> progress, IErrorProvider errorProvider, CopyDatabaseItemModel itemModel)
		{
			// If the token is already cancelled, Task.Run never starts the work and the task ends
			// cancelled, so Wait throws an AggregateException.
			return Task.Run(() => DoSyncDatabase(cancellationToken, progress, errorProvider, itemModel), cancellationToken);
		}

		private class ErrorProviderAdapter : Devart.Shell.IErrorProvider
		{
			public readonly IErrorProvider ErrorProvider;
			public readonly CopyDatabaseItemModel ItemModel;

			public ErrorProviderAdapter(IErrorProvider errorProvider, CopyDatabaseItemModel itemModel)
			{
				ErrorProvider = errorProvider;
				ItemModel = itemModel;
			}

			public IError AddError(ErrorCategory category, string message, string document, object data)
			{
				// Forwards the error first, then returns a detached Error with no owning provider
				// and an empty span, since navigation is not supported.
				ErrorProvider.ReportError(ItemModel, category, message);
				return new Error((Devart.Shell.IErrorProvider)null, category, message, document, TextSpan.Empty);
			}

			public bool CanNavigate(IError error)
			{
				return false;
			}

			public void NavigateToError(IError error)
			{
			}

			public void OnRemoveError(IError error)
			{
			}
		}
	}
}
