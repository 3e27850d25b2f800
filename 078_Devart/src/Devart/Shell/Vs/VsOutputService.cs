/*
 * Writes text to Visual Studio Output window panes, creating each pane on first use and caching it
 * by name. GetVsPane looks a name up first in the calling thread's redirections set by
 * RedirectThreadOutput, then in the cache, and only then asks the Output window to get or create a
 * pane, captioned with the text registered earlier through AddPane. OutputString puts a time
 * banner before each message unless the pane was added without time or a group opened by
 * StartGroup is still open on it. The pane cache and the redirect map are read and written under
 * one lock.
 */
using System;
using Microsoft.VisualStudio.Shell.Interop;
using System.Collections;
using System.Text;
using Microsoft.VisualStudio;
using Devart.Shell.Controls;
using Devart.Shell.Utils;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace Devart.Shell.Vs
{
	internal class VsOutputService : IOutputService, IVsOutputService
	{
		private IVsOutputWindow outWindow;
		private VsToolWindow window;
		/// <summary>
		/// Maps the caller's pane name to its Output window pane; GetVsPane fills it and Unload
		/// empties it.
		/// </summary>
		private Hashtable panes;
		/// <summary>
		/// Captions from AddPane keyed by pane name; GetVsPane removes an entry once it has used it
		/// to create the pane.
		/// </summary>
		private Hashtable paneNames;
		/// <summary>
		/// Lower-cased names of panes added with showTime false, matched against the lower-cased
		/// name in OutputString.
		/// </summary>
		private List<string> noTimePanes;
		/// <summary>
		/// Per-thread overrides that send a pane name to a pane supplied by that thread instead of
		/// the shared one.
		/// </summary>
		private Dictionary<Thread, Dictionary<string, IVsOutputWindowPane>> redirectMap;
		private readonly object syncRoot = new object();

		/// <summary>
		/// Open-group depth per pane name, compared case-insensitively; any depth above zero
		/// suppresses the time banner.
		/// </summary>
		private Dictionary<string, int> isGroup = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

		public VsOutputService(IVsServiceProvider serviceProvider)
		{
			if (serviceProvider == null)
				throw new ArgumentNullException("serviceProvider");
			outWindow = (IVsOutputWindow)serviceProvider.GetService(typeof(SVsOutputWindow));
			window = (VsToolWindow)ServiceManager.Windows.FindToolWindow(ToolWindows.Output);
			panes = new Hashtable();
			paneNames = new Hashtable();
			noTimePanes = new List<string>();
			redirectMap = new Dictionary<Thread, Dictionary<string, IVsOutputWindowPane>>();
		}

		#region IOutputService Members
		/// <summary>
		/// Each StartGroup raises the depth by one and each EndGroup lowers it, so two starts and
		/// one end leave depth 1 and still no banner.
		/// </summary>
		private void BeginGroup(string paneName)
		{
			int value = 0;
			isGroup.TryGetValue(paneName, out value);
			value = value + 1;
			isGroup[paneName] = value;
		}

		private void EndGroup(string paneName)
		{
			int value = 0;
			isGroup.TryGetValue(paneName, out value);
			// Ending more groups than were started on a pane throws instead of letting the depth
			// go negative.
			if (value == 0)
				throw new InvalidOperationException("The output group cannot be ended, because it's not started.");
			value = value - 1;
			isGroup[paneName] = value;
		}

		private bool GetIsGroup(string paneName)
		{
			int value;
			return isGroup.TryGetValue(paneName, out value) && value > 0;
		}

		private IVsOutputWindowPane GetVsPane(string paneName)
		{
			lock (syncRoot)
			{
				IVsOutputWindowPane pane = null;
				Dictionary<string, IVsOutputWindowPane> dic;
				// Redirections are checked only for the calling thread, so other threads keep
				// writing to the shared pane.
				if (redirectMap.TryGetValue(Thread.CurrentThread, out dic) && dic.TryGetValue(paneName, out pane))
					return pane;
				pane = panes[paneName] as IVsOutputWindowPane;
				if (pane == null)
				{
					Guid guid = Guid.Empty;
					string text = paneName;
					if (paneNames.ContainsKey(paneName))
						text = (string)paneNames[paneName];
					paneNames.Remove(paneName);
					text = ShellSR.OutputPaneNamePrefix + text;
					// General and Debug map to the Output window's built-in panes; any other name
					// gets a fresh GUID each time the cache misses.
					if (paneName == "General")
						guid = VSConstants.GUID_OutWindowGeneralPane;
					else if (paneName == "Debug")
						guid = VSConstants.GUID_OutWindowDebugPane;
					else
						guid = Guid.NewGuid();
					// GetPane first so an existing built-in pane is reused; CreatePane runs only
					// when none is found, making the pane visible and not cleared with the
					// solution.
					outWindow.GetPane(ref guid, out pane);
					if (pane == null)
					{
						outWindow.CreatePane(ref guid, text, 1, 0);
						outWindow.GetPane(ref guid, out pane);
					}
					panes.Add(paneName, pane);
				}
				return pane;
			}
		}

		public string ActivePane
		{
			get
			{
				// The getter always returns an empty string; only the setter does anything,
				// activating the named pane.
				return String.Empty;
			}
			set
			{
				IVsOutputWindowPane pane = GetVsPane(value);
				if (pane != null)
					pane.Activate();
			}
		}

		public IWindow Window
		{
			get
			{
				return window;
			}
		}

		public void OutputString(string paneName, string text)
		{
			OutputString(paneName, text, true);
		}

		public void OutputString(string paneName, string text, bool activatePane)
		{
			IVsOutputWindowPane pane = GetVsPane(paneName);
			if (pane != null)
			{
				StringBuilder sb = new StringBuilder(text.Length + 16);
				// Lower-cased to match the entries in noTimePanes.
				paneName = paneName.ToLowerInvariant();
				bool showTime = !noTimePanes.Contains(paneName) && (bool)ServiceManager.Options.GetValue("Shell", "ShowEventTime");
				// With ShowEventTime on and no open group, "Done" is written as an empty line, "-
				// 10:15:02 -", then "Done"; inside a group only "Done" and a line break.
				if (showTime && !GetIsGroup(paneName))
					sb.AppendLine().Append("- ").Append(DateTime.Now.ToLongTimeString()).Append(" -").AppendLine();
				sb.Append(text).AppendLine();
				pane.OutputStringThreadSafe(sb.ToString());
				if (activatePane)
					pane.Activate();
			}
		}

		public void OutputErrorString(string paneName, string text, IError error)
		{
			this.OutputString(paneName, text);
		}

		public void AddPane(string paneName, string caption, int iconIndex, bool showTime)
		{
			// The first AddPane for a name wins; later calls, including their showTime, are
			// ignored.
			if (paneNames[paneName] == null)
			{
				paneNames.Add(paneName, caption);
				if (!showTime)
					noTimePanes.Add(paneName.ToLowerInvariant());
			}
		}

		public void Clear(string paneName)
		{
			IVsOutputWindowPane pane = GetVsPane(paneName);
			if (pane != null)
				pane.Clear();
		}

		public void SetScroll(string pane, bool enabled)
		{
		}

		public void StartGroup(string paneName, string startText, bool activatePane)
		{
			IVsOutputWindowPane pane = GetVsPane(paneName);
			if (pane != null)
			{
				// The start text is written before the depth rises, so it can still get a time
				// banner; in EndGroup below the end text is written while the group still counts,
				// so it gets none.
				this.OutputString(paneName, startText, activatePane);
				this.BeginGroup(paneName);
			}
		}

		public void EndGroup(string paneName, string endText, bool activatePane)
		{
			IVsOutputWindowPane pane = GetVsPane(paneName);
			if (pane != null)
			{
				this.OutputString(paneName, endText, activatePane);
				this.EndGroup(paneName);
			}
		}

		public void Unload()
		{
			if (panes != null)
			{
				panes.Clear();
				panes = null;
			}
			if (redirectMap != null)
			{
				redirectMap.Clear();
				redirectMap = null;
			}
		}

		/// <summary>
		/// A null pane removes the thread's redirection for that name and drops the thread's map
		/// when it becomes empty; a null pane for a thread with no map does nothing.
		/// </summary>
		public void RedirectThreadOutput(string paneName, IVsOutputWindowPane pane)
		{
			Thread thrd = Thread.CurrentThread;
			Dictionary<string, IVsOutputWindowPane> map;
			lock (syncRoot)
			{
				if (!redirectMap.TryGetValue(thrd, out map))
				{
					if (pane == null)
						return;
					map = new Dictionary<string, IVsOutputWindowPane>();
					redirectMap[thrd] = map;
				}
				if (pane == null)
				{
					map.Remove(paneName);
					if (map.Count == 0)
						redirectMap.Remove(thrd);
				}
				else
					map[paneName] = pane;
			}
		}
		#endregion
	}
}
