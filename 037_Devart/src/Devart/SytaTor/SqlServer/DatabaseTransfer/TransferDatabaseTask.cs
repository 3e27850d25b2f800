/*
 * Copies or moves SQL Server databases from a source server to a target server. Run checks the
 * settings, optionally opens a UTF-8 log file and creates operating system proxies when proxy
 * accounts are given. RunInternal then walks the database list. For each database it builds and
 * creates jobs, detaches the source, runs the jobs that copy or move the files, attaches the files
 * on the target, and on failure reattaches what it detached and clears leftovers. Logins are
 * copied afterwards, and the proxies this run created are removed. All helpers share the Status
 * flags, the counters, progressInfo and logFile. Progress goes out through ExecutionProgress, and
 * each error is put to the ErrorOccured subscriber, whose answer decides whether to go on or
 * abort.
 */
using Devart.SytaTor.SqlServer.AttachDatabase;
using Devart.SytaTor.SqlServer.DatabaseManagement;
using Devart.SytaTor.SqlServer.DetachDatabase;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;

namespace Devart.SytaTor.SqlServer.DatabaseTransfer
{
	/// <summary>
	/// Represents transfer of database. 
	/// </summary>
	internal sealed class TransferDatabaseTask
	{
		/// <summary>
		/// OnExecutionProgress events start with this status. WriteLog leaves out the bracketed
		/// status prefix only when Status equals this exact text.
		/// </summary>
		private const string SucceededStatusMessage = "Succeeded";
		private const string FailedStatusMessage = "Failed";

		/// <summary>
		/// Holds the transfer settings. The task also writes back into it: created proxies and
		/// lazily looked-up database information for each operation are stored here.
		/// </summary>
		private TransferDatabasesInfo info;
		/// <summary>
		/// Recreated at the start of every Run and read by almost every helper, so the helpers work
		/// only once Run has set it.
		/// </summary>
		private ProgressInfo progressInfo;
		/// <summary>
		/// Null means logging is off. It is set to null when opening the log fails, so later writes
		/// are skipped instead of failing again.
		/// </summary>
		private LogFile logFile;

		/// <summary>
		/// Initializes a new instance of the <see cref="TransferDatabaseTask"/> class.
		/// </summary>
		public TransferDatabaseTask(TransferDatabasesInfo info)
		{
			Devart.Guard.ArgumentNotNull(info, "info");
			this.info = info;
		}

		public IEnumerable<DatabaseOperationInfo> Operations
		{
			get { return info.Databases; }
		}

		/// <summary>
		/// Gets a count of errors that occurred during the process of database transferring.
		/// </summary>
		public int ErrorCount
		{
			// Incremented by AppendStatus for every Failed flag. One database can add several
			// errors, for example one per failed job step plus a failed attach.
			get;
			private set;
		}

		public int SuccessCount
		{
			get;
			private set;
		}

		/// <summary>
		/// Flags accumulated with OR over the whole run. After a run it can hold Succeeded and
		/// Failed together when some databases worked and others did not.
		/// </summary>
		public TransferDatabaseTaskStatus Status
		{
			get;
			private set;
		}

		public event EventHandler<TaskExecutionProgressEventArgs> ExecutionProgress;

		/// <summary>
		/// The handler answers by setting UserAction. With no subscriber, OnErrorOccurred returns
		/// Ignore and processing always continues.
		/// </summary>
		public event EventHandler<TaskErrorOccurredEventArgs> ErrorOccured;

		/// <summary>
		/// Runs a task.
		/// </summary>
		public void Run()
		{
			// Both checks run before any state is reset, so a rejected call leaves the previous
			// run's Status and counters untouched.
			if (info.Databases.Count == 0)
			{
				throw new InvalidOperationException(MsSqlSR.DatabaseTransferError_NotSelectedAnyDatabase);
			}
			if (info.ErrorHandling == null)
			{
				throw new InvalidOperationException("No information about error handling.");
			}

			// Reset on every call, so the same instance can be run again with fresh counters.
			Status = TransferDatabaseTaskStatus.NotStarted;
			ErrorCount = 0;
			SuccessCount = 0;

			try
			{
				progressInfo = new ProgressInfo(info);

				// If the log cannot be opened, this counts as a failure and the user is asked. On
				// Cancel the early return still passes through the finally block below, which
				// finds no created proxies and no log.
				if (info.ErrorHandling.WriteReportToLogFile)
				{
					try
					{
						if (string.IsNullOrEmpty(info.ErrorHandling.LogFilePath))
						{
							throw new InvalidOperationException(Shell.WizardSR.WizardFinishPage_NotSpecifiedLogFilePath);
						}

						logFile = new LogFile(info.ErrorHandling.LogFilePath, Encoding.UTF8);
						logFile.Start();
						WriteLogCaption();
					}
					catch (Exception e)
					{
						AppendStatus(TransferDatabaseTaskStatus.Failed);
						logFile = null;
						if (ToAbort(string.Format(MsSqlSR.ErrorOccurredWhileWritingLog, Environment.NewLine, e.Message)))
						{
							return;
						}
					}
				}

				// A proxy is created only when none usable exists and an account is supplied. Only
				// proxies marked Created are removed in the finally block, so pre-existing ones
				// stay.
				bool shouldCreateSourceOSP = info.SourceOperatingSystemProxy == null || !info.SourceOperatingSystemProxy.Exists;
				if (shouldCreateSourceOSP)
				{
					if (info.SourceProxyAccount != null)
					{
						// CreateOperatingSystemProxy rethrows DbException. That exception lands in
						// the DbException catch below, so no database is processed.
						info.SourceOperatingSystemProxy = CreateOperatingSystemProxy(info.SourceOperatingSystemProxy,
							info.SourceProxyAccount, info.SourceConnection, progressInfo.SourceServerName);
					}
				}
				bool shouldCreateTargetOSP = info.TargetOperatingSystemProxy == null || !info.TargetOperatingSystemProxy.Exists;
				if (shouldCreateTargetOSP)
				{
					if (info.TargetProxyAccount != null)
					{
						info.TargetOperatingSystemProxy = CreateOperatingSystemProxy(info.TargetOperatingSystemProxy,
							info.TargetProxyAccount, info.TargetConnection, progressInfo.TargetServerName);
					}
				}

				RunInternal();

				// Succeeded is set by any single successful database, so logins are copied even if
				// other databases failed.
				if ((Status & TransferDatabaseTaskStatus.Succeeded) == TransferDatabaseTaskStatus.Succeeded)
				{
					// Copy logins
					if (info.CopyLoginsMode == CopyLoginsMode.CopyAll || info.CopyLoginsMode == CopyLoginsMode.CopySelected)
					{
						// CopyLogins rethrows DbException, which the catch below turns into a
						// Failed flag.
						CopyLogins();
					}
				}
			}
			catch (TransferDatabaseTaskAbortException)
			{
				// This exception is thrown only after ToAbort has already added CanceledByUser, so
				// only the log line is left to write here.
				if (logFile != null)
				{
					logFile.WriteLine(string.Format("[{0}] {1}", FailedStatusMessage, MsSqlSR.DatabaseTransferError_OperationCanceledByUser));
				}
			}
			catch (DbException)
			{
				// Only DbException is absorbed. Any other exception propagates after the finally
				// block has cleaned up.
				AppendStatus(TransferDatabaseTaskStatus.Failed);
			}
			finally
			{
				// Clears the per-database description and step share before the cleanup events, so
				// proxy removal is not reported under the last database.
				progressInfo.Reset(null);

				if (info.SourceOperatingSystemProxy != null && info.SourceOperatingSystemProxy.Created)
				{
					RemoveOperatingSystemProxy(info.SourceOperatingSystemProxy, info.SourceConnection, progressInfo.SourceServerName);
				}
				if (info.TargetOperatingSystemProxy != null && info.TargetOperatingSystemProxy.Created)
				{
					RemoveOperatingSystemProxy(info.TargetOperatingSystemProxy, info.TargetConnection, progressInfo.TargetServerName);
				}

				// The log is stopped last so that the proxy cleanup events are still written to
				// it.
				if (logFile != null)
				{
					logFile.Stop();
				}
			}
		}

