/*
 * Writes numbered lines to named panes of an output window. A pane is created on first use, and a
 * counter per pane makes its lines run 1, 2, 3. When called from another thread, OutputString
 * hands the write to ServiceManager.SyncInvoke, and WriteString then does the work. After Unload
 * sets the shutdown flag, every later write is dropped, including writes that were already queued.
 * Grouping, clearing, scrolling and error output are accepted but do nothing.
 */
using System;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using System.Collections.Generic;
using EnvDTE;
using EnvDTE80;
using Devart.Shell;
using Devart.Shell.Utils;
using eAhcE7r0t84d0WVJ8l8;

using global::System.Runtime.CompilerServices;
using global::System.Runtime.InteropServices;

namespace OutputService
{
	internal class OutputWindowService : global::System.Object, IOutputService, IService                    
	{
		private DTE2 dte;
		private DTEEvents dteEvents;
		private eAhcE7r0t84d0WVJ8l8.OutputWindow outputWindow;
		/// <summary>
		/// Holds the next line number for each pane name. A name not yet in the map starts at 1.
		/// </summary>
		private Dictionary<string, int> paneLineNumbers;
		private bool isShuttingDown;

		public void Unload()
		{
			this.OnBeginShutdown();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnBeginShutdown()
		{
			this.isShuttingDown = true;
		}

		private OutputWindowPane FindPane(string name)
		{
			// Searches linearly for an exact, case-sensitive name match, and returns null when no
			// pane matches.
			foreach(OutputWindowPane p in this.outputWindow.HdgVzH1DFE().OutputWindowPanes)
				if(p.Name == name)
					return p;
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void WriteString(string name, string str, bool bShow)
		{
			// Null or empty pane names are ignored, so no unnamed pane is created.
			if(this.isShuttingDown || string.IsNullOrEmpty(name))
				return;
			OutputWindowPane outwindowpane = this.outputWindow.HdgVzH1DFE().ActivePane;
			// If the active pane is not the target pane, an existing pane with that name is used,
			// or one is added, for this write.
			if(outwindowpane == null || outwindowpane.Name != name)
			{
				outwindowpane = this.FindPane(name) ?? this.outputWindow.HdgVzH1DFE().OutputWindowPanes.Add(name);
			}
			if(bShow)
				outwindowpane.Activate();
			int i;
			// Example: the first write of "done" to pane "Build" outputs "1. done" followed by a
			// newline, then stores 2 for "Build".
			if(!this.paneLineNumbers.TryGetValue(name, out i))
				i = 1;
			string numberedLine = string.Format("{0}. {1}{2}",
				i, str, Environment.NewLine);
			outwindowpane.OutputString(numberedLine);
			this.paneLineNumbers[name] = i + 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Clear(string name)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EndGroup(string name, string TaskName, bool showWindow)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OutputErrorString(string PaneName, string outstr, IError Error)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OutputString(string name, string str, bool showWindow)
		{
			ISynchronizeInvokeEx si = ServiceManager.SyncInvoke;
            if (si.InvokeRequired)
            {
                // BeginInvoke returns at once, so a write from another thread runs after this
                // method has already returned.
                si.BeginInvoke(new Action<string, string, bool>(this.WriteString), new object[] { name, str, showWindow });
                return;
            }
			this.WriteString(name, str, showWindow);
		}

		public string ActivePane
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				OutputWindowPane wp = this.outputWindow.HdgVzH1DFE().ActivePane;
				if(wp == null)
					return string.Empty;
				return wp.Name;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set {}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetScroll(string name, bool bEnable)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void StartGroup(string name, string TaskName, bool showWindow)
		{
		}

		public IWindow Window
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.outputWindow; }
		}
	}
}
