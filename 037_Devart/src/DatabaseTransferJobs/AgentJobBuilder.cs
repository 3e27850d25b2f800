/*
 * Builds SQL Server Agent jobs that transfer database files between servers as chains of CmdExec
 * steps running Windows shell commands (DEL, RD, COPY, XCOPY, MOVE, RENAME). CreateSourceJob runs
 * on the source connection: it copies files into a shared folder and/or deletes the originals.
 * CreateTargetJob runs on the target connection; when an existing database is overridden, it first
 * renames that database's files aside, then copies or moves the new files in. Step success and
 * failure actions are wired so that a failure jumps into cleanup steps, which undo earlier work in
 * reverse order. One StringBuilder is reused for every command and is emptied after each step.
 * AgentJobStep holds one step and its links, and JobStepEventArgs reports a step together with an
 * optional database error.
 */
using System;
using Devart;
using System.IO;
using System.Linq;
using System.Text;
using System.Data.Common;
using System.Diagnostics;
using System.ComponentModel;
using System.Collections.Generic;
using Devart.SytaTor.SqlServer.DatabaseTransfer;

namespace DatabaseTransferJobs
{
	internal class AgentJobBuilder
	{
		/// <summary>
		/// True when the source server has work to do: a Move needs its originals deleted, and a
		/// shared folder needs files copied into it. CreateSourceJob refuses to build a job when
		/// this is false.
		/// </summary>
		public static bool HasSourceSteps(bool useSharedFolder, DatabaseOperationInfo operationInfo)
		{
			global::Devart.Guard.ArgumentNotNull<DatabaseOperationInfo>(operationInfo, "operationInfo");
			return operationInfo.Operation == TransferOperation.Move || useSharedFolder;
		}