		private void RunInternal()
		{
			// Each database is handled in full, including deletion of its jobs, before the next
			// one starts.
			for (int current = 0; current < info.Databases.Count; current++)
			{
				DatabaseOperationInfo operationInfo = info.Databases[current];
				// Sets the step share and the description for this database. The events raised
				// below use them.
				progressInfo.Reset(operationInfo);

				TransferDatabaseJob sourceJob = null;
				// The per-database steps below start sourceJob when a shared folder is used or the
				// operation is Move, so JobBuilder is relied on to build a source job in those
				// cases.
				if (JobBuilder.NeedBuildSourceJob(info.HasSharedFolder, operationInfo))
				{
					sourceJob = JobBuilder.BuildSourceJob(info, operationInfo);
				}
				TransferDatabaseJob targetJob = JobBuilder.BuildTargetJob(info, operationInfo);

				if (logFile != null)
				{
					WriteLog(operationInfo);
				}

				try
				{
					if (sourceJob != null)
					{
						CreateJob(sourceJob);
						// CreateJob has already recorded Failed. Cancel aborts the whole transfer.
						// Any other answer skips this database, and the finally block still
						// deletes any job that was created.
						if (!sourceJob.Created)
						{
							if (ToAbort(string.Format(MsSqlSR.JonOnServerNotCreated, sourceJob.ServerName)))
							{
								throw new TransferDatabaseTaskAbortException();
							}
							continue;
						}
					}

					CreateJob(targetJob);
					if (!targetJob.Created)
					{
						if (ToAbort(string.Format(MsSqlSR.JonOnServerNotCreated, targetJob.ServerName)))
						{
							throw new TransferDatabaseTaskAbortException();
						}
						continue;
					}

					RunInternal(operationInfo, sourceJob, targetJob);
				}
				finally
				{
					if (sourceJob != null)
					{
						DeleteJob(sourceJob, string.Format(MsSqlSR.DeleteJobOn, progressInfo.SourceServerName));
					}
					DeleteJob(targetJob, string.Format(MsSqlSR.DeleteJobOn, progressInfo.TargetServerName));

					// Advances the overall progress by one database share. With 4 operations the
					// fourth pass reports 4 × 25 = 100.
					FireExecutionProgressEvent(new TaskExecutionProgressEventArgs(progressInfo.TransferDescription)
					{
						TransferProgress = progressInfo.CalculateTransferProgress(),
						OperationDescription = MsSqlSR.Done,
						OperationProgress = progressInfo.OperationProgress
					});
				}
			}
		}

		/// <summary>
		/// Only Cancel stops the transfer: it records CanceledByUser and returns true. Abort and
		/// Ignore both return false, so the caller carries on. Any other value throws
		/// NotSupportedException.
		/// </summary>
		private bool ToAbort(string message)
		{
			switch (OnErrorOccurred(message))
			{
				case ErrorAction.Abort:
				case ErrorAction.Ignore:
					return false;
				case ErrorAction.Cancel:
					AppendStatus(TransferDatabaseTaskStatus.CanceledByUser);
					return true;
				default:
					throw new NotSupportedException("The type of user error action is not supported.");
			}
		}

		/// <summary>
		/// JobException is swallowed after marking the event and the status as failed. Callers must
		/// check job.Created to learn the outcome.
		/// </summary>
		private void CreateJob(TransferDatabaseJob job)
		{
			var eventArgs = new TaskExecutionProgressEventArgs(progressInfo.TransferDescription)
			{
				TransferProgress = progressInfo.TransferProgress,
				OperationDescription = string.Format(MsSqlSR.CreateJobOn, job.ServerName),
				Status = SucceededStatusMessage
			};
			FireExecutionProgressEvent(eventArgs);
			try
			{
				job.Create();
			}
			catch (JobException e)
			{
				AppendStatus(TransferDatabaseTaskStatus.Failed);
				eventArgs.Status = FailedStatusMessage;
				eventArgs.Message = e.Message;
				eventArgs.Exception = e;
			}
			finally
			{
				OnExecutionProgress(eventArgs);
			}
		}

