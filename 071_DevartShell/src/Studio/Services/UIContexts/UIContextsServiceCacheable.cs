/*
 * Saves and restores each UI context's bar names and tool window ids through a cache stream. The
 * layout is a context count, then per context its name, a bar count with bar names, and a tool
 * window count with GUIDs. LoadFromCache reads this in the same order SaveToCache writes it.
 */
namespace Devart.Shell.Studio.Services.UIContexts
{
	using System;
	using System.IO;
	using System.Linq;
	using Devart.Shell.Common;

	/// <summary>
	/// The service allows to control the visibility of busybars and toolwindows in accordance with the user mode.
	/// </summary>
	public class UIContextsServiceCacheable : UIContextsService, ICacheable
	{
		/// <inheritdoc/>
		public void LoadFromCache(Stream stream)
		{
			int contextCount = StreamHelper.ReadInt(stream);
			for (int i = 0; i < contextCount; i++)
			{
				string name = StreamHelper.ReadString(stream);
				var context = FindContext(name);
				for (int barsCount = StreamHelper.ReadInt(stream), j = 0; j < barsCount; j++)
				{
					context.AddBar(StreamHelper.ReadString(stream));
				}

				for (int toolWindowsCount = StreamHelper.ReadInt(stream), j = 0; j < toolWindowsCount; j++)
				{
					context.AddToolWindow(StreamHelper.ReadGuid(stream));
				}
			}
		}

		/// <inheritdoc/>
		public void SaveToCache(Stream stream)
		{
			// With no contexts nothing is written, not even a zero count.
			if (Contexts.Count == 0)
			{
				return;
			}

			// Non-permanent bars are removed from the live contexts before writing, so saving also
			// changes the service's state. ToArray copies the names so the removal does not modify
			// the list being enumerated.
			var cmdBarService = ServiceManager.CommandBars as Commands.CommandBarsService;
			if (cmdBarService != null)
			{
				foreach (var context in Contexts)
				{
					foreach (string name in context.CommandBarNames.Where(bar => !cmdBarService.IsPermanentBar(bar)).ToArray())
					{
						context.RemoveBar(name);
					}
				}
			}

			StreamHelper.WriteInt(stream, Contexts.Count);
			foreach (var context in Contexts)
			{
				StreamHelper.WriteString(stream, context.Name);
				StreamHelper.WriteInt(stream, context.CommandBarNames.Count);
				foreach (string name in context.CommandBarNames)
				{
					StreamHelper.WriteString(stream, name);
				}

				StreamHelper.WriteInt(stream, context.ToolWindowIds.Count);
				foreach (Guid id in context.ToolWindowIds)
				{
					StreamHelper.WriteGuid(stream, id);
				}
			}
		}

		/// <inheritdoc/>
		/// <remarks>Not supported.</remarks>
		public void DiscardLoadedData()
		{
		}
	}
}
