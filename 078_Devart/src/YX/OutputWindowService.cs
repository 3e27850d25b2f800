/*
 * Writes text to Visual Studio Output window panes addressed by name, creating each pane on first
 * use and caching it. Every write, clear or group call resolves its pane through GetPane. GetPane
 * first checks overrides that the calling thread installed with RedirectThreadOutput, and then the
 * shared cache. A caption from RegisterPane only takes effect if it is registered before the
 * pane's first use, while the no-timestamp setting applies to any later write. A group depth kept
 * per lowercased pane name suppresses the timestamp header on lines written inside a
 * StartGroup/EndGroup pair. Unload empties and drops the pane caches.
 */
namespace YX
{
	using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.Shell;
	using Microsoft.VisualStudio.Shell.Interop;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Security;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	using System.Text;
	using System.Threading;
	using Devart.Shell;
	using Devart.Shell.Vs;
	internal class OutputWindowService : IOutputService, IService, IVsOutputService
	{
      private IVsOutputWindow outputWindow;

      /// <summary>
      /// Returned by Window; looked up once at construction and not refreshed afterwards.
      /// </summary>
      private nLa toolWindow;

      /// <summary>
      /// Maps the pane name exactly as callers pass it, case kept, to its pane. Only GetPane fills
      /// it, while holding a lock on this table.
      /// </summary>
      private Hashtable panes;

      /// <summary>
      /// Maps a pane name to the display caption set by RegisterPane. GetPane removes the entry
      /// once it has created the pane from it.
      /// </summary>
      private Hashtable paneCaptions;

      /// <summary>
      /// Lowercased names of panes registered with showTime false; OutputString compares them
      /// against the lowercased pane name.
      /// </summary>
      private List<string> panesWithoutTime;

      /// <summary>
      /// Nesting depth of open output groups per lowercased pane name; a missing key means depth
      /// zero.
      /// </summary>
      private Dictionary<string, int> groupDepths = new Dictionary<string, int>();

      /// <summary>
      /// Per-thread pane overrides, keyed by thread and then by pane name. GetPane consults them
      /// before the shared cache, and every access locks this dictionary.
      /// </summary>
      private Dictionary<Thread, Dictionary<string, IVsOutputWindowPane>> threadPanes;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public OutputWindowService(IVsServiceProvider serviceProvider)
		{
			if (serviceProvider == null)
			{
				throw new ArgumentNullException("serviceProvider");
			}
         outputWindow = (IVsOutputWindow)((System.IServiceProvider)serviceProvider).GetService(typeof(SVsOutputWindow));
         toolWindow = (nLa)ServiceManager.Windows.FindToolWindow(lm.SIq);
         panes = new Hashtable();
         paneCaptions = new Hashtable();
         panesWithoutTime = new List<string>();
         threadPanes = new Dictionary<Thread, Dictionary<string, IVsOutputWindowPane>>();
      }

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void IncrementGroupDepth(string paneName)
		{
			int num = 0;
            groupDepths.TryGetValue(paneName, out num);
			num++;
			groupDepths[paneName] = num;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DecrementGroupDepth(string paneName)
		{
			int num = 0;
            groupDepths.TryGetValue(paneName, out num);
			// A depth of zero means no group is open, so an EndGroup without a matching StartGroup
			// throws here after its text has already been written.
			if (num == 0)
			{
				throw new InvalidOperationException("The output group cannot be ended, because it's not started.");
			}
			else
			{
				num--;
				groupDepths[paneName] = num;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsInGroup(string paneName)
		{
			int num;
            return groupDepths.TryGetValue(paneName, out num) && num > 0;
		}

		/// <summary>
		/// Resolves a name to a pane: a thread override wins, then the cached pane, and otherwise a
		/// new pane is created. The cache is read without a lock and read again under the lock, so
		/// two threads asking for the same new name create it only once.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
      private IVsOutputWindowPane GetPane(string name)
		{
			IVsOutputWindowPane iVsOutputWindowPane = null;
			Dictionary<string, IVsOutputWindowPane> dictionary;
            lock (threadPanes)
            {
                if (threadPanes.TryGetValue(Thread.CurrentThread, out dictionary) && dictionary.TryGetValue(name, out iVsOutputWindowPane))
                {
                    return iVsOutputWindowPane;
                }
            }
            iVsOutputWindowPane = (IVsOutputWindowPane)panes[name];
			if (iVsOutputWindowPane == null)
			{
				lock (panes)
				{
                    iVsOutputWindowPane = (IVsOutputWindowPane)panes[name];
					if (iVsOutputWindowPane != null)
					{
						return iVsOutputWindowPane;
					}
					Guid rguidPane = Guid.Empty;
					string paneName = name;
					if (paneCaptions.ContainsKey(name))
					{
                        paneName = (string)paneCaptions[name];
					}
					paneCaptions.Remove(name);
					// The caption is the registered one if any, else the name itself, and always
					// gets the shell prefix. A caption registered after this point is not used
					// while the pane stays cached.
					paneName = ShellSR.OutputPaneNamePrefix + paneName;
					// "General" and "Debug" reuse the Output window's built-in panes. Any other
					// name gets a fresh GUID, so the probe below finds nothing and a new pane is
					// created.
					if (name == "General")
					{
						rguidPane = VSConstants.GUID_OutWindowGeneralPane;
					}
					else if (name == "Debug")
					{
						rguidPane = VSConstants.GUID_OutWindowDebugPane;
					}
					else
					{
						rguidPane = Guid.NewGuid();
					}
                    outputWindow.GetPane(ref rguidPane, out iVsOutputWindowPane);
					if (iVsOutputWindowPane == null)
					{
                        // The 1 and 0 are the initially-visible and clear-with-solution flags, so
                        // the new pane shows at once and keeps its text when the solution closes.
                        outputWindow.CreatePane(ref rguidPane, paneName, 1, 0);
                        outputWindow.GetPane(ref rguidPane, out iVsOutputWindowPane);
					}
                    // Hashtable.Add throws on a duplicate key; the second lookup under the lock
                    // keeps that from happening.
                    panes.Add(name, iVsOutputWindowPane);
                }
            }
            return iVsOutputWindowPane;
		}

		public string ActivePane
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return string.Empty;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				IVsOutputWindowPane iVsOutputWindowPane = GetPane(value);
				if (iVsOutputWindowPane != null)
				{
					iVsOutputWindowPane.Activate();
				}
			}
		}

		public IWindow Window
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
                return toolWindow;
            }
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OutputString(string paneName, string text)
		{
			OutputString(paneName, text, true);
		}