		/// <exception cref="T:Devart.SytaTor.SqlServer.DatabaseTransfer.JobException">No database files to transfer.</exception>
		/// <exception cref="T:System.InvalidOperationException">The job with these settings will not contain steps to execute.</exception>
		public static AgentJob CreateSourceJob(DatabaseTransferInfo transferInfo, DatabaseOperationInfo operationInfo)
		{
			global::Devart.Guard.ArgumentNotNull<DatabaseTransferInfo>(transferInfo, "transferInfo");
			global::Devart.Guard.ArgumentNotNull<DatabaseOperationInfo>(operationInfo, "operationInfo");

			if (!AgentJobBuilder.HasSourceSteps(transferInfo.UseSharedFolder, operationInfo))
			{
				throw new InvalidOperationException("The job with these settings will not contain steps to execute.");
			}

			// Requiring at least one file keeps the step list non-empty, which the Last() calls
			// below rely on.
			if (operationInfo.SourceDatabaseInfo == null || operationInfo.SourceDatabaseInfo.Files.Count == 0)
			{
				throw new global::Devart.SytaTor.SqlServer.DatabaseTransfer.JobException("No database files to transfer.");
			}

			AgentJob job = new AgentJob(transferInfo.SourceConnection);

			string name = null;
			// Every step gets the proxy name only when the proxy exists and is enabled; otherwise
			// each step carries null.
			AgentProxy proxy = transferInfo.SourceProxy;
			if (proxy != null && proxy.IsEnabled)
			{
				name = proxy.Name;
			}

			StringBuilder stringBuilder = new StringBuilder();
			IList<global::Devart.SytaTor.SqlServer.DatabaseManagement.DatabaseFileInfo> files = operationInfo.SourceDatabaseInfo.Files;

			// The verb is held in a variable because it switches to COPY and back to DEL between
			// the loops. Entries of type Mod use directory commands instead (RD /s /q, XCOPY /E
			// /I).
			string sql = "DEL";

			if (transferInfo.UseSharedFolder)
			{
				int num = 0;
				// Clear steps are added in reverse file order, so 'CLEAR Shared Folder 0' removes
				// the last file. For files A, B, C the list becomes [clear C, clear B, clear A]. A
				// failed copy of file j later enters this chain at file j and then clears every
				// earlier file.
				for (int i = (files.Count - 1); i >= 0; i--)
				{
					global::Devart.SytaTor.SqlServer.DatabaseManagement.DatabaseFileInfo databaseFileInfo = files[i];
					if (databaseFileInfo.Type == global::Devart.SytaTor.SqlServer.DatabaseManagement.DatabaseFileTypes.Mod)
					{
						stringBuilder.Append("RD /s /q");
					}
					else
					{
						stringBuilder.Append(sql);
					}

					// The shared-folder path is SharedFolder combined with the file's Name, which
					// is where the copy loop below puts the file.
					stringBuilder.Append(' ').Append('\"').Append(Path.Combine(transferInfo.SharedFolder, databaseFileInfo.Name)).Append('\"');
					AgentJobStepCollection steps = job.Steps;
					AgentJobStep clearStep = new AgentJobStep(JobStepTypes.CmdExec)
					{
						Name = string.Format("{0} {1}", "CLEAR Shared Folder", num++)
					};
					clearStep.Description = string.Format(global::Devart.SytaTor.SqlServer.MsSqlSR.DeleteFileFormSharedFolder, databaseFileInfo.Name, transferInfo.SharedFolder);
					clearStep.Command = stringBuilder.ToString();
					clearStep.OnSuccessAction = JobStepAction.GoToNextStep;
					clearStep.OnFailAction = JobStepAction.GoToNextStep;
					clearStep.ProxyName = name;
					steps.Add(clearStep);
					// Each step empties the builder after reading it. Skipping the reset would
					// prefix the next command with this one.
					stringBuilder.Length = 0;
				}

				// Clear steps are reached only through a failed copy, because the last copy quits
				// with success. The last clear therefore ends the job as failed either way.
				AgentJobStep lastClearStep = job.Steps.Last();
				lastClearStep.OnSuccessAction = JobStepAction.QuitWithFailure;
				lastClearStep.OnFailAction = JobStepAction.QuitWithFailure;
				sql = "COPY";
				// Copies run in forward file order and each one is inserted at position j, so all
				// of them end up ahead of the clear steps. For three files the list is [copy 0,
				// copy 1, copy 2, clear 2, clear 1, clear 0].
				for (int j = 0; j < files.Count; j++)
				{
					global::Devart.SytaTor.SqlServer.DatabaseManagement.DatabaseFileInfo databaseFileInfo2 = files[j];
					if (databaseFileInfo2.Type == global::Devart.SytaTor.SqlServer.DatabaseManagement.DatabaseFileTypes.Mod)
					{
						// A Mod entry is copied with XCOPY /E /I into a folder of the same name
						// under the shared folder. Other files are copied with COPY into the
						// shared folder itself.
						stringBuilder.Append("XCOPY").Append(' ').Append('\"').Append(files[j].Location).Append('\"').Append(' ').Append('\"').Append(Path.Combine(transferInfo.SharedFolder, databaseFileInfo2.Name)).Append('\"').Append(" /E /I");
					}
					else
					{
						stringBuilder.Append(sql).Append(' ').Append('\"').Append(files[j].Location).Append('\"').Append(' ').Append('\"').Append(transferInfo.SharedFolder).Append('\"');
					}

					AgentJobStepCollection steps2 = job.Steps;
					int index = j;
					AgentJobStep copyStep = new AgentJobStep(JobStepTypes.CmdExec)
					{
						Name = string.Format("{0} {1}", "COPY DB file", j)
					};
					copyStep.Description = string.Format(global::Devart.SytaTor.SqlServer.MsSqlSR.CopyDatabaseFileToSharedFolder, databaseFileInfo2.Location, transferInfo.SharedFolder);
					copyStep.Command = stringBuilder.ToString();
					copyStep.OnSuccessAction = JobStepAction.GoToNextStep;
					copyStep.OnFailAction = JobStepAction.GoToStep;
					// Count here is files.Count + j, so the argument equals files.Count - 1 for
					// every j. Read as a zero-based position, that slot holds the clear step for
					// file j, because one more copy step sits ahead of the clears each round. With
					// 3 files, position 2 is the clear of file 0 when j is 0 and the clear of file
					// 1 when j is 1.
					copyStep.OnFailStep = job.Steps.GetStep(job.Steps.Count - (j + 1));
					copyStep.ProxyName = name;
					steps2.Insert(index, copyStep);
					stringBuilder.Length = 0;
				}

				// Only the last copy step stops the job with success, so a fully successful copy
				// never runs the clear steps.
				job.Steps.Last((AgentJobStep s) => s.Name.StartsWith("COPY DB file", StringComparison.Ordinal)).OnSuccessAction = JobStepAction.QuitWithSuccess;
			}

			// For a Move, the original files are deleted by steps appended at the end of the list,
			// one per file in forward order. A failed delete still moves on to the next one.
			if (operationInfo.Operation == TransferOperation.Move)
			{
				stringBuilder.Length = 0;
				sql = "DEL";
				for (int k = 0; k < files.Count; k++)
				{
					global::Devart.SytaTor.SqlServer.DatabaseManagement.DatabaseFileInfo databaseFileInfo3 = files[k];
					if (databaseFileInfo3.Type == global::Devart.SytaTor.SqlServer.DatabaseManagement.DatabaseFileTypes.Mod)
					{
						stringBuilder.Append("RD /s /q");
					}
					else
					{
						stringBuilder.Append(sql);
					}

					stringBuilder.Append(' ').Append('\"').Append(databaseFileInfo3.Location).Append('\"');
					AgentJobStepCollection steps3 = job.Steps;
					AgentJobStep deleteStep = new AgentJobStep(JobStepTypes.CmdExec)
					{
						Name = string.Format("{0} {1}", "DELETE DB file", k)
					};
					deleteStep.Description = string.Format(global::Devart.SytaTor.SqlServer.MsSqlSR.DeleteDatabaseFile, databaseFileInfo3.Location);
					deleteStep.Command = stringBuilder.ToString();
					deleteStep.OnSuccessAction = JobStepAction.GoToNextStep;
					deleteStep.OnFailAction = JobStepAction.GoToNextStep;
					deleteStep.ProxyName = name;
					steps3.Add(deleteStep);
					stringBuilder.Length = 0;
				}

				// The final delete decides the job outcome: success if it worked, failure if not.
				AgentJobStep lastDeleteStep = job.Steps.Last();
				lastDeleteStep.OnSuccessAction = JobStepAction.QuitWithSuccess;
				lastDeleteStep.OnFailAction = JobStepAction.QuitWithFailure;
			}

			return job;
		}

