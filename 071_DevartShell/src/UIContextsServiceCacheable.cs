/*
 * Saves the registered UI contexts, with their command bar names and tool window Guids, to a
 * binary cache stream and rebuilds contexts from it. The format is a context count, then for each
 * context a name, a Guid, a bar count with bar names, and a tool window count with Guids.
 * LoadFromCache initializes the service once and skips bars or windows that no longer exist.
 * SaveToCache first drops bars missing from the command bar table, writes the contexts, and then
 * releases the registered context table.
 */
using System;
using System.IO;
using System.Collections;
using Devart.Shell.Common;

namespace Devart.Shell
{
	// base class for def mapping scheme and UI contexts cache
	
	internal class UIContextsServiceCacheable : UIContextsService, ICacheable
	{
		#region ICacheable Members

		public virtual void LoadFromCache(Stream stream)
		{
			// Initialization runs only on the first load through this flag, before any contexts
			// are added.
			if (!initialized)
			{
				initialized = true;
				this.Initialize();
			}
			
			// Reads must follow the exact order written by SaveToCache, or every later value is
			// misread.
			int regCount = StreamHelper.ReadInt(stream);
			for (int i = 0; i < regCount; i++)
			{
				string name = StreamHelper.ReadString(stream);
				Guid reg = StreamHelper.ReadGuid(stream);
				IUIContext uiContext = uicontexts.Add(name, reg);
				
				int cmdBarCount = StreamHelper.ReadInt(stream);
				for (int j = 0; j < cmdBarCount; j++)
				{
					string barName = StreamHelper.ReadString(stream);
					ICommandBar bar = ServiceManager.CommandBars[barName];
					// Bars and tool windows not found now are skipped, but their values are still
					// read so the stream stays aligned.
					if (bar != null)
					{
						uiContext.CommandBars.Add(bar);
					}
				}
				
				int toolCount = StreamHelper.ReadInt(stream);
				for (int j = 0; j < toolCount; j++)
				{
					Guid guid = StreamHelper.ReadGuid(stream);
					IToolWindow toolWindow = ServiceManager.Windows.FindToolWindow(guid);
					if (toolWindow != null)
					{
						uiContext.ToolWindows.Add(toolWindow);
					}
				}
			}
		}

		public virtual void SaveToCache(Stream stream)
		{
			CommandBarService cmdService = ServiceManager.CommandBars as CommandBarService;
			
			// After one save the table is null, so later calls write nothing.
			if (this.registeredContexts == null) return;
			// before saving contexts, remove all command bars that do not exist
			if (cmdService != null)
			{
				foreach (string contextName in this.registeredContexts.Keys)
				{
					CommandContextInfo cmdInfo = this.registeredContexts[contextName] as CommandContextInfo;
					// Iterates backwards so that RemoveAt does not shift entries that have not
					// been checked yet.
					for (int j = cmdInfo.AttachedBars.Count - 1; j >= 0; j--)
					{
						if (!cmdService.ExistsInCommandBarTable((string)cmdInfo.AttachedBars[j]))
						{
							cmdInfo.AttachedBars.RemoveAt(j);
						}
					}
				}
			}
					
			ICollection contexts = this.registeredContexts.Values;
			StreamHelper.WriteInt(stream, contexts.Count);
			
			foreach(CommandContextInfo cmdInfo in contexts)
			{
				StreamHelper.WriteString(stream, cmdInfo.Name);
				StreamHelper.WriteGuid(stream, cmdInfo.Id);
				StreamHelper.WriteInt(stream, cmdInfo.AttachedBars.Count);
				foreach (string barName in cmdInfo.AttachedBars)
				{
					StreamHelper.WriteString(stream, barName);
				}
				StreamHelper.WriteInt(stream, cmdInfo.AttachedToolWindows.Count);
				foreach (Guid guid in cmdInfo.AttachedToolWindows)
				{
					StreamHelper.WriteGuid(stream, guid);
				}
					
			}
			
			// The registered contexts are released after writing, so context data gathered before
			// the save is not kept.
			this.registeredContexts.Clear();
			this.registeredContexts = null;
		}

		/// <summary>
		/// Empty. Loading keeps no separate data to discard.
		/// </summary>
		public void DiscardLoadedData()
		{
		}
		#endregion
	}
}
