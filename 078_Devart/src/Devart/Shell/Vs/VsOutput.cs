/*
 * Writes shell output into IDE Output window panes, creating panes on first use and caching them
 * by the shell's pane name. DangerousGetOutput resolves a name to a pane, looking first at
 * per-thread redirections made through RedirectThreadOutput, then at the cache, and otherwise
 * creating the pane with the title registered by AddPane. OutputString adds a timestamp header
 * unless the pane was registered as hidden or is inside a StartGroup/EndGroup block, counted per
 * pane name ignoring case. Unload drops the cache and the redirections.
 */
using System;
using System.Runtime.InteropServices;
using System.Resources;
using System.Collections.Generic;
using System.Collections;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.Shell.Vs
{
    using Devart.Shell;
    using System.Threading;
    using System.Text;

    class VsOutput : IOutputService, IVsOutputService
    {

        #region Constructor
        public VsOutput(IVsServiceProvider serviceProvider)
        {
            if (serviceProvider == null)
                throw new ArgumentNullException("serviceProvider");

            _outputWindow = (IVsOutputWindow)serviceProvider.GetService(typeof(SVsOutputWindow));
            _outputWindowHolder = (VsBaseToolWindow)ServiceManager.Windows.FindToolWindow(DefaultToolWindows.Output);
            _outputWindows = new Hashtable();
            _panesName = new Hashtable();
            _outputGroups = new List<string>();
            _threadRedirectes = new Dictionary<Thread, Dictionary<string, IVsOutputWindowPane>>();
        }

        #endregion

        private Microsoft.VisualStudio.Shell.Interop.IVsOutputWindow _outputWindow;

        private VsBaseToolWindow _outputWindowHolder;
        /// <summary>
        /// Pane name to IVsOutputWindowPane, filled by DangerousGetOutput and read without a lock
        /// on the fast path.
        /// </summary>
        private Hashtable _outputWindows;
        /// <summary>
        /// Pane name to display title from AddPane; an entry is removed once its pane is created.
        /// </summary>
        private Hashtable _panesName;
        /// <summary>
        /// Lower-cased names of panes registered as not visible by default; these panes never get
        /// timestamp headers.
        /// </summary>
        private List<string> _outputGroups;

        // for StartGroup and EndGroup
        private Dictionary<string, int> _groupCounters = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase); 

        private void StartGroupCounter(string groupName)
        {
            int counter = 0;
            _groupCounters.TryGetValue(groupName, out counter);

            counter++;
            _groupCounters[groupName] = counter;
        }

        private void EndGroupCounter(string groupName)
        {
            int counter = 0;
            _groupCounters.TryGetValue(groupName, out counter);

            // Ending a group that has no open start throws, after EndGroup has already written its
            // text.
            if (counter == 0)
                throw new InvalidOperationException("The output group cannot be ended, because it's not started.");

            counter--;
            _groupCounters[groupName] = counter;
        }

        private bool InGroup(string groupName)
        {
            int counter = 0;
            return _groupCounters.TryGetValue(groupName, out counter) && counter > 0;
        }

        /// <summary>
        /// Per-thread overrides: a pane name written from a thread listed here goes to the pane
        /// that thread registered.
        /// </summary>
        Dictionary<Thread, Dictionary<string, IVsOutputWindowPane>> _threadRedirectes;

        /// <summary>
        /// Redirections win over the cache, so a thread can divert a pane without affecting other
        /// threads.
        /// </summary>
        IVsOutputWindowPane DangerousGetOutput(string pane)
        {
            IVsOutputWindowPane windw = null;
            Dictionary<string, IVsOutputWindowPane> threadMap;
            lock (_threadRedirectes)
            {
                if (_threadRedirectes.TryGetValue(Thread.CurrentThread, out threadMap) && threadMap.TryGetValue(pane, out windw))
                    return windw;
            }

            windw = _outputWindows[pane] as IVsOutputWindowPane;
            if (windw == null)
            {
                // The cache is checked again under the lock so that two threads missing it at once
                // create only one pane.
                lock (_outputWindows)
                {
                    windw = _outputWindows[pane] as IVsOutputWindowPane;
                    if (windw != null)
                        return windw;

                    Guid guid = Guid.Empty;
                    string paneName = pane;
                    if (_panesName.ContainsKey(pane))
                        paneName = (string)_panesName[pane];
                    _panesName.Remove(pane);
                    // The display title is the registered title, or the name itself, with the
                    // shell's prefix added.
                    paneName = ShellSR.OutputPaneNamePrefix + paneName;
                    // "General" and "Debug" map to the IDE's built-in panes; any other name gets a
                    // fresh GUID, so GetPane finds nothing and a new pane is created.
                    if (pane == "General")
                        guid = Microsoft.VisualStudio.VSConstants.GUID_OutWindowGeneralPane;
                    else if (pane == "Debug")
                        guid = Microsoft.VisualStudio.VSConstants.GUID_OutWindowDebugPane;
                    else
                        guid = Guid.NewGuid();
                    _outputWindow.GetPane(ref guid, out windw);
                    if (windw == null)
                    {
                        // The pane is created initially visible (1) and is not cleared with the
                        // solution (0).
                        _outputWindow.CreatePane(ref guid, paneName, 1, 0);
                        _outputWindow.GetPane(ref guid, out windw);
                    }
                    _outputWindows.Add(pane, windw);
                }
            }
            return windw;
        }

        #region IOut Members

        public string ActivePane
        {
            get { return string.Empty; }
            set
            {
                IVsOutputWindowPane windw = DangerousGetOutput(value);
                if (windw != null)
                    windw.Activate();
            }
        }  

        public IWindow Window
        {
            get { return _outputWindowHolder; }
        }
        #endregion

        #region Write

        public void WriteString(string pane, string text)
        {
            OutputString(pane, text, true);
        }

        public void OutputString(string pane, string text, bool showOutput)
        {
            IVsOutputWindowPane windw = DangerousGetOutput(pane);
            if (windw == null)
                return;

            StringBuilder sb = new StringBuilder(text.Length + 16);

            // Names are lower-cased to match _outputGroups; InGroup ignores case anyway.
            pane = pane.ToLowerInvariant();
            if (!_outputGroups.Contains(pane) &&
                (bool)ServiceManager.Options.GetValue("Shell", "ShowEventTime") &&
                !InGroup(pane))
                sb.AppendLine().Append("- ").Append(DateTime.Now.ToLongTimeString()).Append(" -").AppendLine();

            sb.Append(text).AppendLine();

            // Writing goes through the thread-safe output call, so any thread may write.
            windw.OutputStringThreadSafe(sb.ToString());
            if (showOutput)
                windw.Activate();
        }

        public void OutputErrorString(string pane, string text, IError error)
        {
            WriteString(pane, text);
        }

        public void AddPane(string name, string title, int imageIndex, bool isVisibleByDefault)
        {
            // A name already registered keeps its first title and visibility.
            if (_panesName[name] == null)
            {
                _panesName.Add(name, title);
                if (!isVisibleByDefault)
                    _outputGroups.Add(name.ToLowerInvariant());
            }
        }

        #endregion

        public void Clear(string pane)
        {
            IVsOutputWindowPane windw = DangerousGetOutput(pane);
            if (windw == null)
                return;
            windw.Clear();
        }

        public void SetScroll(string pane, bool scrollOn)
        {
        }

        /// <summary>
        /// The text is written before the counter rises, so the opening line can still get a
        /// timestamp while lines written inside the group do not.
        /// </summary>
        public void StartGroup(string pane, string text, bool showOutput)
        {
            if (DangerousGetOutput(pane) == null)
                return;

            OutputString(pane, text, showOutput);
            StartGroupCounter(pane);
        }

        /// <summary>
        /// The text is written while the group is still open, so the closing line gets no
        /// timestamp.
        /// </summary>
        public void EndGroup(string pane, string text, bool showOutput)
        {
            if (DangerousGetOutput(pane) == null)
                return;

            OutputString(pane, text, showOutput);
            EndGroupCounter(pane);
        }

        public void Unload()
        {
            if (_outputWindows != null)
            {
                _outputWindows.Clear();
                _outputWindows = null;
            }
            if (_threadRedirectes != null)
            {
                _threadRedirectes.Clear();
                _threadRedirectes = null;
            }
        }

        /// <summary>
        /// Registers or, with a null pane, removes a redirection for the calling thread only;
        /// removing the last one drops the thread's entry, and removing when none exists does
        /// nothing.
        /// </summary>
        public void RedirectThreadOutput(string panel, IVsOutputWindowPane outputWindowPane)
        {
            Thread ct = Thread.CurrentThread;
            Dictionary<string, IVsOutputWindowPane> threadMap;
            lock (_threadRedirectes)
            {
                if (!_threadRedirectes.TryGetValue(ct, out threadMap))
                {
                    if (outputWindowPane == null)
                        return;

                    threadMap = new Dictionary<string, IVsOutputWindowPane>();
                    _threadRedirectes[ct] = threadMap;
                }
                if (outputWindowPane == null)
                {
                    threadMap.Remove(panel);
                    if (threadMap.Count == 0)
                        _threadRedirectes.Remove(ct);
                }
                else
                    threadMap[panel] = outputWindowPane;
            }
        }

    }
}
