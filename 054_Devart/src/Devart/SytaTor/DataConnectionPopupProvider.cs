/*
 * Supplies the context-menu commands for data connection nodes. It handles its own connection
 * commands and passes every other command to the popup provider registered for the connection's
 * support type. Initialize registers each command's name, id and handler pair. InvokeCommand and
 * UpdateCommand send those names to the base class handlers and route any other command through
 * the private InvokeCommand, InvokeForConnection and InvokeViaPopupProvider chain.
 * GetPopupCommands uses the same chain with the Query operation to append the support provider's
 * commands to the base list. Most handlers gate themselves on AllItemsValid, which accepts only
 * connections that are valid, openable and not busy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using Devart.Shell;
using Devart.Shell.Utils;

namespace Devart.SytaTor
{
	public class DataConnectionPopupProvider : PopupProvider
	{
		/// <summary>
		/// Selects which call InvokeViaPopupProvider makes on the delegated provider: Query
		/// collects popup commands, Invoke runs a command and Update refreshes its status.
		/// </summary>
		private enum CommandOperation
		{
			Query,
			Invoke,
			Update
		}

		private const string ModifyConnectionCommand = "ModifyConnection";
		private const string OpenConnectionCommand = "OpenConnection";
		private const string DuplicateConnectionCommand = "DuplicateConnection";
		private const string BeginTransactionCommand = "BeginTransaction";
		private const string CommitTransactionCommand = "Commit";
		private const string RollbackTransactionCommand = "Rollback";
		private const string GroupConnectionObjectsCommand = "GroupConnectionObjects";
		private const string AddToProjectCommand = "AddToProject";

		/// <summary>
		/// Command ids are offsets from these bases: the modify, open and duplicate commands get
		/// 310, 320 and 330, Group Connection Objects gets 530, the Add To Project popup gets 1490
		/// and its numbered items get 500 to 504.
		/// </summary>
		private const int BaseCommandId = 300;
		private const int AddToProjectBasicCommandId = 500;
		private const int AddToProjectCommandId = 1500;

		public DataConnectionPopupProvider() : base(typeof(DataConnection), string.Empty, string.Empty)
		{
		}

		protected override void Initialize(string commandGroup, string commandPrefix)
		{
			// Each command needs both its info (name, group, id, control type) and its invoke and
			// update handlers registered under the same name.
			RegisterCommandInfo(ModifyConnectionCommand, "SytaTor", BaseCommandId + 10, CommandBarControlType.Command);
			RegisterCommandHandlers(ModifyConnectionCommand, "SytaTor", ModifyConnectionCommand_Invoke, ModifyConnectionCommand_Update);

			RegisterCommandInfo(OpenConnectionCommand, "SytaTor", BaseCommandId + 20, CommandBarControlType.Command);
			RegisterCommandHandlers(OpenConnectionCommand, "SytaTor", OpenConnectionCommand_Invoke, OpenConnectionCommand_Update);

			RegisterCommandInfo(DuplicateConnectionCommand, "SytaTor", BaseCommandId + 30, CommandBarControlType.Command);
			RegisterCommandHandlers(DuplicateConnectionCommand, "SytaTor", DuplicateConnectionCommand_Invoke, DuplicateConnectionCommand_Update);

			RegisterCommandInfo(BeginTransactionCommand, "SytaTor", 410, CommandBarControlType.Command);
			RegisterCommandHandlers(BeginTransactionCommand, "SytaTor", BeginTransaction_Invoke, BeginTransaction_Update);

			RegisterCommandInfo(CommitTransactionCommand, "SytaTor", 420, CommandBarControlType.Command);
			RegisterCommandHandlers(CommitTransactionCommand, "SytaTor", CommitTransaction_Invoke, CommitTransaction_Update);

			RegisterCommandInfo(RollbackTransactionCommand, "SytaTor", 430, CommandBarControlType.Command);
			RegisterCommandHandlers(RollbackTransactionCommand, "SytaTor", RollbackTransaction_Invoke, RollbackTransaction_Update);

			RegisterCommandInfo(GroupConnectionObjectsCommand, "SytaTor", AddToProjectBasicCommandId + 30, CommandBarControlType.Command);
			RegisterCommandHandlers(GroupConnectionObjectsCommand, "SytaTor", GroupConnectionObjectsCommand_Invoke, GroupConnectionObjectsCommand_Update);

			// The Add To Project entry is a popup menu with only an update handler; the numbered
			// children registered below carry the invoke handler.
			RegisterCommandInfo(AddToProjectCommand, "SytaTor", AddToProjectCommandId - 10, CommandBarControlType.PopupMenu);
			RegisterCommandHandlers(AddToProjectCommand, "SytaTor", null, AddToProjectCommand_Update);

			// Five fixed slots named AddToProject0 to AddToProject4 are placed under the popup;
			// for i = 2 the name is AddToProject2 and the id 502. Projects beyond the fifth get no
			// slot.
			for (int i = 0; i < 5; i++)
			{
				RegisterCommandInfo(AddToProjectCommand + i, "SytaTor", AddToProjectCommand, "SytaTor", AddToProjectBasicCommandId + i, CommandBarControlType.Command);
				RegisterCommandHandlers(AddToProjectCommand + i, "SytaTor", AddToProjectCommand_Invoke, AddToProjectItemCommand_Update);
			}
		}

		/// <summary>
		/// Returns null unless AllItemsValid accepts the item with mustBeAll set, which only a
		/// single valid DataConnection passes; otherwise the base commands are extended with
		/// whatever the support provider returns for a Query.
		/// </summary>
		public override IList<CommandInfo> GetPopupCommands(object item, ICommand command)
		{
			IList<CommandInfo> resultList = null;

			if (AllItemsValid(item, true))
			{
				resultList = base.GetPopupCommands(item, command);

				if (item is IDataConnection || item is IList)
				{
					IList itemsList = InvokeCommand(item, command, CommandOperation.Query) as IList;
					if (itemsList != null)
					{
						// The base may return null, so a list is created to hold the delegated
						// commands.
						if (resultList == null)
							resultList = new List<CommandInfo>(itemsList.Count);

						foreach (CommandInfo ci in itemsList)
							resultList.Add(ci);
					}
				}
			}

			return resultList;
		}

		/// <summary>
		/// Names registered here run their own handlers through the base class; any other command
		/// is forwarded, and the boxed status from the private overload is unboxed.
		/// </summary>
		public override CommandStatus InvokeCommand(ICommand command, object instance)
		{
			if (IsImportantCommand(command))
				return base.InvokeCommand(command, instance);

			return (CommandStatus)InvokeCommand(instance, command, CommandOperation.Invoke);
		}

		public override CommandStatus UpdateCommand(ICommand command, object instance)
		{
			if (IsImportantCommand(command))
				return base.UpdateCommand(command, instance);

			return (CommandStatus)InvokeCommand(instance, command, CommandOperation.Update);
		}

		/// <summary>
		/// StartsWith catches both the AddToProject popup and every numbered slot such as
		/// AddToProject3.
		/// </summary>
		private bool IsImportantCommand(ICommand command)
		{
			return command.Name == ModifyConnectionCommand
				|| command.Name == OpenConnectionCommand
				|| command.Name == GroupConnectionObjectsCommand
				|| command.Name.StartsWith(AddToProjectCommand)
				|| command.Name == DuplicateConnectionCommand
				|| command.Name == BeginTransactionCommand
				|| command.Name == CommitTransactionCommand
				|| command.Name == RollbackTransactionCommand;
		}

		/// <summary>
		/// With mustBeAll true only a single DataConnection can pass, and any list yields false.
		/// With mustBeAll false a list is scanned in order. Items that are not a DataConnection
		/// leave the result unchanged, and the scan stops at the first false result, so an empty
		/// list or one whose first item is not a connection gives false. Either caught exception
		/// ends the check with the result as it stood.
		/// </summary>
		private bool AllItemsValid(object item, bool mustBeAll)
		{
			bool result = false;

			try
			{
				DataConnection cnOption;

				if ((cnOption = item as DataConnection) != null)
				{
					result = CheckOnValid(cnOption);
				}
				else
				{
					if (!mustBeAll)
					{
						if (item is IList)
						{
							IList itemsList = item as IList;
							foreach (object o in itemsList)
							{
								cnOption = o as DataConnection;
								if (cnOption != null)
									result = CheckOnValid(cnOption);

								if (!result)
									break;
							}
						}
					}
				}
			}
			catch (OperationAbortedException)
			{
				// ignore
			}
			catch (NotSupportedException)
			{
				// ignore
			}

			return result;
		}

		/// <summary>
		/// A connection qualifies when it is valid, has not failed to open, and either has no
		/// connection support yet or has a support that is not busy.
		/// </summary>
		private bool CheckOnValid(DataConnection cnOption)
		{
			return cnOption != null && cnOption.IsValid && 
				!cnOption.CouldNotBeOpened && 
				(!cnOption.IsConnectionSupportCreated || !cnOption.ConnectionSupport.IsBusy);
		}

		/// <summary>
		/// Starts from an empty ArrayList for Query, or Invisible for Invoke and Update. It then
		/// fills that from InvokeForConnection, either for the single connection or item by item
		/// for a list.
		/// </summary>
		private object InvokeCommand(object item, ICommand command, CommandOperation type)
		{
			object result = null;

			if (type == CommandOperation.Query)
				result = new ArrayList();
			else
				result = CommandStatus.Invisible;

			if (item is IDataConnection)
			{
				object list = InvokeForConnection(item, command, type);
				if (list != null)
					if (type == CommandOperation.Query && list != null)
						((ArrayList)result).AddRange((ICollection)list);
					else
						result = list;
			}
			else
			{
				// For Invoke and Update the whole list is first sent to its support provider; a
				// None answer from there is returned as is, and the per-item pass is skipped.
				if (type != CommandOperation.Query)
				{
					CommandStatus cs = (CommandStatus)InvokeForConnection(item, command, type);
					if (cs == CommandStatus.None)
						return cs;
				}

				foreach (object obj in (IList)item)
				{
					// A list item that is not a connection drops the result. For Invoke and Update
					// it becomes Invisible below; for Query, GetPopupCommands then adds nothing.
					if (!(obj is IDataConnection))
					{
						result = null;
						break;
					}

					object list = InvokeForConnection(obj, command, type);
					if (list != null)
					{
						if (type == CommandOperation.Query)
							((ArrayList)result).AddRange((ICollection)list);
						else
						{
							// For Invoke and Update, the first connection that answers anything
							// other than None decides the status and ends the loop.
							result = list;
							if ((CommandStatus)result != CommandStatus.None)
								break;
						}
					}
				}
			}

			if (result == null && type != CommandOperation.Query)
				result = CommandStatus.Invisible;

			return result;
		}

		/// <summary>
		/// Finds the provider type from the item's connection support and passes the call on. A
		/// non-empty list counts as one target. Each element must yield a support, from a
		/// DataConnection or via PopupProviderUtils for other objects. The first element's support
		/// type then picks the provider for the whole list.
		/// </summary>
		private object InvokeForConnection(object item, ICommand command, CommandOperation type)
		{
			IList	list;

			if ((list = item as IList) != null && list.Count > 0)
			{
				IDataConnectionSupport	CS;
				DataConnection			dc = null;
				Type					csType = null;
				CommandStatus			result = CommandStatus.None;

				foreach (object obj in list)
				{
					CS = null;
					if ((dc = obj as DataConnection) == null)
						CS = PopupProviderUtils.GetConnectionSupportByObject(obj, false);
					else if (type != CommandOperation.Update || dc.IsConnectionSupportCreated)
						CS = dc.ConnectionSupport;

					// A single element without support hides the command for the whole list.
					if (CS == null)
					{
						result = CommandStatus.Invisible;
						return result;
					}

					if (csType == null)
						csType = CS.GetType();
				}

				if (result == CommandStatus.None)
				{
					return (CommandStatus)InvokeViaPopupProvider(csType, item, command, type);
				}
			}
			else
			{
				DataConnection dc;
				if ((dc = item as DataConnection) != null)
					if (type != CommandOperation.Update || dc.IsConnectionSupportCreated)
						return InvokeViaPopupProvider(dc.ConnectionSupport.GetType(), item, command, type);
			}

			// When nothing matched, Query gets no commands and the other operations report
			// NotSupported.
			if (type == CommandOperation.Query)
				return null;

			return CommandStatus.NotSupported;
		}

		/// <summary>
		/// Looks up the popup provider that the popup service keeps for the support type. Query
		/// calls its GetPopupCommands, while Invoke and Update treat it as an ICommandTarget.
		/// Without a provider, Query gives null and the others give NotSupported.
		/// </summary>
		private object InvokeViaPopupProvider(Type csType, object item, ICommand command, CommandOperation type)
		{
			IPopupProvider provider = ((IPopupService)ServiceManager.CommandBars).GetPopupProvider(csType);
			if (provider != null)
				switch (type)
				{
					case CommandOperation.Query:
						return provider.GetPopupCommands(item, command);
					case CommandOperation.Invoke:
						return ((ICommandTarget)provider).InvokeCommand(command, item);
					case CommandOperation.Update:
						return ((ICommandTarget)provider).UpdateCommand(command, item);
				}

			if (type == CommandOperation.Query)
				return null;

			return CommandStatus.NotSupported;
		}

		/// <summary>
		/// Shown and enabled only for a single connection, so a list selection hides it.
		/// </summary>
		private void DuplicateConnectionCommand_Update(ICommand command, ref CommandStatus status, object instance)
		{
			command.Enabled = command.Visible = instance is IDataConnection;
		}

		/// <summary>
		/// Does nothing unless the registered connection service is the concrete
		/// DataConnectionService. The new connection is then selected in the explorer when that
		/// service is available.
		/// </summary>
		private void DuplicateConnectionCommand_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			DataConnectionService	ds;
			IDataConnection			NewCN;
			IExplorerService		explorerService;

			if ((ds = ServiceManager.GetService<IDataConnectionService>() as DataConnectionService) == null)
				return;
			NewCN = ds.DuplicateConnection(instance as IDataConnection);

			if ((explorerService = ServiceManager.TryGetService<IExplorerService>()) != null)
				explorerService.HierarchyWindow.SelectNode(NewCN, true);
		}

		/// <summary>
		/// Modify Connection is offered only for a single valid connection.
		/// </summary>
		private void ModifyConnectionCommand_Update(ICommand command, ref CommandStatus status, object instance)
		{
			command.Enabled = AllItemsValid(instance, true);
			command.Visible = command.Enabled;
		}

		/// <summary>
		/// Unsaved documents bound to the same support that may not switch connection are
		/// collected, so the user can save them before the connection changes.
		/// </summary>
		private void ModifyConnectionCommand_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			IDataConnection			cn = instance as IDataConnection;
			ArrayList modifiedDocuments = new ArrayList();
			foreach (IDocument doc in ServiceManager.Documents)
			{
				IConnectable connectableDoc;

				if ((connectableDoc = doc as IConnectable) != null)
					if (connectableDoc.ConnectionSupport == cn.ConnectionSupport && doc.Modified && !connectableDoc.AllowChangeConnection)
						modifiedDocuments.Add(doc);
			}

			if (modifiedDocuments.Count > 0)
			{
				int index = ServiceManager.Messages.ShowCustomMessage(null, CommonServicesSR.SaveModifiedObjects, ServiceManager.Messages.DefaultCaption,
					new string[] { GlossaryRes.YesButton, GlossaryRes.NoButton, GlossaryRes.CancelButton }, 0, 2, System.Windows.Forms.MessageBoxIcon.Question);
				// The dialog offers Yes, No and Cancel. Cancel (2) or a closed dialog (-1) aborts,
				// and Yes (0) saves the documents and aborts if saving fails. No (1) goes on
				// without saving.
				if (index == 2 || index == -1)
					return;
				else if (index == 0)
				{
					IDocument[] list = new IDocument[modifiedDocuments.Count];
					modifiedDocuments.CopyTo(list);
					if (!ServiceManager.Documents.SaveDocuments(list, SaveOptions.None))
						return;
				}
			}

			ServiceManager.GetService<IDataConnectionService>().ModifyConnection(cn, ServiceManager.MainWindow);

			IExplorerService es = ServiceManager.TryGetService<IExplorerService>();
			if (es != null)
			{
				// Clearing the selection before selecting cn again makes the explorer select the
				// modified node afresh.
				es.HierarchyWindow.SelectNode(null, true);
				es.HierarchyWindow.SelectNode(cn, true);
			}
		}

		/// <summary>
		/// For one connection the caption follows its state: Close when open, Open when closed. For
		/// a list the command stays only when every item is an open connection, and then reads
		/// Close. For example, two open connections show Close, while one closed connection among
		/// them hides the command.
		/// </summary>
		private void OpenConnectionCommand_Update(ICommand command, ref CommandStatus status, object instance)
		{
			bool allItemsValid = AllItemsValid(instance, false);
			if (allItemsValid)
			{
				IDataConnection OD = instance as IDataConnection;
				if (OD != null)
					command.Text = OD.IsOpen ? CommonServicesSR.DataConnection_Close : CommonServicesSR.DataConnection_Open;
				else
				{
					IList List = instance as IList;
					if (List != null)
					{
						for (int i = 0; i < List.Count; i++)
						{
							OD = List[i] as IDataConnection;
							if (OD == null || !OD.IsOpen)
							{
								allItemsValid = false;
								break;
							}
						}

						if (allItemsValid)
							command.Text = CommonServicesSR.DataConnection_Close;
					}
				}
			}

			command.Enabled = allItemsValid;
			command.Visible = command.Enabled;
		}

		/// <summary>
		/// Toggles a single connection, or each item of a list; Update shows the command for a list
		/// only when all items are open connections, so the casts there hold.
		/// </summary>
		private void OpenConnectionCommand_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			IDataConnection OD = instance as IDataConnection;
			if (OD != null)
			{
				ConnectOrDisconnect(OD);
				return;
			}

			IList List = instance as IList;
			if (List != null)
			{
				for (int i = 0; i < List.Count; i++)
					ConnectOrDisconnect((IDataConnection)List[i]);
			}
		}

		/// <summary>
		/// Closing runs under the wait indicator, which the finally block stops even if Close
		/// throws. Opening starts a refresh of the node in its parent hierarchy and is skipped
		/// while an existing support is busy.
		/// </summary>
		private static void ConnectOrDisconnect(IDataConnection DC)
		{
			if (DC.IsOpen)
			{
				ServiceManager.Wait.Start();
				try
				{
					DC.Close();
				}
				finally
				{
					ServiceManager.Wait.Stop();
				}
			}
			else if (!((DataConnection)DC).IsConnectionSupportCreated || !DC.ConnectionSupport.IsBusy)
				DC.ParentHierarchy.StartRefresh(DC);
		}

		/// <summary>
		/// Only a single connection whose server reports the GroupByObjectsSupported property gets
		/// the command, checked to match its current GroupObjects value; anything else hides it.
		/// </summary>
		private void GroupConnectionObjectsCommand_Update(ICommand command, ref CommandStatus status, object instance)
		{
			IDataConnection OD = instance as IDataConnection;
			if (OD != null)
			{
				command.Enabled = AllItemsValid(instance, false) && OD.ConnectionSupport.ServerInformation.IsPropertySupported("GroupByObjectsSupported");
				command.Visible = command.Enabled;
				if (command.Enabled)
				{
					command.Checked = OD.GroupObjects;
				}
			}
			else
				command.Visible = false;
		}

		/// <summary>
		/// Flips grouping and reloads the node only when all objects are shown. An open connection
		/// is refreshed through its parent hierarchy, and a closed one through the
		/// DataConnectionService smart refresh.
		/// </summary>
		private void GroupConnectionObjectsCommand_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			IDataConnection OD = instance as IDataConnection;
			OD.GroupObjects = !OD.GroupObjects;
			if (OD.ShowAllObjects)
			{
				if (OD.IsOpen)
					OD.ParentHierarchy.StartRefresh(OD);
				else
					((OD.ParentHierarchy as DataConnectionService)).SmartRefresh(OD, false, false);
			}
		}

		/// <summary>
		/// Begins a transaction only on a connection not already in one. The output line is written
		/// only after the call succeeds, and any error is shown in a message instead of
		/// propagating.
		/// </summary>
		public static void BeginTransaction_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			IDataConnection OD = instance as IDataConnection;
			if (OD != null && !OD.InTransaction)
			{
				try
				{
					OD.ConnectionSupport.BeginTransaction();
					ServiceManager.Output.OutputString("General", string.Format(CommonServicesSR.BeginTrans, OD.Name), true);
				}
				catch (System.Exception e)
				{
					ServiceManager.Messages.ShowError(null, e);
				}
			}
		}

		/// <summary>
		/// Visible for any single connection, but enabled only when it is open and has no
		/// transaction running.
		/// </summary>
		public static void BeginTransaction_Update(ICommand command, ref CommandStatus status, object instance)
		{
			IDataConnection OD = instance as IDataConnection;
			command.Enabled = OD != null && OD.IsOpen && !OD.InTransaction;
			command.Visible = OD != null;
		}

		public static void CommitTransaction_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			IDataConnection OD = instance as IDataConnection;
			if (OD != null && OD.InTransaction)
			{
				try
				{
					OD.ConnectionSupport.Commit();
					ServiceManager.Output.OutputString("General", string.Format(CommonServicesSR.CommitTrans, OD.Name), true);
				}
				catch (System.Exception e)
				{
					ServiceManager.Messages.ShowError(null, e);
				}
			}
		}

		/// <summary>
		/// Commit and Rollback share this rule: visible for any single connection, enabled only
		/// while a transaction runs.
		/// </summary>
		public static void CommitTransaction_Update(ICommand command, ref CommandStatus status, object instance)
		{
			IDataConnection OD = instance as IDataConnection;
			command.Enabled = OD != null && OD.InTransaction;
			command.Visible = OD != null;
		}

		/// <summary>
		/// Follows the commit handler's pattern, rolling the running transaction back instead.
		/// </summary>
		public static void RollbackTransaction_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			IDataConnection OD = instance as IDataConnection;
			if (OD != null && OD.InTransaction)
			{
				try
				{
					OD.ConnectionSupport.Rollback();
					ServiceManager.Output.OutputString("General", string.Format(CommonServicesSR.RollbackTrans, OD.Name), true);
				}
				catch (System.Exception e)
				{
					ServiceManager.Messages.ShowError(null, e);
				}
			}
		}

		public static void RollbackTransaction_Update(ICommand command, ref CommandStatus status, object instance)
		{
			IDataConnection OD = instance as IDataConnection;
			command.Enabled = OD != null && OD.InTransaction;
			command.Visible = OD != null;
		}

		/// <summary>
		/// The popup appears only for a single valid connection while the project service is loaded
		/// and at least one project exists. It is enabled and captioned for assigning when some
		/// database project has the connection's provider id; otherwise it stays hidden.
		/// </summary>
		private void AddToProjectCommand_Update(ICommand command, ref CommandStatus status, object instance)
		{
			bool enabled = AllItemsValid(instance, true);
			bool visible = false;
			if (enabled && ServiceManager.IsServiceLoaded(typeof(IProjectService)) && ServiceManager.Projects.Projects.Count > 0)
			{
				visible = true;
				enabled = false;

				IDataConnection OD = instance as IDataConnection;
				foreach (IProject project in ServiceManager.Projects.Projects)
				{
					IDbProject DP = project as IDbProject;
					if (DP != null && DP.ProviderId == OD.Provider)
					{
						enabled = true;
						break;
					}
				}

				if (enabled)
					command.Text = CommonServicesSR.AssignConnectionToProject;
			}
			command.Enabled = enabled;
			command.Visible = visible;
		}

		/// <summary>
		/// The slot index is the name's suffix, so AddToProject3 gives 3. That slot shows the name
		/// of project 3, shortened to 40 characters, and is hidden when fewer than four projects
		/// exist.
		/// </summary>
		private void AddToProjectItemCommand_Update(ICommand command, ref CommandStatus status, object instance)
		{
			int commandNumber = Convert.ToInt32(command.Name.Substring(AddToProjectCommand.Length), CultureInfo.InvariantCulture);

			bool value = commandNumber < ServiceManager.Projects.Projects.Count;
			if (value)
				command.Text = FileUtils.GetShortPath(ServiceManager.Projects.Projects[commandNumber].Name, 40);

			command.Enabled = value;
			command.Visible = value;
		}

		/// <summary>
		/// Picks the project at the slot index if it is a database project; otherwise it falls back
		/// to the first project when that is one. The connection is then assigned, and a failed
		/// assignment is shown as an error over the database explorer window.
		/// </summary>
		private void AddToProjectCommand_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			IDbProject P = null;
			int commandNumber = Convert.ToInt32(command.Name.Substring(AddToProjectCommand.Length), CultureInfo.InvariantCulture);
			foreach (IProject P1 in ServiceManager.Projects.Projects)
				if (P1 is IDbProject && commandNumber < ServiceManager.Projects.Projects.Count && P1 == ServiceManager.Projects.Projects[commandNumber])
				{
					P = (IDbProject)P1;
					break;
				}

			if (P == null && ServiceManager.Projects.Projects.Count > 0)
				P = ServiceManager.Projects.Projects[0] as IDbProject;
			
			if (P != null)
			{
				try
				{
					P.Connection = instance as IDataConnection;
				}
				catch (System.Exception e)
				{
					ServiceManager.Messages.ShowError(DataConnection.DbExplorerWindow, e);
				}
			}
		}
	}
}