		/// <exception cref="T:Devart.SytaTor.SqlServer.DatabaseTransfer.JobException">No database files to transfer.</exception>
		/// <exception cref="T:System.InvalidOperationException">Database already exist on target server, choose override option.</exception>
		public static AgentJob CreateTargetJob(DatabaseTransferInfo transferInfo, DatabaseOperationInfo operationInfo)
		{
			global::Devart.Guard.ArgumentNotNull<DatabaseTransferInfo>(transferInfo, "transferInfo");
			global::Devart.Guard.ArgumentNotNull<DatabaseOperationInfo>(operationInfo, "operationInfo");

			if (operationInfo.SourceDatabaseInfo == null || operationInfo.SourceDatabaseInfo.Files.Count == 0)
			{
				throw new global::Devart.SytaTor.SqlServer.DatabaseTransfer.JobException("No database files to transfer.");
			}

			if (operationInfo.TargetDatabaseInfo == null || operationInfo.TargetDatabaseInfo.Files.Count == 0)
			{
				throw new global::Devart.SytaTor.SqlServer.DatabaseTransfer.JobException("No info about target database files.");
			}

			// TargetDatabaseExists must be known. A null value is rejected because without it the
			// job cannot decide whether an override is needed.
			bool? flag = operationInfo.TargetDatabaseExists;
			if (!flag.HasValue)
			{
				throw new InvalidOperationException("Not information about existing target database.");
			}

			flag = operationInfo.TargetDatabaseExists;
			// An existing target database is replaced only when Override is set. In that case
			// RedefinedDatabaseInfo must also be present, because its files are renamed aside and
			// deleted.
			if (flag.GetValueOrDefault() && flag.HasValue && !operationInfo.Override)
			{
				throw new InvalidOperationException("Database already exist on target server, choose override option.");
			}

			flag = operationInfo.TargetDatabaseExists;
			if (flag.GetValueOrDefault() && flag.HasValue && operationInfo.RedefinedDatabaseInfo == null)
			{
				throw new InvalidOperationException("No data about redefined database.");
			}

			AgentJob job = new AgentJob(transferInfo.TargetConnection);

			StringBuilder sb = new StringBuilder();
			// This proxy name is passed to each step as the macro argument. It is null when the
			// target proxy is missing or disabled.
			string arg = null;
			AgentProxy proxy = transferInfo.TargetProxy;
			if (proxy != null && proxy.IsEnabled)
			{
				arg = proxy.Name;
			}

			flag = operationInfo.TargetDatabaseExists;
			if (flag.GetValueOrDefault() && flag.HasValue && operationInfo.Override)
			{
				// Both lists are built before either is added, so their steps can be cross-linked
				// below. They share the one StringBuilder, which each builder leaves empty.
				List<AgentJobStep> second = AgentJobBuilder.CreateRedefinedDatabaseSteps(operationInfo, transferInfo.TargetConnection.ServerInformation, sb, arg, job.ServerName);
				List<AgentJobStep> list = AgentJobBuilder.CreateTransferSteps(transferInfo, operationInfo, sb, arg, job.ServerName);

				// A rename step exists only when some target file location matched a file of the
				// redefined database. Without one, no files are set aside, so the transfer steps
				// come first and the redefined deletes follow.
				AgentJobStep renameStep = Enumerable.LastOrDefault<AgentJobStep>(second, (AgentJobStep s) => s.Name.StartsWith("RENAME Redefined DB file", StringComparison.Ordinal));
				if (renameStep == null)
				{
					for (int j = 0; j < list.Count; j++)
					{
						job.Steps.Add(list[j]);
					}

					for (int k = 0; k < second.Count; k++)
					{
						job.Steps.Add(second[k]);
					}
				}
				else
				{
					for (int i = 0; i < second.Count; i++)
					{
						job.Steps.Add(second[i]);
					}

					// With renames the order is [renames, restores, redefined deletes, transfer
					// steps]. The last rename jumps straight to the first transfer step, skipping
					// the restores and deletes.
					renameStep.OnSuccessAction = JobStepAction.GoToStep;
					renameStep.OnSuccessStep = list.First<AgentJobStep>();
					for (int l = 0; l < list.Count; l++)
					{
						job.Steps.Add(list[l]);
					}

					// FindLast picks the final cleanup delete of the transfer list, the one for
					// file 0. Pointing it at the first restore makes a failed transfer end by
					// renaming the set-aside files back, and the last restore then quits with
					// failure.
					AgentJobStep deleteStep = list.FindLast((AgentJobStep s) => s.Name.StartsWith("DELETE DB file", StringComparison.Ordinal));
					AgentJobStep restoreStep = second.First((AgentJobStep s) => s.Name.StartsWith("RESTORE Redefined DB file", StringComparison.Ordinal));
					deleteStep.OnSuccessAction = JobStepAction.GoToStep;
					deleteStep.OnFailAction = JobStepAction.GoToStep;
					AgentJobStep nextStep;
					deleteStep.OnSuccessStep = (nextStep = restoreStep);
					deleteStep.OnFailStep = nextStep;
				}
			}
			else
			{
				// With no existing database to replace, the job consists of the transfer steps
				// alone.
				List<AgentJobStep> list2 = AgentJobBuilder.CreateTransferSteps(transferInfo, operationInfo, sb, arg, job.ServerName);
				for (int m = 0; m < list2.Count; m++)
				{
					job.Steps.Add(list2[m]);
				}
			}

			return job;
		}

