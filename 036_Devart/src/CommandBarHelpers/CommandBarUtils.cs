/*
 * Finds the command bars of the IDE's SQL editor context menu, deletes named popups, finds control
 * positions, and works out which key binding scopes the SQL editor commands use most.
 * GetCommandBarWrappers chooses a menu Guid and menu id from the IDE kind and major version, looks
 * the bar up through IVsProfferCommands with FindCommandBarSafe and TryAddCommandBarByGuid, and
 * looks it up by name when no Guid applies. GetMostUsedBindingPrefixes chooses one of the static
 * command-name arrays the same way and ranks the scopes of their bindings. The class keeps no
 * mutable state, so the methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using CommandBarIntegration;
using Devart.SytaTor.SqlServer.Addin.Shell;
using Devart.Shell;
using Devart.Shell.Interfaces;
using Devart.Shell.Utils;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.CommandBars;
using Microsoft.VisualStudio.Shell;

namespace CommandBarHelpers
{
	/// <summary> Represents helper methods for working with CommandBars and CommandBarControls </summary>
	internal static class CommandBarUtils
	{
		/// <summary>
		/// Menu Guids that GetCommandBarWrappers passes to FindCommandBarSafe together with a menu
		/// id; the IDE and its major version decide which one is used.
		/// </summary>
		public static readonly Guid SqlEditorMenuGuid = new Guid("{09E21035-245E-4FFE-AE74-105773C29CC7}");
		public static readonly Guid EnterpriseMenuGuid = new Guid("{9B4D11B1-130A-4852-94E1-C147491101F6}");
		public static readonly Guid DataToolsMenuGuid = new Guid("{d309f791-903f-11d0-9efc-00a0c911004f}");
		public static readonly Guid SqlFilesEditorMenuGuid = new Guid("{33F13AC3-80BB-4ECB-85BC-225435603A5E}");
		/// <summary>
		/// Commands checked by GetMostUsedBindingPrefixes for SQL Server Management Studio of every
		/// major version.
		/// </summary>
		public static readonly string[] SqlFilesEditorCommandNames = new[]
		                                             	{
		                                             		"Query.Execute",
		                                             		"Query.CancelExecutingQuery",
		                                             		"Query.Parse",
		                                             		"Query.DisplayEstimatedExecutionPlan",
		                                             		"Query.ResultstoText",
		                                             		"Query.ResultstoGrid",
		                                             		"Query.IncludeActualExecutionPlan",
		                                             		"Query.DesignQueryinEditor",
		                                             		"Edit.CopywithHeaders",
		                                             		"Query.TraceQueryinSQLServerProfiler"
		                                             	};

		/// <summary>
		/// Commands checked by GetMostUsedBindingPrefixes for Visual Studio major version 9.
		/// </summary>
		public static readonly string[] VsNineDataCommandNames = new[]
		                                             	{
		                                             		"Data.ExecuteSQL",
		                                             		"Data.ValidateSQLSyntax",
		                                             		"Data.CancelQueryExecution",
		                                             		"Data.ResultsAsGrid",
		                                             		"Data.ResultsAsText",
		                                             		"Data.ResultsAsFile",
		                                             		"Data.ShowHideResultsPane"
		                                             	};

		//Array containing commands from SQL Editor context menu
		public static readonly string[] SqlEditorCommandNames = new[]
		                                             	{
		                                             		"Data.SqlEditorExecuteSql",
		                                             		"Data.SqlEditorValidateSqlSyntax",
		                                             		"Data.SqlEditorCancelQueryExecution",
		                                             		"Data.SqlEditorResultsAsGrid",
		                                             		"Data.SqlEditorResultsAsText",
		                                             		"Data.SqlEditorResultsAsFile",
		                                             		"SqlEditorNextPane",
		                                             		"SqlEditorPreviousPane",
		                                             		"Data.SqlEditorToggleResultsPane",
		                                             		"SqlEditorNewQuery",
		                                             		"Edit.RefreshLocalCache"
		                                             	};

		/// <summary>
		/// Commands checked for Visual Studio 11 and 12, and for Visual Studio 10 when tSqlEditor
		/// is true.
		/// </summary>
		public static readonly string[] TSqlEditorCommandNames = new[]
		                                             	{
		                                             		"SQL.Rename",
		                                             		"TSqlEditorCloneQuery",
		                                             		"SQL.TSqlEditorExecuteQuery",
		                                             		"SQL.TSqlEditorCancelQuery",
		                                             		"SQL.TSqlEditorShowEstimatedPlan",
		                                             		"SQL.TSqlEditorToggleExecutionPlan",
		                                             		"SQL.TSqlEditorResultsAsText",
		                                             		"SQL.TSqlEditorResultsAsGrid",
		                                             		"SQL.TSqlEditorResultsAsFile",
		                                             		"SQL.TSqlEditorToggleResultsPane",
		                                             		"SQL.ExecuteWithDebugger",
		                                             		"TSqlEditorDatabaseCombo",
		                                             		"ViewFileInScriptPanel"
		                                             	};

		/// <summary>Safely attempts to find the target command bar by Guid ID and menu ID; returns null on failure.</summary>
		private static CommandBar FindCommandBarSafe(DTE2 dte, Guid guid, uint menuId)
		{
			CommandBar target;

			try
			{
				// The DTE object is cast to the OLE service provider to reach IVsProfferCommands;
				// any exception from the cast, the service lookup or FindCommandBar is caught
				// below and gives null.
				var serviceProvider = new ServiceProvider((Microsoft.VisualStudio.OLE.Interop.IServiceProvider)dte);
				EnvDTE.IVsProfferCommands proffer = (EnvDTE.IVsProfferCommands)serviceProvider.GetService(typeof(EnvDTE.IVsProfferCommands));
				// The "as" cast also gives null when the returned object is not a CommandBar.
				target = proffer.FindCommandBar(IntPtr.Zero, ref guid, menuId) as CommandBar;
			}
			catch
			{
				target = null;
			}

			return target;
		}

		/// <summary>If CommandBar is found by Guid ID and is not null, add it to the destination collection.</summary>
		private static bool TryAddCommandBarByGuid(DTE2 dte, Guid guid, uint menuId, List<CommandBarAdapter.CommandBarEntry> destination)
		{
			// The bool result lets callers stop at the first bar found or move on to another
			// lookup.
			CommandBar bar = FindCommandBarSafe(dte, guid, menuId);
			if (bar == null)
				return false;

			destination.Add(new CommandBarAdapter.CommandBarEntry(bar));
			return true;
		}

		/// <summary>Try to find the parent command bar, returning null if that fails. </summary>
		public static CommandBar GetParentCommandBar(CommandBar commandBar)
		{
			CommandBar result;

			try
			{
				// A bar's Parent can be a bar or a popup control; in the popup case the bar that
				// holds the popup is returned, and any other parent gives null.
				result = commandBar.Parent as CommandBar;

				if (result == null)
				{
					var parentPopup = commandBar.Parent as CommandBarPopup;
					if (parentPopup != null)
						result = parentPopup.Parent;
				}
			}
			catch
			{
				result = null;
			}

			return result;
		}

		/// <summary>Finds command bar by name. If the bar is not found, and ArgumentException was thrown, null is returned.</summary>
		public static CommandBar FindCommandBarByName(Microsoft.VisualStudio.CommandBars.CommandBars commandBars, string name)
		{
			CommandBar foundBar = null;
			if (!string.IsNullOrEmpty(name))
			{
				try
				{
					// The indexer throws ArgumentException for an unknown name, and that case
					// gives null; other exceptions reach the caller.
					foundBar = commandBars[name];
				}
				catch (ArgumentException)
				{
				}
			}
			return foundBar;
		}

		/// <summary>Finds the SQL editor context menu command bars of the current IDE.</summary>
		public static List<CommandBarAdapter.CommandBarEntry> GetCommandBarWrappers(AddInInitParameters initInfo)
		{
			AddInIde ide = initInfo.AddInIde;
			int ideMajorVersion = initInfo.IdeVersion.Major;
			var id = Guid.Empty;
			uint menuId = 0;

			var result = new List<CommandBarAdapter.CommandBarEntry>();

			// For Management Studio only major version 10 sets a Guid; other versions keep
			// Guid.Empty and fall through to the lookup by the name "SQL Files Editor Context".
			if (ide == AddInIde.SqlServerManagementStudio)
			{
				if (ideMajorVersion == 10)
				{
					id = SqlFilesEditorMenuGuid;
					menuId = 0x50;
				}
			}
			else if (ide == AddInIde.VisualStudio)
			{
				switch (ideMajorVersion)
				{
					case 9:
						// In the Enterprise edition the Enterprise menu is tried first; if it is
						// found, the break leaves id empty but result is no longer empty, so no
						// fallback lookup runs.
						if (initInfo.IdeEdition == "Enterprise")
						{
							if (TryAddCommandBarByGuid(initInfo.DTE, EnterpriseMenuGuid, 0x5200, result))
								break;
						}
						id = DataToolsMenuGuid;
						menuId = 0x40d;
						break;

					case 10:
						// Version 10 adds up to two bars directly and never sets id, so if both
						// lookups fail the bar is searched by name.
						TryAddCommandBarByGuid(initInfo.DTE, SqlEditorMenuGuid, 0x5200, result);

						if (!initInfo.DataToolsInstalled) 
							break;
						TryAddCommandBarByGuid(initInfo.DTE, DataToolsMenuGuid, 0x040d, result);
						break;

					case 11:
					case 12:
						id = DataToolsMenuGuid;
						menuId = 0x40d;
						break;
				}
			}

			// The fallback runs only when nothing has been added yet.
			if (result.Count == 0)
			{
				// When a Guid was chosen but its lookup fails, no name lookup is made; for example
				// Visual Studio 12 with a failing lookup returns an empty list.
				if (id != Guid.Empty && menuId != 0)
				{
					TryAddCommandBarByGuid(initInfo.DTE, id, menuId, result);
				}
				else
				{
					// find by name
					Microsoft.VisualStudio.CommandBars.CommandBars bars = (Microsoft.VisualStudio.CommandBars.CommandBars)initInfo.DTE.CommandBars;
					// Every IDE other than Management Studio, including unknown ones, is looked up
					// by the Visual Studio menu name.
					string barName = ide == AddInIde.SqlServerManagementStudio ? "SQL Files Editor Context" : "Sql Editor Context Menu";
					CommandBar foundBar = FindCommandBarByName(bars, barName);
					if (foundBar != null)
						result.Add(new CommandBarAdapter.CommandBarEntry(foundBar));
				}
			}

			return result;
		}

		/// <summary>Deletes the controls of the popups with the specified name; on the menu bar the popups and their bars are deleted too.</summary>
		public static void DeleteNamedPopups(CommandBar parentCommandBar, string popupName, Microsoft.VisualStudio.CommandBars.CommandBars allBars)
		{
			// Matches are collected first and deleted afterwards, so the Controls collection is
			// not changed while it is being enumerated.
			var popupsToRemove = new List<CommandBarPopup>();
			foreach (CommandBarControl popup in parentCommandBar.Controls)
			{
				var popupCandidate = popup as CommandBarPopup;
				if (popupCandidate != null && popupCandidate.CommandBar != null && popupCandidate.CommandBar.Name == popupName)
					popupsToRemove.Add(popupCandidate);
			}

			foreach (CommandBarPopup popup in popupsToRemove)
			{
				// The child controls are copied into a list for the same reason before each one is
				// deleted.
				var controls = new List<CommandBarControl>();
				foreach (CommandBarControl control in popup.Controls)
					controls.Add(control);

				foreach (CommandBarControl control in controls)
					control.Delete(false);

				// Only on the bar named "Menubar", compared without case, are the popup and the
				// bar named popupName removed too; if the popup deletion throws, the bar deletion
				// is skipped and the error is ignored.
				if (string.Equals(parentCommandBar.Name, "Menubar", StringComparison.OrdinalIgnoreCase))
				{
					try
					{
						popup.Delete(true);
						allBars[popupName].Delete();
					}
					catch
					{
					}
				}
			}
		}

		/// <summary>Returns the 1-based position of the control with the specified name, or the control count if it is not found. If popup is true, popups are matched by their command bar name.</summary>
		public static int FindControlPosition(CommandBar commandBar, Commands2 allCommands, string name, bool popup = true)
		{
			// Positions are 1-based because idx is incremented before a control is tested.
			int idx = 0;
			foreach (CommandBarControl control in commandBar.Controls)
			{
				idx++;
				if (popup)
				{
					// In popup mode controls that are not popups are skipped, and a popup matches
					// by its own command bar's name.
					var popupControl = control as CommandBarPopup;
					if (popupControl == null || popupControl.CommandBar.Name != name)
						continue;
					return idx;
				}

				try
				{
					string cmdGuid;
					int cmdId;
					// Each control is resolved to its command through its Guid and id; controls
					// that cannot be resolved are traced and skipped.
					allCommands.CommandInfo(control, out cmdGuid, out cmdId);
					var command = allCommands.Item(cmdGuid, cmdId);
					if (command.Name == name)
						return idx;
				}
				catch (Exception ex)
				{
					Tracer.WriteException(ex);
				}
			}
			// A missing name gives the control count, which equals the position of the last
			// control; for example, 5 controls without a match give 5.
			return commandBar.Controls.Count;
		}

		public static List<string> GetMostUsedBindingPrefixes(Commands2 commands, AddInIde ide, int ideMajorVersion, bool tSqlEditor)
		{
			List<string> copyPasteCommandNames = new List<string>();
			string[] commandsToCheck = null;
			bool groupCopy = false;

			// groupCopy, set for Management Studio 10, lets a second scope be returned.
			if (ide == AddInIde.SqlServerManagementStudio)
			{
				commandsToCheck = SqlFilesEditorCommandNames;
				if (ideMajorVersion == 10)
					groupCopy = true;
			}
			else if (ide == AddInIde.VisualStudio)
			{
				switch (ideMajorVersion)
				{
					case 9:
						commandsToCheck = VsNineDataCommandNames;
						break;
					case 10:
						commandsToCheck = tSqlEditor ? TSqlEditorCommandNames : SqlEditorCommandNames;
						break;
					case 11:
					case 12:
						commandsToCheck = TSqlEditorCommandNames;
						break;
					// Unsupported Visual Studio versions give null before any command is read.
					default:
						return null;
				}
			}

			// count the binding scopes used by the listed commands
			var bindingsCount = new Dictionary<string, int>();
			foreach (EnvDTE.Command command in commands)
			{
				if (string.IsNullOrEmpty(command.Name))
					continue;
				int index = Array.IndexOf(commandsToCheck, command.Name);
				object[] bindings = null;
				try
				{
					// An OutOfMemoryException leaves bindings null, so that command is skipped
					// like one that is not in the list.
					bindings = command.Bindings as object[];
				}
				catch (OutOfMemoryException)
				{
				}
				if (index == -1 || bindings == null)
					continue;
				foreach (object binding in bindings)
				{
					// A binding string has the form "scope::keys"; the key is the text before the
					// first "::", so "Text Editor::Ctrl+E" counts toward "Text Editor".
					var fullBinding = binding.ToString();
					int separatorIndex = fullBinding.IndexOf("::");
					if (separatorIndex < 0)
						continue;
					string key = fullBinding.Substring(0, separatorIndex);
					int count;
					if (!bindingsCount.TryGetValue(key, out count))
						count = 0;
					// Counts add up over all listed commands, so a scope shared by several
					// commands ranks higher.
					bindingsCount[key] = ++count;
				}
			}

			KeyValuePair<string, int>? maxBinding = null;
			KeyValuePair<string, int>? secondMaxBinding = null;
			foreach (var bindingCount in bindingsCount)
			{
				// Only a strictly greater count replaces the maximum, so among equal counts the
				// first one in the dictionary's enumeration order is kept.
				if (!maxBinding.HasValue || bindingCount.Value > maxBinding.Value.Value)
				{
					if (groupCopy && maxBinding.HasValue)
						secondMaxBinding = maxBinding;
					maxBinding = bindingCount;
					continue;
				}
				// Entries that do not beat the maximum can only become the second scope, and only
				// when groupCopy is set.
				if (groupCopy)
				{
					if (secondMaxBinding.HasValue && bindingCount.Value <= secondMaxBinding.Value.Value)
						continue;
					// The second scope is only taken when its count differs from the current
					// maximum; a replaced maximum is moved to second. Example: with counts
					// B=3 and then A=5, A becomes the maximum and B is taken as second.
					if (maxBinding.HasValue && maxBinding.Value.Value != bindingCount.Value)
						secondMaxBinding = bindingCount;
				}
			}

			// The list holds the maximum scope first and then the second one if there is one.
			if (maxBinding.HasValue)
				copyPasteCommandNames.Add(maxBinding.Value.Key);
			if (secondMaxBinding.HasValue)
				copyPasteCommandNames.Add(secondMaxBinding.Value.Key);
			// When no listed command had a binding with "::", null is returned instead of an empty
			// list, the same result as for unsupported versions.
			if (copyPasteCommandNames.Count <= 0) return null;
			return copyPasteCommandNames;
		}
	}
}
