/*
 * Wraps a schema export job as an asynchronous operation: the supplied action runs as the work,
 * and any failure the export reports cancels the operation. The constructor subscribes to the
 * export's Failed event, and explicit disposal unsubscribes it.
 */
using Devart.Shell.Common.AsyncOperation;
using System;
using System.Runtime.CompilerServices;

namespace SchemaExportJobs
{
	internal class SchemaExportOperation : AsyncOperation, IDisposable
	{
		private Devart.SytaTor.SchemaExport.SchemaExport schemaExport;

		private Action work;

		private bool disposed;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public SchemaExportOperation(Devart.SytaTor.SchemaExport.SchemaExport schemaExport, Action work)
		:base(null, true)
		{
			this.schemaExport = schemaExport;
			this.work = work;
			// The handler stays attached until Dispose() detaches it.
			schemaExport.Failed += OnSchemaExportFailed;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		~SchemaExportOperation()
		{
			this.Dispose(false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void DoWork()
		{
			this.work();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnSchemaExportFailed(object sender, Devart.Shell.AsyncExceptionEventArgs e)
		{
			// Any Failed event cancels this operation, whatever exception details arrive in e.
			base.Cancel();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Dispose(bool disposing)
		{
			if (!disposed)
			{
				// Only explicit disposal detaches the handler; the finalizer passes false and
				// leaves the event untouched.
				if (disposing && this.schemaExport != null)
				{
					this.schemaExport.Failed -= OnSchemaExportFailed;
				}
			}
		}
	}
}