		private void RunInternal(DatabaseOperationInfo operationInfo, TransferDatabaseJob sourceJob, TransferDatabaseJob targetJob)
		{
			// Missing information is fetched lazily and cached in operationInfo, so values
			// supplied up front are used as given.
			if (operationInfo.SourceDatabaseInfo == null)
			{
				operationInfo.SourceDatabaseInfo = DatabaseInfoProvider.GetDatabaseInfoByName(operationInfo.DatabaseName, info.SourceConnection);
			}

			if (operationInfo.TargetDatabaseInfo == null)
			{
				// The target layout is a clone of the source, with every file moved into the
				// target server's data directory under its own name. For example, file Sales.mdf
				// with data directory D:\Data becomes D:\Data\Sales.mdf.
				operationInfo.TargetDatabaseInfo = operationInfo.SourceDatabaseInfo.Clone();
				string dataDirectory = SqlFolderBrowserProvider.GetDataDirectory(info.TargetConnection);
				foreach (DatabaseFileInfo file in operationInfo.TargetDatabaseInfo.Files)
				{
					file.Location = Path.Combine(dataDirectory, file.Name);
				}
			}
			// TargetDatabaseExists is a nullable bool. Null means not yet checked, so the
			// existence query runs only once.
			if (operationInfo.TargetDatabaseExists == null)
			{
				operationInfo.TargetDatabaseExists = DatabaseInfoProvider.AlreadyExists(operationInfo.AttachAs, info.TargetConnection);
			}
			// The existing target database that will be replaced is read here so it can be
			// detached now and reattached if the transfer fails.
			if (operationInfo.TargetDatabaseExists == true && operationInfo.Override && operationInfo.RedefinedDatabaseInfo == null)
			{
				operationInfo.RedefinedDatabaseInfo = DatabaseInfoProvider.GetDatabaseInfoByName(operationInfo.AttachAs, info.TargetConnection);
			}
			foreach (var file in operationInfo.TargetDatabaseInfo.Files)
			{
				DatabaseInfoProvider.CheckFileExist(file, info.TargetConnection);
				// If a target file already exists and overriding is off, the user is asked. Unless
				// they cancel, the transfer proceeds anyway.
				if (file.Status == FileStatus.Exists && !operationInfo.Override)
				{
					if (ToAbort(string.Format(MsSqlSR.DatabaseTransferError_InvalidTargetDatabaseFile, file.Name)))
					{
						throw new TransferDatabaseTaskAbortException();
					}
				}
			}

			// The source is detached with its connections dropped before any files are touched. If
			// the detach fails, the database is skipped as Failed and nothing needs reattaching.
			ActionResult result = DetachDatabase(operationInfo.SourceDatabaseInfo.Name, info.SourceConnection, string.Format(MsSqlSR.DetachFrom, operationInfo.SourceDatabaseInfo.Name, progressInfo.SourceServerName));
			if (!result.Success)
			{
				if (ToAbort(new StringBuilder().AppendFormat(MsSqlSR.NotDetachFromSourceServer, operationInfo.SourceDatabaseInfo.Name, progressInfo.SourceServerName).AppendLine().Append(result.ErrorMessage).ToString()))
				{
					throw new TransferDatabaseTaskAbortException();
				}
				else
				{
					AppendStatus(TransferDatabaseTaskStatus.Failed);
					return;
				}
			}

			// With a shared folder, the source job first copies the files out. On failure, the
			// messages from its copy and clear steps are gathered, and the source is reattached
			// before the user is asked.
			if (info.HasSharedFolder)
			{
				StartJob(sourceJob);
				if (sourceJob.RunStatus != JobRunStatus.Succeeded)
				{
					StringBuilder message = new StringBuilder().AppendFormat(MsSqlSR.JobOnNotCompletedSuccessfully, sourceJob.ServerName);
					GetErrorMessageFormFailedSteps(sourceJob, "COPY DB file", message);
					GetErrorMessageFormFailedSteps(sourceJob, "CLEAR Shared Folder", message);
					ReattachDatabase(operationInfo.SourceDatabaseInfo, info.SourceConnection, progressInfo.SourceServerName, message);
					if (ToAbort(message.ToString()))
					{
						throw new TransferDatabaseTaskAbortException();
					}

					return;
				}
			}

			if (operationInfo.TargetDatabaseExists == true && operationInfo.Override)
			{
				// When overriding, the existing target database is detached. If that fails, the
				// source is reattached and the shared folder is cleared, because no target files
				// have been touched yet.
				result = DetachDatabase(operationInfo.RedefinedDatabaseInfo.Name, info.TargetConnection, string.Format(MsSqlSR.DetachFrom, operationInfo.RedefinedDatabaseInfo.Name, progressInfo.TargetServerName));
				if (!result.Success)
				{
					AppendStatus(TransferDatabaseTaskStatus.Failed);
					StringBuilder message = new StringBuilder().AppendFormat(MsSqlSR.NotDetachFromTargetServer, operationInfo.RedefinedDatabaseInfo.Name, progressInfo.TargetServerName).AppendLine().Append(result.ErrorMessage);
					ReattachDatabase(operationInfo.SourceDatabaseInfo, info.SourceConnection, progressInfo.SourceServerName, message);
					if (info.HasSharedFolder)
					{
						// The step name ends with a step number. StartJob trims it back to its
						// letters to search for failed steps by prefix.
						StartJob(sourceJob, string.Format(@"{0} {1}", "CLEAR Shared Folder", 0), message);
					}
					if (ToAbort(message.ToString()))
					{
						throw new TransferDatabaseTaskAbortException();
					}

					return;
				}
			}
			
			// The target job brings the files to the target. As the failure branch below shows,
			// its steps include renaming the replaced database's files and copying or moving the
			// new ones.
			StartJob(targetJob);
			if (targetJob.RunStatus == JobRunStatus.Succeeded)
			{
				result = AttachDatabase(operationInfo.TargetDatabaseInfo, info.TargetConnection, string.Format(MsSqlSR.AttachTo, operationInfo.AttachAs, progressInfo.TargetServerName), operationInfo.AttachAs);
				if (result.Success)
				{
					// Success is counted before the cleanup steps. Their problems only reach the
					// user as messages, and Cancel then aborts the remaining databases.
					AppendStatus(TransferDatabaseTaskStatus.Succeeded);
					StringBuilder sb = new StringBuilder();
					// A Move deletes the source files through a source job step. A Copy reattaches
					// the source database so it stays usable.
					if (operationInfo.Operation == TransferOperationTypes.Move)
					{
						StartJob(sourceJob, string.Format(@"{0} {1}", "DELETE DB file", 0), sb);
					}
					else
					{
						ReattachDatabase(operationInfo.SourceDatabaseInfo, info.SourceConnection, progressInfo.SourceServerName, sb);
					}
					if (operationInfo.TargetDatabaseExists == true && operationInfo.Override)
					{
						StartJob(targetJob, string.Format(@"{0} {1}", "DELETE Redefined DB file", 0), sb);
					}
					// An empty builder means every cleanup step went through, so the user is not
					// asked.
					if (sb.Length > 0 && ToAbort(sb.ToString()))
					{
						throw new TransferDatabaseTaskAbortException();
					}

					return;
				}
				// Attach failed: both original databases are reattached and the copied files are
				// deleted, so the servers are brought back as they were.
				AppendStatus(TransferDatabaseTaskStatus.Failed);
				StringBuilder message = new StringBuilder().AppendFormat(MsSqlSR.ErrorOccurredWhileAttachingDatabaseOnTargetServer, operationInfo.AttachAs, progressInfo.TargetServerName).AppendLine().Append(result.ErrorMessage);
				ReattachDatabase(operationInfo.SourceDatabaseInfo, info.SourceConnection, progressInfo.SourceServerName, message);
				if (operationInfo.TargetDatabaseExists == true && operationInfo.Override)
				{
					ReattachDatabase(operationInfo.RedefinedDatabaseInfo, info.TargetConnection, progressInfo.TargetServerName, message);
				}
				string deleteFileStep = string.Format(@"{0} {1}", "DELETE DB file", 0);
				// Contains matches the full step name here, unlike the prefix search done in
				// GetErrorMessageFormFailedSteps.
				if (targetJob.Steps.Contains(deleteFileStep))
				{
					StartJob(targetJob, deleteFileStep, message);
				}
				if (ToAbort(message.ToString()))
				{
					throw new TransferDatabaseTaskAbortException();
				}

				return;
			}

			// The target job failed. This failure is counted through the failed steps that
			// GetErrorMessageFormFailedSteps finds, not by a separate AppendStatus.
			StringBuilder failureMessage = new StringBuilder().AppendFormat(MsSqlSR.ErrorOccurredWhileCopyingOrMovingDatabaseFilesToTargetServer, progressInfo.TargetServerName);
			GetErrorMessageFormFailedSteps(targetJob, "RENAME Redefined DB file", failureMessage);
			GetErrorMessageFormFailedSteps(targetJob, info.HasSharedFolder ? "MOVE DB file" : "COPY DB file", failureMessage);
			ReattachDatabase(operationInfo.SourceDatabaseInfo, info.SourceConnection, progressInfo.SourceServerName, failureMessage);
			if (operationInfo.TargetDatabaseExists == true && operationInfo.Override)
			{
				ReattachDatabase(operationInfo.RedefinedDatabaseInfo, info.TargetConnection, progressInfo.TargetServerName, failureMessage);
			}
			if (info.HasSharedFolder)
			{
				StartJob(sourceJob, string.Format(@"{0} {1}", "CLEAR Shared Folder", 0), failureMessage);
			}
			if (ToAbort(failureMessage.ToString()))
			{
				throw new TransferDatabaseTaskAbortException();
			}
		}

