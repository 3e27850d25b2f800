/*
 * Helpers for a Visual Studio package. Four extension methods register OleMenuCommand handlers
 * under different command-set GUIDs. GetVsService and GetComService fetch COM services through the
 * OLE IServiceProvider. GetStartupProject resolves the solution's single startup project by unique
 * name; FindProjectByName descends recursively into projects whose Kind equals a fixed GUID
 * string.
 */
using EnvDTE;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;

namespace VsExtensions
{
	internal static class VsHelpers
	{
		/// <summary>
		/// The command set comes from the VSStd97CmdID enum's type GUID, which binds the handler to
		/// that standard IDE command; queryStatusHandler is optional and runs before the command's
		/// state is shown.
		/// </summary>
		internal static void AddCommand97(this IMenuCommandService commandService, VSConstants.VSStd97CmdID commandId, EventHandler invokeHandler, EventHandler queryStatusHandler)
		{
			OleMenuCommand oleMenuCommand = new OleMenuCommand(invokeHandler, new CommandID(typeof(VSConstants.VSStd97CmdID).GUID, (int)commandId));
			if (queryStatusHandler != null)
			{
				oleMenuCommand.BeforeQueryStatus += queryStatusHandler;
			}
			commandService.AddCommand(oleMenuCommand);
		}

		/// <summary>
		/// Differs from AddCommand97 only in using the VSStd2KCmdID set.
		/// </summary>
		internal static void AddCommand2K(this IMenuCommandService commandService, VSConstants.VSStd2KCmdID commandId, EventHandler invokeHandler, EventHandler queryStatusHandler)
		{
			OleMenuCommand oleMenuCommand = new OleMenuCommand(invokeHandler, new CommandID(typeof(VSConstants.VSStd2KCmdID).GUID, (int)commandId));
			if (queryStatusHandler != null)
			{
				oleMenuCommand.BeforeQueryStatus += queryStatusHandler;
			}
			commandService.AddCommand(oleMenuCommand);
		}

		/// <summary>
		/// AddCommandSet1 and AddCommandSet2 differ only in the CommandSetGuids field used; the
		/// uint ID is cast to int, so values above int.MaxValue become negative IDs.
		/// </summary>
		internal static void AddCommandSet1(this IMenuCommandService commandService, uint commandId, EventHandler invokeHandler, EventHandler queryStatusHandler)
		{
			OleMenuCommand oleMenuCommand = new OleMenuCommand(invokeHandler, new CommandID(CommandSetGuids.lOCRXsI7CI, (int)commandId));
			if (queryStatusHandler != null)
			{
				oleMenuCommand.BeforeQueryStatus += queryStatusHandler;
			}
			commandService.AddCommand(oleMenuCommand);
		}

		internal static void AddCommandSet2(this IMenuCommandService commandService, uint commandId, EventHandler invokeHandler, EventHandler queryStatusHandler)
		{
			OleMenuCommand oleMenuCommand = new OleMenuCommand(invokeHandler, new CommandID(CommandSetGuids.OHJRo08i53, (int)commandId));
			if (queryStatusHandler != null)
			{
				oleMenuCommand.BeforeQueryStatus += queryStatusHandler;
			}
			commandService.AddCommand(oleMenuCommand);
		}

		internal static bool IsSupportedProject(Project project)
		{
			// Returns false only when Kind equals this string, ignoring case; any other kind,
			// including null, returns true.
			return string.Compare(project.Kind, "{66A26720-8FB5-11D2-AA7E-00C04F688DDE}", StringComparison.OrdinalIgnoreCase) != 0;
		}

		internal static T GetVsService<T>(Guid serviceGuid, System.IServiceProvider serviceProvider)
		{
			// If the provider has no OLE IServiceProvider, the as-cast yields null and the next
			// call throws NullReferenceException.
			Microsoft.VisualStudio.OLE.Interop.IServiceProvider iServiceProvider = serviceProvider.GetService(typeof(Microsoft.VisualStudio.OLE.Interop.IServiceProvider)) as Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
			return VsHelpers.GetComService<T>(serviceGuid, iServiceProvider);
		}

		internal static T GetComService<T>(Guid serviceGuid, Microsoft.VisualStudio.OLE.Interop.IServiceProvider serviceProvider)
		{
			// A missing service yields null for reference types; a service not implementing T
			// throws InvalidCastException.
			return (T)VsHelpers.QueryService(serviceProvider, serviceGuid, false);
		}

		internal static Project GetStartupProject(DTE dte)
		{
			// Zero or several startup projects give null, e.g. a solution with multiple startup
			// projects.
			IList list = dte.Solution.SolutionBuild.StartupProjects as IList;
			if (list == null || list.Count != 1)
			{
				return null;
			}
			string text = list[0] as string;
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}
			Project result = null;
			foreach (Project project in dte.Solution.Projects)
			{
				if (project != null)
				{
					// Exact, case-sensitive comparison, unlike IsSupportedProject; such projects
					// are searched recursively, others match directly on UniqueName, and the first
					// match ends the loop.
					if (project.Kind == "{66A26720-8FB5-11D2-AA7E-00C04F688DDE}")
					{
						result = VsHelpers.FindProjectByName(project, text);
						if (result != null)
						{
							break;
						}
					}
					else
					{
						if (project.UniqueName == text)
						{
							result = project;
							break;
						}
					}
				}
			}
			return result;
		}

		internal static Project FindProjectByName(Project folder, string uniqueName)
		{
			foreach (ProjectItem projectItem in folder.ProjectItems)
			{
				if (projectItem != null && projectItem.SubProject != null)
				{
					Project subProject = projectItem.SubProject;
					// Nested projects of this kind are searched depth-first; a miss moves on to
					// the next item instead of returning null.
					if (subProject.Kind == "{66A26720-8FB5-11D2-AA7E-00C04F688DDE}")
					{
						subProject = VsHelpers.FindProjectByName(projectItem.SubProject, uniqueName);
						if (subProject == null)
						{
							continue;
						}
						return subProject;
					}
					else
					{
						if (subProject.UniqueName == uniqueName)
						{
							return subProject;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Wraps the IUnknown pointer in a runtime callable wrapper, which holds its own reference,
		/// so the raw reference is released in finally.
		/// </summary>
		private static object QueryService(Microsoft.VisualStudio.OLE.Interop.IServiceProvider serviceProvider, Guid serviceGuid, bool unique)
		{
			Guid iID_IUnknown = VSConstants.IID_IUnknown;
			IntPtr intPtr = IntPtr.Zero;
			object result = null;
			// HRESULTs of zero or above are success codes; a failed call or a null pointer returns
			// null.
			if (serviceProvider.QueryService(ref serviceGuid, ref iID_IUnknown, out intPtr) >= 0 && intPtr != IntPtr.Zero)
			{
				try
				{
					if (unique)
					{
						result = Marshal.GetUniqueObjectForIUnknown(intPtr);
					}
					else
					{
						result = Marshal.GetObjectForIUnknown(intPtr);
					}
				}
				finally
				{
					Marshal.Release(intPtr);
				}
			}
			return result;
		}
	}
}