		/// <summary>
		/// Sets aside the existing target files. For each target file found among the redefined
		/// files by exact location, it adds a rename to a GUID name plus a matching restore; it
		/// then adds a delete for each redefined file. For k matches and m redefined files the
		/// result is [rename 0..k-1, restore k-1..0, delete 0..m-1].
		/// </summary>
		private static List<AgentJobStep> CreateRedefinedDatabaseSteps(DatabaseOperationInfo operationInfo, global::Devart.SytaTor.IServerInformation serverInformation, StringBuilder sb, string macro, string serverName)
		{
			List<AgentJobStep> list = new List<AgentJobStep>();
			IList<global::Devart.SytaTor.SqlServer.DatabaseManagement.DatabaseFileInfo> files = operationInfo.TargetDatabaseInfo.Files;
			// Locations of matched entries are overwritten below, so the work is done on the
			// Clone() result. The delete loop later reads these updated locations.
			IList<global::Devart.SytaTor.SqlServer.DatabaseManagement.DatabaseFileInfo> files2 = operationInfo.RedefinedDatabaseInfo.Clone().Files;
			string text = "RENAME";
			int num = 0;
			for (int i = 0; i < files.Count; i++)
			{
				string location = files[i].Location;
				for (int j = 0; j < files2.Count; j++)
				{
					// The comparison is ordinal, so paths that differ only in case do not match.
					// The break takes at most one redefined file per target file.
					if (string.Equals(location, files2[j].Location, StringComparison.Ordinal))
					{
						global::Devart.SytaTor.SqlServer.DatabaseManagement.DatabaseFileInfo databaseFileInfo = files2[j];
						string str = Guid.NewGuid().ToString();
						// The new name is a GUID followed by the extension of the file's Name, in
						// the file's own directory. For example, db.mdf becomes <guid>.mdf in the
						// same folder.
						string text2 = Path.Combine(Path.GetDirectoryName(databaseFileInfo.Location), string.Format("{0}{1}", str, Path.GetExtension(databaseFileInfo.Name)));
						// The restore command renames the GUID file back to the original Name. It
						// is inserted at num, and the rename is then inserted at the same index in
						// front of it. This keeps renames ahead of restores and leaves the
						// restores in reverse order.
						sb.Append(text).Append(' ').Append('\"').Append(text2).Append('\"').Append(' ').Append('\"').Append(databaseFileInfo.Name).Append('\"');
						List<AgentJobStep> list2 = list;
						int index = num;
						AgentJobStep restoreStep = new AgentJobStep(JobStepTypes.CmdExec);
						restoreStep.Description = string.Format(global::Devart.SytaTor.SqlServer.MsSqlSR.RestoreNameOfDatabaseFileTo, text2, databaseFileInfo.Name);
						restoreStep.ProxyName = macro;
						restoreStep.Command = sb.ToString();
						restoreStep.OnSuccessAction = JobStepAction.GoToNextStep;
						restoreStep.OnFailAction = JobStepAction.GoToNextStep;
						list2.Insert(index, restoreStep);
						sb.Length = 0;
						sb.Append(text).Append(' ').Append('\"').Append(databaseFileInfo.Location).Append('\"').Append(' ').Append('\"').Append(str).Append(Path.GetExtension(databaseFileInfo.Name)).Append('\"');
						List<AgentJobStep> list3 = list;
						int index2 = num;
						AgentJobStep renameStep = new AgentJobStep(JobStepTypes.CmdExec)
						{
							Name = string.Format("{0} {1}", "RENAME Redefined DB file", num)
						};
						renameStep.Description = string.Format(global::Devart.SytaTor.SqlServer.MsSqlSR.RenameDatabaseFileTo, databaseFileInfo.Location, str, Path.GetExtension(databaseFileInfo.Name));
						renameStep.ProxyName = macro;
						renameStep.Command = sb.ToString();
						renameStep.OnSuccessAction = JobStepAction.GoToNextStep;
						renameStep.OnFailAction = JobStepAction.GoToStep;
						// This is read before the insert. With num 0 the list holds only this
						// file's restore, and the first step's failure target is replaced later.
						// Otherwise index num+1 holds the restore of the previous file. For the
						// third match the list is [rename 0, rename 1, restore 2, restore 1,
						// restore 0], and index 3 is restore 1, so a failed rename 2 undoes
						// renames 1 and 0.
						renameStep.OnFailStep = list[num == 0 ? 0 : (num + 1)];
						list3.Insert(index2, renameStep);
						// Set on the cloned entry, so the delete loop targets the GUID name.
						databaseFileInfo.Location = text2;
						num++;
						sb.Length = 0;
						break;
					}
				}
			}

			// Restore steps are the only ones here left without a Name, so the first null marks
			// where they begin. They are named in list order, so 'RESTORE Redefined DB file 0'
			// restores the last renamed file.
			int num2 = list.FindIndex((AgentJobStep step) => step.Name == null);
			if (num2 >= 0)
			{
				// If the first rename fails, nothing has been renamed yet, so the job quits with
				// failure instead of running restores.
				AgentJobStep firstStep = list.First<AgentJobStep>();
				firstStep.OnFailAction = JobStepAction.QuitWithFailure;
				firstStep.OnFailStep = null;
				num = 0;
				for (int k = num2; k < list.Count; k++)
				{
					list[k].Name = string.Format("{0} {1}", "RESTORE Redefined DB file", num++);
				}

				// Restores run only after a failure, so the last one ends the job as failed
				// whatever its own result.
				AgentJobStep lastRestoreStep = list.Last();
				lastRestoreStep.OnSuccessAction = JobStepAction.QuitWithFailure;
				lastRestoreStep.OnFailAction = JobStepAction.QuitWithFailure;
			}

			text = "DEL";
			// One delete is appended per redefined file, after the restores. A Mod entry is
			// removed as a directory.
			for (int l = 0; l < files2.Count; l++)
			{
				global::Devart.SytaTor.SqlServer.DatabaseManagement.DatabaseFileInfo databaseFileInfo2 = files2[l];
				if (databaseFileInfo2.Type == global::Devart.SytaTor.SqlServer.DatabaseManagement.DatabaseFileTypes.Mod)
				{
					sb.Append("RD /s /q");
				}
				else
				{
					sb.Append(text);
				}

				sb.Append(' ').Append('\"').Append(databaseFileInfo2.Location).Append('\"');
				List<AgentJobStep> list4 = list;
				AgentJobStep deleteStep = new AgentJobStep(JobStepTypes.CmdExec)
				{
					Name = string.Format("{0} {1}", "DELETE Redefined DB file", l)
				};
				deleteStep.Description = string.Format(global::Devart.SytaTor.SqlServer.MsSqlSR.DeleteDatabaseFile, databaseFileInfo2.Location);
				deleteStep.ProxyName = macro;
				deleteStep.Command = sb.ToString();
				deleteStep.OnSuccessAction = JobStepAction.GoToNextStep;
				deleteStep.OnFailAction = JobStepAction.GoToNextStep;
				list4.Add(deleteStep);
				sb.Length = 0;
			}

			// If no file matched and the redefined database lists no files, the list is empty and
			// Last() throws InvalidOperationException.
			AgentJobStep lastDeleteStep = list.Last();
			lastDeleteStep.OnSuccessAction = JobStepAction.QuitWithSuccess;
			lastDeleteStep.OnFailAction = JobStepAction.QuitWithFailure;
			return list;
		}

