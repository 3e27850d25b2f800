using System;
using System.Collections.Generic;
using System.Data;
using Devart.Shell;
using Devart.Shell.Common.AsyncOperation;

namespace Devart.SytaTor.Wizards.SqlServer
{
	/// <summary>
	/// Runs queued jobs one by one on a background operation and raises JobExecuted after each one,
	/// whether it succeeded, failed or was skipped.
	/// </summary>
	internal class NamedJobExecutor : AsyncOperation
	{
		private Queue<INamedJob> jobs = new Queue<INamedJob>();

		public NamedJobExecutor()
			: base(null)
		{
		}

		public event EventHandler<EventArgs<INamedJob>> JobExecuted;

		protected override void DoWork()
		{
			INamedJob job;
			while (!CancelRequested && TryGetJob(out job))
			{
				try
				{
					// Jobs that are not Waiting, or whose group has already failed, are skipped,
					// but JobExecuted still fires for them through finally.
					if ((job.State != JobState.Waiting) || ((job.Group != null) && (job.Group.IsFailed)))
						continue;

					var statement = job as INamedStatement;
					if (statement != null)
						ExecuteStatementInternal(statement);

					var action = job as INamedAction;
					if (action != null)
						action.Execute();

					job.State = JobState.Done;
				}
				catch (Exception ex)
				{
					// Marking the group failed makes the remaining jobs of that group skip.
					job.State = JobState.Failed;
					if (job.Group != null)
						job.Group.IsFailed = true;
					OnFailed(new AsyncExceptionEventArgs(this, ex));
				}
				finally
				{
					var args = new Devart.Shell.EventArgs<INamedJob>(job);
					EventUtils.FireSync(this.JobExecuted, this, args);
				}
			}
		}

		private bool TryGetJob(out INamedJob job)
		{
			bool result = false;
			job = null;
			// Jobs can be enqueued from another thread while the loop runs, so both ends of the
			// queue use the same lock.
			lock(jobs)
			{
				if (result = (jobs.Count > 0))
					job = jobs.Dequeue();
			}

			return result;
		}

		private void ExecuteStatementInternal(INamedStatement statement)
		{
			var connectionSupport = statement.ConnectionSupport;
			connectionSupport.Open();
			// The connection stays locked for the whole read and is always unlocked in finally,
			// even when the query or a row read throws.
			var connection = connectionSupport.LockIDbConnection(null);
			try
			{
				var serverInformation = connectionSupport.ServerInformation;

				var command = connectionSupport.CreateCommand(string.Empty);
				command.Connection = connection;
				command.CommandText = statement.GetQuery(serverInformation);
				command.ParameterCheck = true;

				IDataReader reader = null;
				try
				{
					reader = command.ExecuteReader();
					// A cancel stops reading between rows, and the reader is still closed.
					while (reader.Read() && !CancelRequested)
						statement.ReadRow(reader, serverInformation);
				}
				finally
				{
					if (reader != null)
						reader.Close();
					command.Dispose();
				}
			}
			finally
			{
				connectionSupport.UnlockIDbConnection(connection);
			}
		}

		public void ExecuteJob(INamedJob job)
		{
			Guard.ArgumentNotNull(job, "job");

			lock (jobs)
			{
				jobs.Enqueue(job);
				// State is set inside the lock so the worker can't dequeue the job before it is
				// Waiting.
				job.State = JobState.Waiting;

				// The operation is started again only when idle; a running loop picks up the new job
				// on its own, and one that has just found the queue empty starts again in OnDone.
				if (IsDone)
					Start(false);
			}
		}

		protected override void OnDone(AsyncOperationEventArgs e)
		{
			base.OnDone(e);
			// A job queued after the loop found the queue empty, but before the operation was marked
			// done, runs on a new start; the start is decided under the queue's lock, so it happens once.
			lock (jobs)
			{
				if (IsDone && !CancelRequested && jobs.Count > 0)
					Start(false);
			}
		}
	}
}