		/// <summary>
		/// Generates a login script from the settings and runs it on the target connection. The
		/// progress event is logged and advances the progress counters in every case.
		/// </summary>
		private void CopyLogins()
		{
			TaskExecutionProgressEventArgs e = new TaskExecutionProgressEventArgs(MsSqlSR.CopyingLogins)
			{
				TransferProgress = progressInfo.TransferProgress,
				OperationDescription = string.Format(MsSqlSR.CopyingLoginsFromTo, info.CopyLoginsMode == CopyLoginsMode.CopyAll ? MsSqlSR.All : MsSqlSR.Selected, progressInfo.SourceServerName, progressInfo.TargetServerName),
				Status = SucceededStatusMessage
			};
			FireExecutionProgressEvent(e);

			try
			{
				ExecuteScript(CopyLoginScriptGenerator.GetScript(info), info.TargetConnection);
			}
			catch (DbException ex)
			{
				e.Status = FailedStatusMessage;
				e.Message = @"An error occurred while copying logins.";
				e.Exception = ex;

				// The user's answer is ignored here because the exception is rethrown either way
				// and ends the run in Run's DbException catch.
				OnErrorOccurred(new StringBuilder(MsSqlSR.ErrorOccurredWhileCopyingLogins).AppendLine().Append(ex.Message).ToString());

				throw;
			}
			finally
			{
				e.TransferProgress = progressInfo.CalculateTransferProgress();
				OnExecutionProgress(e);
			}
		}