		/// <summary>
		/// Brings source file i to target file i, pairing the two lists by position, so the target
		/// list needs at least as many entries as the source list. Each transfer step falls on
		/// failure into a chain of deletes that removes the target copies made so far.
		/// </summary>
		private static List<AgentJobStep> CreateTransferSteps(DatabaseTransferInfo transferInfo, DatabaseOperationInfo operationInfo, StringBuilder sb, string macro, string serverName)
		{
			List<AgentJobStep> list = new List<AgentJobStep>();
			IList<global::Devart.SytaTor.SqlServer.DatabaseManagement.DatabaseFileInfo> files = operationInfo.SourceDatabaseInfo.Files;
			IList<global::Devart.SytaTor.SqlServer.DatabaseManagement.DatabaseFileInfo> files2 = operationInfo.TargetDatabaseInfo.Files;
			if (transferInfo.UseSharedFolder)
			{
				// num counts the Mod files handled so far. Each one adds an extra shared-folder
				// cleanup step, shifting later insert positions by one.
				int num = 0;
				for (int i = 0; i < files.Count; i++)
				{
					global::Devart.SytaTor.SqlServer.DatabaseManagement.DatabaseFileInfo databaseFileInfo = files[i];
					global::Devart.SytaTor.SqlServer.DatabaseManagement.DatabaseFileInfo databaseFileInfo2 = files2[i];
					if (databaseFileInfo2.Type == global::Devart.SytaTor.SqlServer.DatabaseManagement.DatabaseFileTypes.Mod)
					{
						sb.Append("RD /s /q");
					}
					else
					{
						sb.Append("DEL");
					}

					// Delete names count down: with three target files, file 0's delete is 'DELETE
					// DB file 2'. Inserting at i + num places each new delete in front of the
					// earlier ones, so deletes run from the newest file back to file 0.
					sb.Append(' ').Append('\"').Append(databaseFileInfo2.Location).Append('\"');
					List<AgentJobStep> list2 = list;
					int index = i + num;
					AgentJobStep deleteStep = new AgentJobStep(JobStepTypes.CmdExec)
					{
						Name = string.Format("{0} {1}", "DELETE DB file", (files2.Count - (i + 1)))
					};
					deleteStep.Description = string.Format(global::Devart.SytaTor.SqlServer.MsSqlSR.DeleteDatabaseFile, databaseFileInfo2.Location);
					deleteStep.Command = sb.ToString();
					deleteStep.OnSuccessAction = JobStepAction.GoToNextStep;
					deleteStep.OnFailAction = JobStepAction.GoToNextStep;
					deleteStep.ProxyName = macro;
					list2.Insert(index, deleteStep);
					sb.Length = 0;
					if (databaseFileInfo2.Type == global::Devart.SytaTor.SqlServer.DatabaseManagement.DatabaseFileTypes.Mod)
					{
						// A Mod entry is copied out of the shared folder with XCOPY /E /I, then a
						// separate step removes its shared-folder directory. For a plain file 0
						// and a Mod file 1 the list is [move 0, copy 1, remove shared 1, delete
						// target 1, delete target 0].
						sb.Append("XCOPY").Append(' ').Append('\"').Append(Path.Combine(transferInfo.SharedFolder, databaseFileInfo.Name)).Append('\"').Append(' ').Append('\"').Append(databaseFileInfo2.Location).Append('\"').Append(" /E /I");
						List<AgentJobStep> list3 = list;
						int index2 = i + num;
						AgentJobStep copyStep = new AgentJobStep(JobStepTypes.CmdExec)
						{
							Name = string.Format("{0} {1} ({2})", "MOVE DB file", i, "COPY DB file")
						};
						copyStep.Description = string.Format(global::Devart.SytaTor.SqlServer.MsSqlSR.MoveDatabaseFileFromSharedFolderTo, databaseFileInfo.Name, databaseFileInfo2.Location);
						copyStep.ProxyName = macro;
						copyStep.Command = sb.ToString();
						copyStep.OnSuccessAction = JobStepAction.GoToNextStep;
						copyStep.OnFailAction = JobStepAction.GoToStep;
						// list[index] is the delete step just inserted for this file. A failure
						// removes this file's partial target and then falls through to the deletes
						// of the earlier files.
						copyStep.OnFailStep = list[index];
						list3.Insert(index2, copyStep);
						sb.Length = 0;
						sb.Append("RD /s /q").Append(' ').Append('\"').Append(Path.Combine(transferInfo.SharedFolder, databaseFileInfo.Name)).Append('\"');
						List<AgentJobStep> list4 = list;
						int index3 = i + num + 1;
						AgentJobStep deleteSharedStep = new AgentJobStep(JobStepTypes.CmdExec)
						{
							Name = string.Format("{0} {1} ({2})", "MOVE DB file", i, "DELETE DB file")
						};
						deleteSharedStep.Description = string.Format(global::Devart.SytaTor.SqlServer.MsSqlSR.DeleteDatabaseFile, databaseFileInfo2.Location);
						deleteSharedStep.Command = sb.ToString();
						deleteSharedStep.OnSuccessAction = JobStepAction.GoToNextStep;
						deleteSharedStep.OnFailAction = JobStepAction.GoToNextStep;
						deleteSharedStep.ProxyName = macro;
						list4.Insert(index3, deleteSharedStep);
						num++;
						sb.Length = 0;
					}
					else
					{
						// Plain files are moved with MOVE, which also takes them out of the shared
						// folder. On failure the step jumps to the delete inserted for this file
						// just before it.
						sb.Append("MOVE").Append(' ').Append('\"').Append(Path.Combine(transferInfo.SharedFolder, databaseFileInfo.Name)).Append('\"').Append(' ').Append('\"').Append(databaseFileInfo2.Location).Append('\"');
						List<AgentJobStep> list5 = list;
						int index4 = i + num;
						AgentJobStep moveStep = new AgentJobStep(JobStepTypes.CmdExec)
						{
							Name = string.Format("{0} {1}", "MOVE DB file", i)
						};
						moveStep.Description = string.Format(global::Devart.SytaTor.SqlServer.MsSqlSR.MoveDatabaseFileFromSharedFolderTo, databaseFileInfo.Name, databaseFileInfo2.Location);
						moveStep.ProxyName = macro;
						moveStep.Command = sb.ToString();
						moveStep.OnSuccessAction = JobStepAction.GoToNextStep;
						moveStep.OnFailAction = JobStepAction.GoToStep;
						moveStep.OnFailStep = list[index4];
						list5.Insert(index4, moveStep);
						sb.Length = 0;
					}
				}

				// The last step whose name starts with MOVE DB file ends the job with success. For
				// a trailing Mod file this is its shared-folder removal step, so the delete chain
				// after it runs only through failures.
				list.Last((AgentJobStep step) => step.Name.StartsWith("MOVE DB file", StringComparison.Ordinal)).OnSuccessAction = JobStepAction.QuitWithSuccess;
			}
			else
			{
				// Without a shared folder, files are copied directly from the source location to
				// the target location, and the source files stay in place.
				for (int j = 0; j < files.Count; j++)
				{
					global::Devart.SytaTor.SqlServer.DatabaseManagement.DatabaseFileInfo databaseFileInfo3 = files[j];
					global::Devart.SytaTor.SqlServer.DatabaseManagement.DatabaseFileInfo databaseFileInfo4 = files2[j];
					if (databaseFileInfo4.Type == global::Devart.SytaTor.SqlServer.DatabaseManagement.DatabaseFileTypes.Mod)
					{
						sb.Append("RD /s /q");
					}
					else
					{
						sb.Append("DEL");
					}

					sb.Append(' ').Append('\"').Append(databaseFileInfo4.Location).Append('\"');
					List<AgentJobStep> list6 = list;
					int index5 = j;
					AgentJobStep deleteStep2 = new AgentJobStep(JobStepTypes.CmdExec)
					{
						Name = string.Format("{0} {1}", "DELETE DB file", (files2.Count - (j + 1)))
					};
					deleteStep2.Description = string.Format(global::Devart.SytaTor.SqlServer.MsSqlSR.DeleteDatabaseFile, databaseFileInfo4.Location);
					deleteStep2.Command = sb.ToString();
					deleteStep2.OnSuccessAction = JobStepAction.GoToNextStep;
					deleteStep2.OnFailAction = JobStepAction.GoToNextStep;
					deleteStep2.ProxyName = macro;
					list6.Insert(index5, deleteStep2);
					sb.Length = 0;
					// The delete uses the target entry's type, while the copy uses the source
					// entry's type. A Mod source becomes XCOPY with /E /I.
					if (databaseFileInfo3.Type == global::Devart.SytaTor.SqlServer.DatabaseManagement.DatabaseFileTypes.Mod)
					{
						sb.Append("X");
					}

					sb.Append("COPY").Append(' ').Append('\"').Append(databaseFileInfo3.Location).Append('\"').Append(' ').Append('\"').Append(databaseFileInfo4.Location).Append('\"');
					if (databaseFileInfo3.Type == global::Devart.SytaTor.SqlServer.DatabaseManagement.DatabaseFileTypes.Mod)
					{
						sb.Append(" /E /I");
					}

					List<AgentJobStep> list7 = list;
					int index6 = j;
					AgentJobStep copyStep2 = new AgentJobStep(JobStepTypes.CmdExec)
					{
						Name = string.Format("{0} {1}", "COPY DB file", j)
					};
					copyStep2.Description = string.Format(global::Devart.SytaTor.SqlServer.MsSqlSR.CopyDatabaseFileTo, databaseFileInfo3.Location, databaseFileInfo4.Location);
					copyStep2.ProxyName = macro;
					copyStep2.Command = sb.ToString();
					copyStep2.OnSuccessAction = JobStepAction.GoToNextStep;
					copyStep2.OnFailAction = JobStepAction.GoToStep;
					// Before the insert, list[j] is this file's delete, so a failed copy removes
					// its own partial target and then the targets of earlier files. For two files
					// the result is [copy 0, copy 1, delete 1, delete 0].
					copyStep2.OnFailStep = list[j];
					list7.Insert(index6, copyStep2);
					sb.Length = 0;
				}

				// Only the last copy quits with success, which keeps the cleanup deletes off the
				// success path.
				list.Last((AgentJobStep step) => step.Name.StartsWith("COPY DB file", StringComparison.Ordinal)).OnSuccessAction = JobStepAction.QuitWithSuccess;
			}

			return list;
		}
	}