		/// <summary>
		/// Each write goes out as one string: an optional timestamp header, then the text and a
		/// line break. With ShowEventTime on, a pane not registered with showTime false and no open
		/// group, the text "Done" becomes a blank line, "- &lt;long time&gt; -", a line break,
		/// "Done" and a line break. Nothing is written when no pane is obtained.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OutputString(string paneName, string text, bool activate)
		{
			IVsOutputWindowPane iVsOutputWindowPane = GetPane(paneName);
			if (iVsOutputWindowPane != null)
			{
				StringBuilder stringBuilder = new StringBuilder(text.Length + 16);
				// Lowercased only for the timestamp and group checks; the pane was already
				// resolved with the name as given.
				paneName = paneName.ToLowerInvariant();
				// The option is read on every write, so changing ShowEventTime affects the very
				// next line.
				if (!panesWithoutTime.Contains(paneName) && (bool)Devart.Shell.ServiceManager.Options.GetValue("Shell", "ShowEventTime") && !IsInGroup(paneName))
				{
					stringBuilder.AppendLine().Append("- ").Append(DateTime.Now.ToLongTimeString()).Append(" -")
						.AppendLine();
				}
				stringBuilder.Append(text).AppendLine();
				iVsOutputWindowPane.OutputStringThreadSafe(stringBuilder.ToString());
				if (activate)
				{
					iVsOutputWindowPane.Activate();
				}
			}
		}

		/// <summary>
		/// The error object is not used; the text is written like any other line and activates the
		/// pane.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OutputErrorString(string paneName, string text, IError error)
		{
			OutputString(paneName, text);
		}

		/// <summary>
		/// A registration is ignored while a caption for the same name is still pending, so the
		/// first caption and showTime choice win until GetPane consumes the caption.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RegisterPane(string name, string caption, int imageIndex, bool showTime)
		{
			if (paneCaptions[name] == null)
			{
				paneCaptions.Add(name, caption);
				if (!showTime)
				{
					panesWithoutTime.Add(name.ToLowerInvariant());
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Clear(string paneName)
		{
			IVsOutputWindowPane iVsOutputWindowPane = GetPane(paneName);
			if (iVsOutputWindowPane != null)
			{
				iVsOutputWindowPane.Clear();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetScroll(string paneName, bool enable)
		{
		}

		/// <summary>
		/// The opening text is written before the depth rises, so it gets a timestamp header, while
		/// lines written afterwards up to the matching EndGroup do not. Depths nest: two StartGroup
		/// calls need two EndGroup calls before timestamps return.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void StartGroup(string paneName, string text, bool activate)
		{
			if (GetPane(paneName) != null)
			{
				OutputString(paneName, text, activate);
				IncrementGroupDepth(paneName.ToLowerInvariant());
			}
		}

		/// <summary>
		/// The closing text is written while the group is still open, so it has no header. The
		/// depth then drops, or InvalidOperationException is thrown if no group was open.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EndGroup(string paneName, string text, bool activate)
		{
			if (GetPane(paneName) != null)
			{
				OutputString(paneName, text, activate);
				DecrementGroupDepth(paneName.ToLowerInvariant());
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Unload()
		{
			if (panes != null)
			{
				panes.Clear();
				panes = null;
			}
			if (threadPanes != null)
			{
				threadPanes.Clear();
				threadPanes = null;
			}
		}

		/// <summary>
		/// Installs or removes a pane override for the calling thread only. A non-null pane
		/// replaces any existing one for the name. Null removes it and drops the thread's map once
		/// that map is empty. Other threads keep resolving the name through the shared cache.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
      public void RedirectThreadOutput(string name, IVsOutputWindowPane outputPane)
		{
			Thread currentThread = Thread.CurrentThread;
			Dictionary<string, IVsOutputWindowPane> dictionary;
            lock (threadPanes)
            {
                if (!threadPanes.TryGetValue(currentThread, out dictionary))
                {
                    if (outputPane == null)
                    {
                        return;
                    }
                    dictionary = new Dictionary<string, IVsOutputWindowPane>();
                    threadPanes[currentThread] = dictionary;
                }
                if (outputPane == null)
                {
                    dictionary.Remove(name);
                    if (dictionary.Count == 0)
                    {
                        threadPanes.Remove(currentThread);
                        return;
                    }
                }
                else
                {
                    dictionary[name] = outputPane;
                }
            }
		}
	}
}