		private OperatingSystemProxy CreateOperatingSystemProxy(OperatingSystemProxy operatingSystemProxy, ProxyAccountInfo proxyAccountInfo, IDataConnectionSupport connectionSupport, string serverName)
		{
			// Reuses the proxy object already in the settings, which exists as an object but not
			// on the server, or makes a new one.
			if (operatingSystemProxy == null)
			{
				operatingSystemProxy = new OperatingSystemProxy();
			}

			TaskExecutionProgressEventArgs e = new TaskExecutionProgressEventArgs(MsSqlSR.PreparingTransferOperation)
			{
				TransferProgress = progressInfo.TransferProgress,
				OperationDescription = string.Format(MsSqlSR.CreateOperatingSystemProxy, serverName),
				Status = SucceededStatusMessage
			};
			FireExecutionProgressEvent(e);

			try
			{
				operatingSystemProxy.Create(proxyAccountInfo, connectionSupport);
			}
			catch (DbException ex)
			{
				e.Status = FailedStatusMessage;
				e.Message = @"An error occurred while creating operating system proxy.";
				e.Exception = ex;

				OnErrorOccurred(new StringBuilder(MsSqlSR.ErrorOccurredWhileCreatingOperatingSystemProxy).AppendLine().Append(ex.Message).ToString());

				throw;
			}
			finally
			{
				e.TransferProgress = progressInfo.CalculateTransferProgress();
				OnExecutionProgress(e);
			}

			return operatingSystemProxy;
		}

		/// <summary>
		/// Runs from Run's finally block, so a failure is counted and reported but not rethrown.
		/// </summary>
		private void RemoveOperatingSystemProxy(OperatingSystemProxy operatingSystemProxy, IDataConnectionSupport connectionSupport, string serverName)
		{
			TaskExecutionProgressEventArgs e = new TaskExecutionProgressEventArgs(MsSqlSR.CompletionTransferOperation)
			{
				TransferProgress = progressInfo.TransferProgress,
				OperationDescription = string.Format(MsSqlSR.RemoveOperatingSystemProxy, serverName),
				Status = SucceededStatusMessage
			};
			FireExecutionProgressEvent(e);

			try
			{
				operatingSystemProxy.Remove(connectionSupport);
			}
			catch (DbException ex)
			{
				AppendStatus(TransferDatabaseTaskStatus.Failed);
				e.Status = FailedStatusMessage;
				e.Message = @"An error occurred while deleting operating system proxy.";
				e.Exception = ex;

				OnErrorOccurred(new StringBuilder(MsSqlSR.ErrorOccurredWhileDeletingOperatingSystemProxy).AppendLine().Append(ex.Message).ToString());
			}
			finally
			{
				e.TransferProgress = progressInfo.CalculateTransferProgress();
				OnExecutionProgress(e);
			}
		}

		/// <summary>
		/// Returns true through the implicit conversion on success. A DbException becomes a failed
		/// ActionResult carrying the server message. Any other exception propagates after the event
		/// is logged.
		/// </summary>
		private ActionResult DetachDatabase(string databaseName, IDataConnectionSupport connectionSupport, string operationDescription)
		{
			TaskExecutionProgressEventArgs e = new TaskExecutionProgressEventArgs(progressInfo.TransferDescription)
			{
				TransferProgress = progressInfo.TransferProgress,
				OperationProgress = progressInfo.OperationProgress,
				OperationDescription = operationDescription,
				Status = SucceededStatusMessage
			};
			FireExecutionProgressEvent(e);

			try
			{
				DetachDatabaseInfo detachInfo = new DetachDatabaseInfo()
				{
					Name = databaseName,
					DropConnections = true
				};
				DetachDatabaseScriptGenerator detachGenerator = new DetachDatabaseScriptGenerator(detachInfo);
				ExecuteScript(detachGenerator.Generate(connectionSupport.ServerInformation), connectionSupport);
				return true;
			}
			catch (DbException dbException)
			{
				e.Status = FailedStatusMessage;
				e.Message = dbException.Message;
				e.Exception = dbException;
				return new ActionResult(dbException.Message);
			}
			finally
			{
				OnExecutionProgress(e);
			}
		}

		/// <summary>
		/// Attaches the files under their own name, with no attachAs. A failure only adds a warning
		/// to the message, with a newline first when the message already has text.
		/// </summary>
		private void ReattachDatabase(DatabaseFilesInfo filesInfo, IDataConnectionSupport connectionSupport, string serverName, StringBuilder message)
		{
			ActionResult result = AttachDatabase(filesInfo, connectionSupport, string.Format(MsSqlSR.ReattachToServer, filesInfo.Name, serverName));
			if (!result.Success)
			{
				if (message.Length > 0)
				{
					message.AppendLine();
				}

				message.AppendFormat(MsSqlSR.WarningNotReattachedTo, filesInfo.Name, serverName).AppendLine().Append(result.ErrorMessage);
			}
		}

		/// <summary>
		/// Same pattern as DetachDatabase. attachAs is passed on to the script generator so the
		/// target can receive a different name than the source.
		/// </summary>
		private ActionResult AttachDatabase(DatabaseFilesInfo filesInfo, IDataConnectionSupport connectionSupport, string operationDescription, string attachAs = null)
		{
			TaskExecutionProgressEventArgs e = new TaskExecutionProgressEventArgs(progressInfo.TransferDescription)
			{
				TransferProgress = progressInfo.TransferProgress,
				OperationProgress = progressInfo.OperationProgress,
				OperationDescription = operationDescription,
				Status = SucceededStatusMessage
			};
			FireExecutionProgressEvent(e);

			try
			{
				AttachDatabaseScriptGenerator generator = new AttachDatabaseScriptGenerator(filesInfo, attachAs);
				ExecuteScript(generator.Generate(connectionSupport.ServerInformation), connectionSupport);
				return true;
			}
			catch (DbException dbException)
			{
				e.Status = FailedStatusMessage;
				e.Message = dbException.Message;
				e.Exception = dbException;
				return new ActionResult(dbException.Message);
			}
			finally
			{
				OnExecutionProgress(e);
			}
		}