	internal class JobExecutor
	{
		public JobExecutor()
		{
		}
	}

	/// <summary>
	/// Event data for one job step: the TransferJob it belongs to, the step, and the database error
	/// if one occurred. All three are fixed at construction, and the error defaults to null.
	/// </summary>
	internal class JobStepEventArgs : EventArgs
	{
		private TransferJob job;

		private AgentJobStep jobStep;

		private DbException exception;

		public JobStepEventArgs(TransferJob job, AgentJobStep jobStep, DbException e = null)
		{
			Job = job;
			JobStep = jobStep;
			Exception = e;
		}

		public TransferJob Job
		{
			get
			{
				return job;
			}
			private set
			{
				job = value;
			}
		}

		public AgentJobStep JobStep
		{
			get
			{
				return jobStep;
			}
			private set
			{
				jobStep = value;
			}
		}

		public DbException Exception
		{
			get
			{
				return exception;
			}
			private set
			{
				exception = value;
			}
		}
	}

	/// <summary>
	/// One job step with its command, proxy, status, and the steps its success and failure actions
	/// jump to. The debugger display shows its position, name and status.
	/// </summary>
	[DebuggerDisplay("Id = {Identifier}, {Name} Status = {Status}")]
	internal class AgentJobStep
	{
		/// <summary>
		/// Stays null until assigned. The builder relies on a null name to find restore steps
		/// before it names them.
		/// </summary>
		private string name;

