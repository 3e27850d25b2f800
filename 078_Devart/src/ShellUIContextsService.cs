/*
 * Saves UI context registrations to a stream and rebuilds contexts from it. SaveToCache writes
 * each pending ContextRegistration as a name, an id, a counted list of command bar names and a
 * counted list of tool window ids, then drops the pending table. LoadFromCache reads the same
 * layout back, creating one context per record and attaching only the command bars and tool
 * windows that can be found. ContextRegistration is the per-context record gathered before
 * contexts exist, and it keeps its names and ids free of duplicates.
 */
#region Using Directives
using System;
using System.Collections;
using System.IO;

using Devart.Shell;
using Devart.Shell.Utils;
#endregion

/// <summary>
/// UI contexts service that stores its registrations in the cache.
/// </summary>
internal class UIContextCache : UIContextsService, ICacheable
{
	#region IShellCacheable Members

	public virtual void LoadFromCache(Stream stream)
	{
		// Initializing first makes sure contexts exists before records are added to it; Initialize
		// may also apply registrations that are already pending.
		if (!isInitialized)
		{
			isInitialized = true;
			Initialize();
		}

		// The layout must match SaveToCache: an int count, then per context a string name, a Guid
		// id, an int bar count with that many names, and an int window count with that many Guids.
		int length = StreamHelper.ReadInt(stream);
		for (int i = 0; i < length; i++)
		{
			string name = StreamHelper.ReadString(stream);
			Guid id = StreamHelper.ReadGuid(stream);
			// NewContext throws if a context with this name already exists, for example one
			// created from pending registrations during Initialize.
			IUIContext context = contexts.NewContext(name, id);
			
			int menusCount = StreamHelper.ReadInt(stream);
			for (int j = 0; j < menusCount; j++)
			{
				string menuName = StreamHelper.ReadString(stream);
				// A missing command bar is skipped, but its name has already been read, so the
				// stream stays aligned for the next field.
				ICommandBar menu = ServiceManager.CommandBars[menuName];
				if (menu != null)
					context.CommandBars.Add(menu);
				}

			int windowsCount = StreamHelper.ReadInt(stream);
			for (int j = 0; j < windowsCount; j++)
			{
				Guid guid = StreamHelper.ReadGuid(stream);
				IToolWindow toolWindow = ServiceManager.Windows.FindToolWindow(guid);
				if (toolWindow != null)
					context.ToolWindows.Add(toolWindow);
			}
		}
	}

	public virtual void SaveToCache(Stream stream)
	{
		// Names that are not in the command bar table are dropped before writing; the loop runs
		// backwards so RemoveAt does not shift entries not yet visited.
		CommandBarService manager = ServiceManager.CommandBars as CommandBarService;
		if (manager != null)
			foreach (string key in pendingRegistrations.Keys)
			{
				ContextRegistration data = pendingRegistrations[key] as ContextRegistration;
				for (int i = data.commandBarNames.Count - 1; i >= 0; i--)
					if (!manager.ExistsInCommandBarTable((string)data.commandBarNames[i]))
						data.commandBarNames.RemoveAt(i);
			}
		ICollection contexts = pendingRegistrations.Values;
		StreamHelper.WriteInt(stream, contexts.Count);
		foreach (ContextRegistration context in contexts)
		{
			StreamHelper.WriteString(stream, context.contextName);
			StreamHelper.WriteGuid(stream, context.contextId);
			StreamHelper.WriteInt(stream, context.commandBarNames.Count);
			foreach (string menuName in context.commandBarNames)
				StreamHelper.WriteString(stream, menuName);
			StreamHelper.WriteInt(stream, context.toolWindowIds.Count);
			foreach (Guid guid in context.toolWindowIds)
				StreamHelper.WriteGuid(stream, guid);
		}
		pendingRegistrations.Clear();
		pendingRegistrations = null;
	}

	public void DiscardLoadedData()
	{
	}

	#endregion
}

internal sealed class ContextRegistration
{
	public string contextName;
	public Guid contextId;
	public ArrayList commandBarNames;
	public ArrayList toolWindowIds;

	public ContextRegistration(string name, Guid id)
	{
		contextName = name;
		contextId = id;
		commandBarNames = new ArrayList();
		toolWindowIds = new ArrayList();
	}

	/// <summary>
	/// Duplicates are ignored, so repeated auto-visibility calls for the same bar store it once.
	/// </summary>
	public void AddCommandBarName(string commandBarName)
	{
		if (commandBarNames.Contains(commandBarName))
			return;
		commandBarNames.Add(commandBarName);
	}
	
	public void AddToolWindowId(Guid toolWindowID)
	{
		if (toolWindowIds.Contains(toolWindowID))
			return;
		toolWindowIds.Add(toolWindowID);
	}
}