		/// <summary>
		/// Opens the connection, takes an exclusive lock on the underlying connection, and runs the
		/// text as a script. The lock is released in finally even when execution throws. The
		/// connection is left open.
		/// </summary>
		private void ExecuteScript(string text, IDataConnectionSupport connectionSupport)
		{
			connectionSupport.Open();
			Data.IDbConnectionExtension connectionExtension = null;
			try
			{
				connectionExtension = connectionSupport.LockIDbConnection();
				IDbScript script = connectionSupport.CreateScript(string.Empty);
				script.ScriptText = text;
				script.Connection = connectionExtension;
				script.Execute();
				return;
			}
			finally
			{
				if (connectionExtension != null)
				{
					connectionSupport.UnlockIDbConnection(connectionExtension);
				}
			}
		}

		private void DeleteJob(TransferDatabaseJob job, string operationName)
		{
			// Jobs that were never created are skipped, which lets the loop's finally block call
			// this for every job.
			if (!job.Created)
			{
				return;
			}

			TaskExecutionProgressEventArgs e = new TaskExecutionProgressEventArgs(progressInfo.TransferDescription)
			{
				TransferProgress = progressInfo.TransferProgress,
				OperationProgress = progressInfo.OperationProgress,
				OperationDescription = operationName,
				Status = SucceededStatusMessage
			};
			FireExecutionProgressEvent(e);
			
			// Removes the handler that StartJob(job) attached, so progress reports stop before the
			// job is deleted.
			job.ExecutionProgress -= new EventHandler<JobExecutionProgressEventArgs>(Job_ExecutionProgress);

			try
			{
				job.Delete();
			}
			catch (DbException dbException)
			{
				AppendStatus(TransferDatabaseTaskStatus.Failed);
				e.Status = FailedStatusMessage;
				e.Message = string.Format("An error occurred while deleting the job '{0}'.", job.Name);
				e.Exception = dbException;

				// Builds the message as the error text, a space, the job name in single quotes, a
				// newline, and then the server message.
				OnErrorOccurred(
					new StringBuilder(MsSqlSR.ErrorOccurredWhileDeletingJob).Append(' ').Append('\'').Append(job.Name).Append('\'').AppendLine().Append(dbException.Message).ToString());
			}
			finally
			{
				OnExecutionProgress(e);
			}
		}

		/// <summary>
		/// Turns job progress into task progress. A start is raised without logging, a failed start
		/// is logged, a finished job (no current step) is raised without logging, and each step
		/// report is logged and advances operation progress.
		/// </summary>
		private void Job_ExecutionProgress(object sender, JobExecutionProgressEventArgs e)
		{
			TaskExecutionProgressEventArgs eventArgs = new TaskExecutionProgressEventArgs(progressInfo.TransferDescription)
			{
				TransferProgress = progressInfo.TransferProgress,
				OperationProgress = progressInfo.OperationProgress
			};

			if (e.RunStatus == JobRunStatus.Started || e.RunStatus == JobRunStatus.StartFailed)
			{
				TransferDatabaseJob job = (TransferDatabaseJob)sender;
				JobStep jobStep = e.CurrentStep;
				eventArgs.OperationDescription = jobStep == null ? string.Format(MsSqlSR.JobRunning, job.ServerName) : jobStep.Description;
				// Maps Started to Succeeded and StartFailed to Failed, so the status text matches
				// the values used elsewhere.
				eventArgs.Status = JobRunStatus.Started == e.RunStatus ? JobRunStatus.Succeeded.ToString() : JobRunStatus.Failed.ToString();
				eventArgs.Message = job.HistoryMessage;
				eventArgs.Exception = e.Exception;

				if (e.RunStatus == JobRunStatus.Started)
				{
					FireExecutionProgressEvent(eventArgs);
				}
				else
				{
					OnExecutionProgress(eventArgs);
				}
			}
			else if (e.CurrentStep == null)
			{
				TransferDatabaseJob job = (TransferDatabaseJob)sender;
				eventArgs.OperationDescription = string.Format(MsSqlSR.JobFinished, job.ServerName);
				eventArgs.Status = e.RunStatus.ToString();
				eventArgs.Message = job.HistoryMessage;
				eventArgs.Exception = e.Exception;
				FireExecutionProgressEvent(eventArgs);
			}
			else
			{
				JobStep jobStep = e.CurrentStep;
				eventArgs.OperationDescription = jobStep.Description;
				eventArgs.Status = jobStep.Status.ToString();
				eventArgs.Message = jobStep.HistoryMessage;
				// A step's own exception wins over the job-level one.
				eventArgs.Exception = jobStep.Exception ?? e.Exception;

				OnExecutionProgress(eventArgs);
			}
		}

		/// <summary>
		/// Each call counts as one step of the current database: it writes the log, advances
		/// operation progress by one step share, and refreshes overall progress before raising the
		/// event.
		/// </summary>
		private void OnExecutionProgress(TaskExecutionProgressEventArgs e)
		{
			if (logFile != null)
			{
				WriteLog(e);
			}
			e.OperationProgress = progressInfo.CalculateOperationProgress();
			e.TransferProgress = progressInfo.TransferProgress;
			FireExecutionProgressEvent(e);
		}

		/// <summary>
		/// Returns whatever UserAction the handler left on the arguments.
		/// </summary>
		private ErrorAction OnErrorOccurred(string message)
		{
			if (ErrorOccured == null)
			{
				return ErrorAction.Ignore;
			}

			TaskErrorOccurredEventArgs e = new TaskErrorOccurredEventArgs(message);
			ErrorOccured(this, e);
			return e.UserAction;
		}

		/// <summary>
		/// Subscribes before starting the whole job (null step). RunInternal reads RunStatus as
		/// soon as this returns.
		/// </summary>
		private void StartJob(TransferDatabaseJob job)
		{
			FireExecutionProgressEvent(new TaskExecutionProgressEventArgs(progressInfo.TransferDescription)
			{
				TransferProgress = progressInfo.TransferProgress,
				OperationProgress = progressInfo.OperationProgress,
				OperationDescription = string.Format(MsSqlSR.JobStarting, job.ServerName)
			});

			job.ExecutionProgress += new EventHandler<JobExecutionProgressEventArgs>(Job_ExecutionProgress);
			job.Start(null);
		}