		private string type;

		private string command;

		private string proxyName;

		private string description;

		private JobStepStatus status;

		private JobStepAction onSuccessAction;

		private JobStepAction onFailAction;

		/// <summary>
		/// Jump target the builder pairs with a GoToStep fail action. It is reset to null when the
		/// first rename step is switched to quit instead.
		/// </summary>
		private AgentJobStep onFailStep;

		/// <summary>
		/// Jump target paired with a GoToStep success action, as the builder sets on the last
		/// rename step.
		/// </summary>
		private AgentJobStep onSuccessStep;

		/// <summary>
		/// Link to the preceding step; Identifier is derived from it.
		/// </summary>
		private AgentJobStep previousStep;

		private string message;

		private DbException error;

		public AgentJobStep(string type)
		{
			// A step must have a non-empty type, and its status starts as Unknown.
			global::Devart.Guard.ArgumentNotNullOrEmpty(type, "type");
			Type = type;
			Status = JobStepStatus.Unknown;
		}

		/// <summary>
		/// Position in the chain, counted from 1 by walking PreviousStep back to a step that has
		/// none. Each read makes one recursive call per earlier step.
		/// </summary>
		public int Identifier
		{
			get
			{
				if (PreviousStep == null)
				{
					return 1;
				}
				return PreviousStep.Identifier + 1;
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
			internal set
			{
				name = value;
			}
		}

		public string Type
		{
			get
			{
				return type;
			}
			private set
			{
				type = value;
			}
		}

		public string Command
		{
			get
			{
				return command;
			}
			internal set
			{
				command = value;
			}
		}

		public string ProxyName
		{
			get
			{
				return proxyName;
			}
			internal set
			{
				proxyName = value;
			}
		}

		public string Description
		{
			get
			{
				return description;
			}
			internal set
			{
				description = value;
			}
		}

		public JobStepStatus Status
		{
			get
			{
				return status;
			}
			internal set
			{
				status = value;
			}
		}

		public JobStepAction OnSuccessAction
		{
			get
			{
				return onSuccessAction;
			}
			internal set
			{
				onSuccessAction = value;
			}
		}

		public JobStepAction OnFailAction
		{
			get
			{
				return onFailAction;
			}
			internal set
			{
				onFailAction = value;
			}
		}

		public AgentJobStep OnFailStep
		{
			get
			{
				return onFailStep;
			}
			internal set
			{
				onFailStep = value;
			}
		}

		public AgentJobStep OnSuccessStep
		{
			get
			{
				return onSuccessStep;
			}
			internal set
			{
				onSuccessStep = value;
			}
		}

		public AgentJobStep PreviousStep
		{
			get
			{
				return previousStep;
			}
			internal set
			{
				previousStep = value;
			}
		}

		public string Message
		{
			get
			{
				return message;
			}
			internal set
			{
				message = value;
			}
		}

		public DbException Error
		{
			get
			{
				return error;
			}
			internal set
			{
				error = value;
			}
		}
	}
}