		/// <summary>
		/// Starts the job at the given step without subscribing, so its step events are not
		/// reported. Failures are collected into the message instead.
		/// </summary>
		private void StartJob(TransferDatabaseJob job, string step, StringBuilder message)
		{
			FireExecutionProgressEvent(new TaskExecutionProgressEventArgs(progressInfo.TransferDescription)
			{
				TransferProgress = progressInfo.TransferProgress,
				OperationProgress = progressInfo.OperationProgress,
				OperationDescription = string.Format(MsSqlSR.JobStarting, job.ServerName)
			});

			job.Start(step);

			string stepName = null;
			// Trims trailing non-letters to get the step name prefix. For example, "DELETE DB file
			// 0" becomes "DELETE DB file".
			for (int i = step.Length - 1; i >= 0; i--)
			{
				if (Char.IsLetter(step[i]))
				{
					stepName = step.Substring(0, i + 1);
					break;
				}
			}

			GetErrorMessageFormFailedSteps(job, stepName, message);
		}

		private void GetErrorMessageFormFailedSteps(TransferDatabaseJob job, string stepName, StringBuilder message)
		{
			// Ordinal prefix match, so "COPY DB file" matches numbered steps such as "COPY DB file
			// 0" and "COPY DB file 1".
			IEnumerable<JobStep> steps = job.Steps.Where((s) => s.Name.StartsWith(stepName, StringComparison.Ordinal));
			foreach (JobStep step in steps)
			{
				// Steps with Unknown or Succeeded status are passed over. Every other step adds a
				// Failed flag, so each failed step raises ErrorCount by one.
				if (step.Status != JobStepStatus.Unknown && step.Status != JobStepStatus.Succeeded)
				{
					AppendStatus(TransferDatabaseTaskStatus.Failed);

					if (message.Length > 0)
					{
						message.AppendLine();
					}
					message.Append(step.Description).Append(' ').Append(MsSqlSR.FailedDot);
					if (!string.IsNullOrEmpty(step.HistoryMessage))
					{
						message.AppendLine().Append(step.HistoryMessage);
					}
				}
			}
		}

		/// <summary>
		/// Every write error is swallowed, so logging can never interrupt the transfer.
		/// </summary>
		private void WriteLog(string text)
		{
			try
			{
				logFile.Write(text);
			}
			catch (Exception)
			{
			}
		}

		private void WriteLogCaption()
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendLine()
				.Append('-', 30).Append(" Transfer settings ").Append('-', 30).AppendLine()
				.Append(@"Shared folder: ").Append(info.HasSharedFolder ? info.SharedFolder : @"'N/A'");

			// Without a proxy account, the log names the existing proxy, or Default when none
			// exists. With an account, it shows the account's user name.
			if (info.SourceProxyAccount == null)
			{
				sb.AppendLine().Append(@"Operating System Proxy on ").Append(progressInfo.SourceServerName).Append(' ').Append(':').Append(' ');
				if (info.SourceOperatingSystemProxy != null && info.SourceOperatingSystemProxy.Exists)
				{
					sb.Append(info.SourceOperatingSystemProxy.Name);
				}
				else
				{
					sb.Append("Default");
				}
			}
			else
			{
				sb.AppendLine().Append(@"Widnows user name for source job: ").Append(info.SourceProxyAccount.UserName);
			}

			if (info.TargetProxyAccount == null)
			{
				sb.AppendLine().Append(@"Operating System Proxy on ").Append(progressInfo.TargetServerName).Append(' ').Append(':').Append(' ');
				if (info.TargetOperatingSystemProxy != null && info.TargetOperatingSystemProxy.Exists)
				{
					sb.Append(info.TargetOperatingSystemProxy.Name);
				}
				else
				{
					sb.Append("Default");
				}
			}
			else
			{
				sb.AppendLine().Append(@"Widnows user name for target job: ").Append(info.TargetProxyAccount.UserName);
			}

			if (info.CopyLoginsMode == CopyLoginsMode.CopyAll || info.CopyLoginsMode == CopyLoginsMode.CopySelected)
			{
				sb.AppendLine()
					.Append(@"Copy logins: ").Append(info.CopyLoginsMode == CopyLoginsMode.CopyAll ? @"All" : @"Selected");
			}

			// The 79-dash line closes the settings block opened by the 30-dash caption line.
			sb.AppendLine().Append('-', 79).AppendLine();

			WriteLog(sb.ToString());
		}

		private void WriteLog(DatabaseOperationInfo operationInfo)
		{
			StringBuilder sb = new StringBuilder().AppendLine().AppendLine()
				.Append('-', 2).Append(' ')
				.Append(operationInfo.Operation.ToString())
				.Append(' ')
				.Append('[').Append(operationInfo.DatabaseName).Append(']')
				.Append(@" database on ").Append(progressInfo.SourceServerName).Append(@" to ").Append(progressInfo.TargetServerName).Append(@" as [").Append(operationInfo.AttachAs).Append(']');
			// TargetDatabaseExists is only known here if it was supplied before the run. Otherwise
			// it is filled in later by the per-database steps, so this line appears only when it
			// is already true.
			if (operationInfo.TargetDatabaseExists == true)
			{
				sb.AppendLine().Append('-', 2).Append(' ').Append('[').Append(operationInfo.AttachAs).Append(']').Append(@" database already exist on target server");
			}
			sb.AppendLine().Append(@"-- Override option is '").Append(operationInfo.Override ? @"enabled" : @"disabled").Append('\'').AppendLine().AppendLine();
			WriteLog(sb.ToString());
		}

		private void WriteLog(TaskExecutionProgressEventArgs e)
		{
			StringBuilder sb = new StringBuilder().AppendLine();
			// Successful events are logged with no prefix. Other statuses are written upper-cased
			// in brackets before the description.
			if (!string.Equals(e.Status, SucceededStatusMessage, StringComparison.Ordinal))
			{
				sb.Append('[').Append(e.Status.ToUpper()).Append(']').Append(' ');
			}
			sb.Append(e.OperationDescription);
			if (!string.IsNullOrEmpty(e.Message))
			{
				sb.AppendLine().Append(@"Message = ").Append(e.Message);
			}
			if (e.Exception != null)
			{
				// Writes the whole inner-exception chain, each inner message between a start
				// marker and an end marker.
				Exception exception = e.Exception;
				sb.AppendLine().Append(exception.Message);
				exception = exception.InnerException;
				while (exception != null)
				{
					sb.AppendLine().Append(@"---> ").AppendLine(exception.Message).Append(@"--- End of inner exception message ---");
					exception = exception.InnerException;
				}
			}
			sb.AppendLine();
			WriteLog(sb.ToString());
		}

		/// <summary>
		/// Raises the event as is, without logging or advancing progress. StartJob and the
		/// start-of-operation events use it for reports that should not count as steps.
		/// </summary>
		private void FireExecutionProgressEvent(TaskExecutionProgressEventArgs e)
		{
			if (ExecutionProgress != null)
			{
				ExecutionProgress(this, e);
			}
		}

		/// <summary>
		/// Both counters can rise in one call if the flags are combined. CanceledByUser alone only
		/// sets its flag in Status.
		/// </summary>
		private void AppendStatus(TransferDatabaseTaskStatus status)
		{
			if ((status & TransferDatabaseTaskStatus.Failed) == TransferDatabaseTaskStatus.Failed)
			{
				ErrorCount++;
			}
			if ((status & TransferDatabaseTaskStatus.Succeeded) == TransferDatabaseTaskStatus.Succeeded)
			{
				SuccessCount++;
			}
			Status = Status | status;
		}

		#region Class ProgressInfo

		/// <summary>
		/// Tracks two levels: the overall share across all operations, and the share within the
		/// current database based on its estimated step count.
		/// </summary>
		private class ProgressInfo
		{
			int transferProgress;
			int operationProgress;
			double operationAsPercent;
			double stepAsPercent;

			DatabaseOperationInfo operationInfo;
			bool hasSharedFolder;

			public ProgressInfo(TransferDatabasesInfo info)
			{
				// The server names shown in messages are taken from the Data Source entry of each
				// connection string.
				Devart.Data.SqlServer.SqlConnectionStringBuilder strBuilder = new Devart.Data.SqlServer.SqlConnectionStringBuilder(info.SourceConnection.ConnectionString);
				SourceServerName = strBuilder.DataSource;
				strBuilder = new Devart.Data.SqlServer.SqlConnectionStringBuilder(info.TargetConnection.ConnectionString);
				transferProgress = 0;
				TargetServerName = strBuilder.DataSource;
				// The share of one operation. For example, 4 operations give 25.0 per operation.
				operationAsPercent = 100.0 / info.GetNumberOfOperations();
				hasSharedFolder = info.HasSharedFolder;
			}

			public int TransferProgress
			{
				get;
				private set;
			}

			public string TransferDescription
			{
				get;
				private set;
			}

			public int OperationProgress
			{
				get;
				private set;
			}

			public string SourceServerName
			{
				get;
				private set;
			}

			public string TargetServerName
			{
				get;
				private set;
			}

			public void Reset(DatabaseOperationInfo operationInfo)
			{
				if (operationInfo == null)
				{
					stepAsPercent = 0;
					operationProgress = 0;
					TransferDescription = null;
				}
				else
				{
					// The share of one step. For example, an estimate of 8 steps gives 12.5 per
					// step.
					stepAsPercent = 100.0 / operationInfo.CalculateApproximateNumberOfSteps(hasSharedFolder);
					operationProgress = 0;
					TransferDescription = string.Format(
						operationInfo.Operation == TransferOperationTypes.Move
							? MsSqlSR.MoveDatabaseOnToAs
							: MsSqlSR.CopyDatabaseOnToAs,
						operationInfo.DatabaseName, SourceServerName, TargetServerName, operationInfo.AttachAs);
				}
			}

			/// <summary>
			/// Called once per completed operation. With a share of 25, the third call gives 3 × 25
			/// = 75.
			/// </summary>
			public int CalculateTransferProgress()
			{
				transferProgress++;
				TransferProgress = Convert.ToInt32(transferProgress * operationAsPercent);

				return TransferProgress;
			}

			public int CalculateOperationProgress()
			{
				operationProgress++;
				OperationProgress = Convert.ToInt32(operationProgress * stepAsPercent);
				// Overall progress is the completed operations plus the current database's
				// fraction of one share. With a step share of 12.5 and a database share of 25, the
				// third call gives OperationProgress = Convert.ToInt32(37.5) = 38. After one
				// finished database, TransferProgress = 25 + Convert.ToInt32(9.5) = 25 + 10 = 35,
				// since Convert rounds halves to even.
				TransferProgress = Convert.ToInt32(transferProgress * operationAsPercent) + Convert.ToInt32(operationAsPercent * OperationProgress / 100.0);

				return OperationProgress;
			}
		}

		#endregion

		#region Class ActionResult

		/// <summary>
		/// The implicit conversions let the attach and detach helpers return true directly and let
		/// callers test a result as a bool.
		/// </summary>
		private class ActionResult
		{
			public ActionResult(Boolean success)
			{
				Success = success;
			}

			public ActionResult(string errorMessage)
			{
				// A failed result must carry a non-empty message, which ReattachDatabase and the
				// ToAbort prompts append.
				Devart.Guard.ArgumentNotNullOrEmpty(errorMessage, "errorMessage");
				Success = false;
				ErrorMessage = errorMessage;
			}

			#region Properties
			
			public Boolean Success
			{
				get;
				private set;
			}

			public String ErrorMessage
			{
				get;
				private set;
			}
			
			#endregion
			
			public static implicit operator ActionResult(Boolean success)
			{
				return new ActionResult(success);
			}

			public static implicit operator Boolean(ActionResult result)
			{
				// Converting a null result throws rather than being read as false.
				if (result == null)
					throw new ArgumentNullException();

				return result.Success;
			}
		}
		#endregion
	}
}
