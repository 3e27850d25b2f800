/*
 * Adapts shell services to the Visual Studio host: help topics go through the SVsHelp object,
 * options navigation posts the ToolsOptions command, text output goes to Output window panes, and
 * tool windows are backed by IVsWindowFrame objects. VsOutputService creates panes lazily and
 * caches them by name. A per-thread redirect map is consulted before that cache, and a per-pane
 * group depth suppresses timestamp headers. VsToolWindow keeps cached caption, mode and visibility
 * values, refreshed from its frame on nearly every read. It finds its frame lazily by matching the
 * persistence-slot GUID against id. OptionsPageNavigator leaves the requested page GUID and
 * fragment in static fields.
 */
using System;
using System.Text;
using System.Drawing;
using System.Threading;
using System.Collections;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Devart.Shell;
using Devart.Common;
using Devart.Shell.Vs;
using Microsoft.Win32;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.VSHelp;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.VSHelp80;
using Microsoft.VisualStudio;
using ShellSR = Devart.Shell.ShellSR;
using Devart.Shell.TextCompare;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Debugger.Interop;
using Devart.Shell.Utils;


#region VsHelpService
/// <summary>
/// Holds the help object fetched once at construction; every Show method tests it, shows a
/// DocumentationNotAvailable warning when it is null, and swallows any exception the help object
/// throws for a topic.
/// </summary>
internal sealed class VsHelpService : Devart.Shell.IHelpService
{
    private Microsoft.VisualStudio.VSHelp.Help help;
    private IVsServiceProvider serviceProvider;
    public VsHelpService(IVsServiceProvider serviceProvider)
    {
        this.serviceProvider = serviceProvider;
        // The as cast yields null when the service is absent or of another type, and that null is
        // what switches the Show methods to the warning path.
        this.help = serviceProvider.GetService(typeof(SVsHelp)) as Microsoft.VisualStudio.VSHelp.Help;
    }

#region IHelpService Members

    /// <summary>
    /// The body is empty, so the table is discarded and has no effect on later lookups.
    /// </summary>
    public void AddKeywordMap(Hashtable keywordTable)
    {
    }

    // Like AddKeywordMap, no map is kept: the host's help takes the keywords themselves.
    public void AddWebKeywordMap(Dictionary<string, string> keywordTable)
    {
    }

    /// <summary>
    /// Passes the keyword through unchanged as an F1 keyword; the warning has no owner window
    /// because a null IWin32Window is passed.
    /// </summary>
    public void ShowHelpFromF1Keyword(string keyword)
    {
        if (help != null)
        {
            try
            {
                help.DisplayTopicFromF1Keyword(keyword);
            }
            catch
            {
            }
        }
        else
            ServiceManager.Messages.ShowWarning((IWin32Window)null, ErrorsRes.DocumentationNotAvailable);
    }

    public void ShowHelpFromKeyword(string keyword)
    {
        if (help != null)
        {
            try
            {
                help.DisplayTopicFromKeyword(keyword);
            }
            catch { }
        }
        else
            ServiceManager.Messages.ShowWarning((IWin32Window)null, ErrorsRes.DocumentationNotAvailable);
    }

    public void ShowHelpFromUrl(string url)
    {
        if (help != null)
        {
            try
            {
                help.DisplayTopicFromURL(url);
            }
            catch { }
        }
        else
            ServiceManager.Messages.ShowWarning((IWin32Window)null, ErrorsRes.DocumentationNotAvailable);
    }

    /// <summary>
    /// Asks the monitor-user-context service for a fresh empty context and wraps it;
    /// VsToolWindow.HelpContext casts its value to UserContextHelpContext, so contexts meant for
    /// tool windows must come from here.
    /// </summary>
    public IHelpContext CreateEmptyHelpContext()
    {
        IVsMonitorUserContext monitor = serviceProvider.GetService(typeof(SVsMonitorUserContext)) as IVsMonitorUserContext;
        IVsUserContext ctx;
        monitor.CreateEmptyContext(out ctx);
        return new UserContextHelpContext(ctx);
    }

#endregion

    /// <summary>
    /// After Unload the help object is gone, so every later Show call takes the warning path.
    /// </summary>
    public void Unload()
    {
        this.help = null;
    }
}
#endregion

#region OptionsPageNavigator
internal sealed class OptionsPageNavigator : OptionService
{
    /// <summary>
    /// navigateTo has the form "path:key", for example "Text\\Colors:Font" gives pagePath
    /// "Text\\Colors" and keyName "Font"; because only idx &gt; 0 splits, ":Font" is treated wholly
    /// as a path. Returns true whenever the command was posted and throws otherwise.
    /// </summary>
    public override bool EditOptions(object owner, string navigateTo,
        IOptionGroup optionGroup, bool showIconInForm)
    {
        object varIn;
        if (!string.IsNullOrEmpty(navigateTo))
        {
            string pagePath;
            string keyName;
            int idx = navigateTo.IndexOf(':');
            if (idx > 0)
            {
                pagePath = navigateTo.Substring(0, idx);
                keyName = navigateTo.Substring(idx + 1);
            }
            else
            {
                pagePath = navigateTo;
                keyName = null;
            }

            OptionTreeNode node = GetPageNode(pagePath);
            // An unknown path, or one ending at a node without PageId or DisplayName, is rejected
            // here rather than opening the dialog on a default page.
            if (node == null)
                throw new ArgumentException(string.Format(
                    "The page node does not exist by path '{0}'", pagePath));
            if (node.PageGuid == Guid.Empty)
                throw new InvalidOperationException(string.Format(
                    "The page '{0}' does not have a GUID. The navigation is impossible.", node.DisplayName));
            // The page GUID string is the command argument that selects the page; when navigateTo
            // is empty, varIn stays null and the dialog opens without a target.
            varIn = node.PageGuid.ToString();

            // The static fields are written only when a key is given and are never reset here, so
            // values from an earlier call survive a later call without a key.
            if (!string.IsNullOrEmpty(keyName))
            {
                pageGuid = node.PageGuid;
                pageFragment = keyName;
            }
        }
        else
            varIn = null;

        // The command is posted, not executed inline, so only the HRESULT of posting is checked
        // before returning.
        IVsUIShell shell = (IVsUIShell)((VsServiceProvider)ServiceManager.Globals[CommandSet.GlobalServices]).
            GetService(typeof(SVsUIShell));
        Guid guidSet = VSConstants.GUID_VSStandardCommandSet97;
        if (shell.PostExecCommand(ref guidSet, (uint)VSConstants.VSStd97CmdID.ToolsOptions, 0, ref varIn) !=
            VSConstants.S_OK)
            throw new InvalidOperationException("Failed to execute global command 'ToolsOptions'.");

        return true;
    }

    /// <summary>
    /// Walks the backslash-separated path from RootNode, matching each segment against SubNodes
    /// names case-insensitively in the current culture and taking the first match. "A\\B" looks up
    /// "A" and then "B" under it. A trailing backslash, as in "A\\", ends the loop after "A"
    /// because start reaches the length. Returns null when any segment is missing.
    /// </summary>
    private OptionTreeNode GetPageNode(string path)
    {
        if (string.IsNullOrEmpty(path))
            return null;

        OptionTreeNode res = RootNode;
        int start = 0;
        while (start < path.Length)
        {
            int idx = path.IndexOf('\\', start);
            if (idx < 0)
                idx = path.Length;
            string chunk = path.Substring(start, idx - start);

            OptionTreeNode next = null;
            foreach (OptionTreeNode node in res.SubNodes)
                if (node.Name.Equals(chunk, StringComparison.CurrentCultureIgnoreCase))
                {
                    next = node;
                    break;
                }
            if (next == null)
                return null;

            res = next;
            start = idx + 1;
        }

        // A node reached by the path still counts only if it has both a PageId and a DisplayName,
        // so pure grouping nodes give null.
        if (!string.IsNullOrEmpty(res.PageId) && !string.IsNullOrEmpty(res.DisplayName))
            return res;
        else
            return null;
    }
    /// <summary>
    /// Static, so these values are shared by every navigator instance.
    /// </summary>
    internal static Guid pageGuid = Guid.Empty;
    internal static string pageFragment = null;
}
#endregion

#region VsOutputService
/// <summary>
/// Keeps name-to-pane state for the Output window. Panes are opened on first use and cached. Groups
/// bracket runs of text so that only their first line carries a timestamp header.
/// </summary>
internal class VsOutputService : IOutputService, IVsOutputService
{
    IVsOutputWindow outputWindow;
    VsToolWindow window;
    /// <summary>
    /// Cache from pane name to pane; names are compared case-sensitively here, so "general" and
    /// "General" are separate entries.
    /// </summary>
    Hashtable outputWindowPaneByGroup;
    /// <summary>
    /// Captions registered before a pane exists; OpenPane consumes and removes the entry when it
    /// creates the pane.
    /// </summary>
    Hashtable paneCaptions;
    /// <summary>
    /// Lowercased names of panes registered with showScroll false; these never get timestamp
    /// headers.
    /// </summary>
    List<String> paneScroll;
    List<String> registeredPanes = new List<String>();
    /// <summary>
    /// Per-thread overrides from pane name to pane, consulted by OpenPane before the shared cache.
    /// </summary>
    Dictionary<Thread, Dictionary<string, IVsOutputWindowPane>> threadRedirectPanes;
    /// <summary>
    /// Group nesting depth per pane name; the case-insensitive comparer lets OutputString's
    /// lowercased name match the name StartWrite stored.
    /// </summary>
    Dictionary<string, int> groupsWriteEnabled = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

    public VsOutputService(IVsServiceProvider serviceProvider)
    {
        if (serviceProvider == null) throw new ArgumentNullException("serviceProvider");

        outputWindow = (IVsOutputWindow)serviceProvider.GetService(typeof(SVsOutputWindow));
        window = (VsToolWindow)ServiceManager.Windows.FindToolWindow(ToolWindows.Output);
        outputWindowPaneByGroup = new Hashtable();
        paneCaptions = new Hashtable();
        paneScroll = new List<string>();
        threadRedirectPanes = new Dictionary<Thread, Dictionary<string, IVsOutputWindowPane>>();
    }
    private void StartWrite(String paneName)
    {
        int count = 0;
        // A missing key leaves count at 0, so the first StartWrite for a pane sets depth 1.
        groupsWriteEnabled.TryGetValue(paneName, out count);
        count++;
        groupsWriteEnabled[paneName] = count;
    }

    private void EndWrite(String paneName)
    {
        int count = 0;
        groupsWriteEnabled.TryGetValue(paneName, out count);
        // An EndGroup without a matching StartGroup ends up here and throws, after the end text
        // has already been written.
        if (count == 0)
            throw new InvalidOperationException("The output group cannot be ended, because it's not started.");
        count--;
        groupsWriteEnabled[paneName] = count;
    }

    private bool IsInGroup(String paneName)
    {
        int count = 0;
        groupsWriteEnabled.TryGetValue(paneName, out count);
        return (count > 0);
    }

    /// <summary>
    /// Lookup order is the current thread's redirect map, then the cache, then creation. "General"
    /// and "Debug" (exact case) map to the built-in pane GUIDs. Any other name gets a new GUID, so
    /// GetPane finds nothing and CreatePane runs with the registered caption, or the name, after
    /// ShellSR.OutputPaneNamePrefix.
    /// </summary>
    IVsOutputWindowPane OpenPane(String paneCaption)
    {
        IVsOutputWindowPane result = null;
        Dictionary<string, IVsOutputWindowPane> localDict;
        bool found;
        lock (threadRedirectPanes)
            found = threadRedirectPanes.TryGetValue(Thread.CurrentThread, out localDict);
        if (found)
        {
            if (localDict.TryGetValue(paneCaption, out result))
                return result;
        }
        result = outputWindowPaneByGroup[paneCaption] as IVsOutputWindowPane;
        if (result == null)
        {
            lock (outputWindowPaneByGroup)
            {
                // Re-reading inside the lock makes a second thread that lost the race reuse the
                // pane the first thread added instead of creating another.
                result = outputWindowPaneByGroup[paneCaption] as IVsOutputWindowPane;
                if (result != null) return result;

                Guid guid = Guid.Empty;
                String caption = paneCaption;
                if (paneCaptions.ContainsKey(paneCaption))
                    caption = (String)paneCaptions[paneCaption];
                paneCaptions.Remove(paneCaption);
                caption = ShellSR.OutputPaneNamePrefix + caption;

                if (paneCaption == "General")
                    guid = VSConstants.GUID_OutWindowGeneralPane;
                else if (paneCaption == "Debug")
                    guid = VSConstants.GUID_OutWindowDebugPane;
                else
                    guid = Guid.NewGuid();

                outputWindow.GetPane(ref guid, out result);
                if (result == null)
                {
                    outputWindow.CreatePane(ref guid, caption, 1, 0);
                    outputWindow.GetPane(ref guid, out result);
                }
                outputWindowPaneByGroup.Add(paneCaption, result);
            }
        }
        return result;
    }
    /// <summary>
    /// The getter always returns an empty string; the setter opens, creating if needed, and
    /// activates the named pane.
    /// </summary>
    public string ActivePane
    {
        get { return string.Empty; }
        set
        {
            IVsOutputWindowPane pane = OpenPane(value);
            if (pane != null)
                pane.Activate();
        }
    }

    public IWindow Window
    {
        get { return window; }
    }

    public void WriteText(String paneName, String text)
    {
        OutputString(paneName, text, true);
    }
    /// <summary>
    /// Each call writes text plus a newline. A blank line and "- time -" header come first only
    /// when ShowEventTime is true, the pane is not in paneScroll and no group is open on it. text
    /// must not be null, since its Length is read first.
    /// </summary>
    public void OutputString(String paneName, String text, bool activatePane)
    {
        IVsOutputWindowPane pane = OpenPane(paneName);
        if (pane != null)
        {
            StringBuilder sb = new StringBuilder(text.Length + 16);
            paneName = paneName.ToLowerInvariant();
            if (!paneScroll.Contains(paneName) &&
                (bool)ServiceManager.Options.GetValue("Shell", "ShowEventTime")
                && !IsInGroup(paneName))
                sb.AppendLine().Append("- ").Append(DateTime.Now.ToLongTimeString()).Append(" -").AppendLine();
            sb.Append(text).AppendLine();
            // The thread-safe output call is what lets callers on any thread write here.
            pane.OutputStringThreadSafe(sb.ToString());
            if (activatePane)
                pane.Activate();
        }
    }

    /// <summary>
    /// The error object is ignored; the text is written like WriteText, which also activates the
    /// pane.
    /// </summary>
    public void OutputErrorString(String paneName, String text, IError error)
    {
        WriteText(paneName, text);
    }

    /// <summary>
    /// Registration is first-wins per name. The caption only takes effect if it is registered
    /// before the pane is first opened, because an existing cached pane is never renamed.
    /// </summary>
    public void RegisterPaneTitle(String paneName, String paneCaption, int dwFlags, bool showScroll)
    {
        if (!registeredPanes.Contains(paneName))
        {
            registeredPanes.Add(paneName);
            paneCaptions.Add(paneName, paneCaption);
            if (!showScroll)
                paneScroll.Add(paneName.ToLowerInvariant());
        }
    }

    public void Clear(String paneName)
    {
        IVsOutputWindowPane pane = OpenPane(paneName);
        if (pane != null)
            pane.Clear();
    }

    /// <summary>
    /// Empty; header suppression is decided only at registration through showScroll.
    /// </summary>
    public void SetScroll(String pane,bool enabled)
    {

    }
    /// <summary>
    /// Nothing is written and the depth stays unchanged when the pane cannot be opened.
    /// </summary>
    public void StartGroup(String paneName, String startText,bool activatePane)
    {
        if (OpenPane(paneName) != null)
        {
            OutputString(paneName, startText, activatePane);
            StartWrite(paneName);
        }
    }

    public void EndGroup(String paneName, String endText, bool activatePane)
    {
        if (OpenPane(paneName) != null)
        {
            OutputString(paneName, endText, activatePane);
            EndWrite(paneName);
        }
    }

    /// <summary>
    /// Drops the pane cache and the redirect map; the service must not be used for output or
    /// redirection afterwards.
    /// </summary>
    public void Unload()
    {
        if (outputWindowPaneByGroup != null)
        {
            outputWindowPaneByGroup.Clear();
            outputWindowPaneByGroup = null;
        }
        if (threadRedirectPanes != null)
        {
            threadRedirectPanes.Clear();
            threadRedirectPanes = null;
        }
    }

    /// <summary>
    /// Binds paneName to pane for the calling thread only, so OpenPane on that thread returns it. A
    /// null pane removes the binding, and the thread's map is dropped once empty. A null pane for a
    /// thread with no map returns early without allocating one.
    /// </summary>
    public void RedirectThreadOutput(String paneName, IVsOutputWindowPane pane)
    {
        Thread thread = Thread.CurrentThread;
        Dictionary<string, IVsOutputWindowPane> panes;
        lock (threadRedirectPanes)
        {
        if (!threadRedirectPanes.TryGetValue(thread, out panes))
        {
            if (pane == null)
                return;
            panes = new Dictionary<string, IVsOutputWindowPane>();
            threadRedirectPanes[thread] = panes;
        }

        if (pane == null)
        {
            panes.Remove(paneName);
            if (panes.Count == 0)
            {
                threadRedirectPanes.Remove(thread);
            }
        }
        else
        {
            panes[paneName] = pane;
        }
        }
    }
}
#endregion

#region ControlToolWindow
/// <summary>
/// Passes Guid.Empty as the module GUID and supplies its own HierarchyWindowControl instead of
/// loading one from a module.
/// </summary>
internal class ControlToolWindow : VsToolWindow
{
    HierarchyWindowControl specialControl;
    public ControlToolWindow(IVsServiceProvider serviceProvider, Guid id, string caption, Image icon) :
        base(serviceProvider, Guid.Empty,id, caption, icon)
    {               
        this.specialControl = new HierarchyWindowControl(serviceProvider);
    }

    public override System.Windows.Forms.Control HostedControl
    {
        // Returns the control created in the constructor, bypassing the base's module-loading
        // getter; the base hostedControl field stays null.
        get { return specialControl; }
    }
        
    public override bool IsControlCreated
    {
        get {
            return true; 
        }
    }
}
#endregion

#region VsToolWindow
/// <summary>
/// Wraps a shell tool window frame identified by id. The frame may not exist at construction;
/// Activate, ShowNoActivate and AssignSelection look it up through InitWindowFrame, and Activate
/// and ShowNoActivate create it if needed. Getters call UpdateFrameProperties so cached fields
/// follow changes made in the shell.
/// </summary>
internal class VsToolWindow : IToolWindow
{
#region Initialization
    /// <summary>
    /// toolGuid names the module that supplies the hosted control and guidIdToolWindow is matched
    /// against each frame's persistence slot. InitHostedControl does nothing yet because no control
    /// exists, and InitWindowFrame(false) only adopts an existing frame.
    /// </summary>
    public VsToolWindow(IVsServiceProvider serviceProvider, Guid toolGuid,Guid guidIdToolWindow, string caption, Image icon)
    {        
        if (serviceProvider == null)
            throw new ArgumentNullException("Can not initialize VsToolWindow via constructor with Null serviceProvider passing!");
        storage = serviceProvider;
        this.guidToolWindowId = toolGuid;
        this.icon = icon;
        Caption = caption;
        FullCaption = caption;
        this.id = guidIdToolWindow;
        onSizeChanged = new EventHandler(OnToolWindowControlFloatingSizeChanged);
        InitHostedControl();
        InitWindowFrame(false);
    }
#endregion

    /// <summary>
    /// Frame property IDs passed to GetProperty, SetProperty and GetGuidProperty on the frame.
    /// </summary>
    private const int FrameModeProperty = -3008;
    private const int UserContextProperty = -3010;
    private const int CaptionProperty = -3012;
    private const int FullCaptionProperty = -3004;
    private const int PersistenceSlotProperty = -5000;

    internal bool IsHidden()
    {
        UpdateFrameProperties();
        return (frameType == WindowState.EnumWindowFrameHidden);
    }
    /// <summary>
    /// Unsubscribes from the hosted control, disposes the owned help context and closes the frame
    /// if one was found.
    /// </summary>
    public void Dispose()
    {
        if (hostedControl != null)
            ((IToolWindowControl)hostedControl).FloatingSizeChanged -= onSizeChanged;
        if (this.helpCtx != null)
            helpCtx.Dispose();
        if (this.windowFrame != null)
            windowFrame.CloseFrame(0x10200);
    }

    public IVsWindowFrame GetWindowFrame()
    {
        return windowFrame;
    }

    /// <summary>
    /// Acts only when the frame changes. It pushes the current help context to the new frame,
    /// refreshes cached state from it and re-announces the current selection to the property
    /// browser for that frame, even when the frame is null.
    /// </summary>
    public void SetWindowFrame(IVsWindowFrame windowFrame)
    {
        if (this.windowFrame != windowFrame)
        {
            this.windowFrame = windowFrame;
            if (this.windowFrame != null &&
                helpCtx != null)
                this.windowFrame.SetProperty(UserContextProperty, helpCtx.GetUserContext());
            UpdateFrameProperties();

            PropertyBrowserService.OnSelectChange(this.windowFrame, ((ICollection)selectedObjects));
        }
    }
    /// <summary>
    /// Docks the control to fill the frame, subscribes to floating-size changes and gives the
    /// control a back-reference to this window.
    /// </summary>
    private void InitHostedControl()
    {
        if (hostedControl != null)
        {
            hostedControl.Dock = DockStyle.Fill;
            ((IToolWindowControl)hostedControl).FloatingSizeChanged += onSizeChanged;
            ((IToolWindowControl)hostedControl).Window = this;
        }
    }

    /// <summary>
    /// Does nothing without a frame. Frame modes map to flags as follows: AttachedStatic and Hidden
    /// clear all three, DockedTabbedMdi sets floating, DockedMultiInst sets floating and tabbed,
    /// AutoHide sets auto-hide. Any other mode value, such as Preview, leaves the flags as they
    /// were.
    /// </summary>
    private void UpdateFrameProperties()
    {
        if (this.windowFrame != null)
        {
            object o;
            int hr = windowFrame.GetProperty(FrameModeProperty, out o);
            if (hr == VSConstants.S_OK)
            {
                frameType = (WindowState)o;
                switch (frameType)
                {
                    case WindowState.EnumFrameModeAttachedStatic:
                        {
                            isFloating = false;
                            isTabbed = false;
                            isAutoHides = false;
                            break;
                        }
                    case WindowState.EnumWindowFrameHidden:
                        {
                            isFloating = false;
                            isAutoHides = false;
                            isTabbed = false;
                            break;
                        }

                    case WindowState.EnumWindowFrameDockedTabbedMdi:
                        {
                            isFloating = true;
                            isAutoHides = false;
                            isTabbed = false;
                            break;
                        }
                    case WindowState.EnumWindowFrameDockedMultiInst:
                        {
                            isFloating = true;
                            isAutoHides = false;
                            isTabbed = true;
                            break;
                        }
                    case WindowState.EnumWindowFrameAutoHide:
                        {
                            isAutoHides = true;
                            isFloating = false;
                            isTabbed = false;
                            break;
                        }
                }
            }

            //caption property
            hr = windowFrame.GetProperty(CaptionProperty, out o);
            if (hr == VSConstants.S_OK)
            {
                caption = (string)o;
            }

            //full caption property
            hr = windowFrame.GetProperty(FullCaptionProperty, out o);
            if (hr == VSConstants.S_OK)
            {
                fullCaption = (string)o;
            }


            // The handle must be read on the control's owning thread, so from another thread
            // Invoke blocks until the UI thread returns it; with no created control, visible is
            // assumed true.
            if (hostedControl != null && hostedControl.Created)
            {
                IntPtr hwnd = IntPtr.Zero;
                if (hostedControl.InvokeRequired)
                {
                    Func<IntPtr> x = delegate
                       {
                           return hostedControl.Handle;
                       };
                    hwnd = (IntPtr)hostedControl.Invoke(x);
                }
                else
                   hwnd = hostedControl.Handle;
                visible = (UnsafeNativeMethods.IsWindowVisible(hwnd) != 0);
            }
            else
                visible = true;

        }
    }

    public Image Icon { get { return this.icon; } }

    public WindowVisibility Visibility
    {
        get { return WindowVisibility.VsToolWindow; }
        set
        {
        }
    }

    /// <summary>
    /// The window owns its help context: replacing it disposes the old one. A non-null value that
    /// is not a UserContextHelpContext throws InvalidCastException.
    /// </summary>
    public IHelpContext HelpContext
    {
        get { return helpCtx; }
        set
        {
            if (helpCtx != value)
            {
                if (helpCtx != null)
                    helpCtx.Dispose();
                helpCtx = (UserContextHelpContext)value;
                if (this.windowFrame != null && helpCtx != null)
                    this.windowFrame.SetProperty(UserContextProperty, helpCtx.GetUserContext());
            }
        }
    }

    /// <summary>
    /// Forces frame creation when none was found yet, then shows and activates it.
    /// </summary>
    public void Activate()
    {
        if (windowFrame == null)
            InitWindowFrame(true);
        if (windowFrame != null)
            windowFrame.Show();
    }

    /// <summary>
    /// Same frame lookup and creation as Activate, but shows the frame without taking focus.
    /// </summary>
    public void ShowNoActivate()
    {
        if (windowFrame == null)
            InitWindowFrame(true);
        if (windowFrame != null)
            windowFrame.ShowNoActivate();
    }

    public void Show()
    {
        Activate();
    }

    /// <summary>
    /// Hides rather than destroys the frame; returns false when no frame has been found yet.
    /// </summary>
    public bool Close()
    {
        if (windowFrame != null)
        {
            windowFrame.Hide();
            return true;
        }
        return false;
    }

    public string Caption
    {
        // The refresh overwrites the cached caption from the frame, so a caption changed by the
        // shell is returned.
        get
        {
            UpdateFrameProperties();
            return caption;
        }
        set
        {
            // Before a frame exists the caption is only stored; InitWindowFrame does not push it
            // to a frame found later.
            if (value != caption)
            {
                caption = value;
                if (windowFrame != null)
                    this.windowFrame.SetProperty(CaptionProperty, caption);
                UpdateFrameProperties();
            }
        }
    }

    public string FullCaption
    {
        get
        {
            UpdateFrameProperties();
            return fullCaption;
        }
        set
        {
            if (value != fullCaption)
            {
                fullCaption = value;
                if (windowFrame != null)
                    this.windowFrame.SetProperty(FullCaptionProperty, fullCaption);
                UpdateFrameProperties();
            }
        }
    }

    /// <summary>
    /// Setting true runs Activate, which can create the frame; setting false only hides an existing
    /// one.
    /// </summary>
    public bool Visible
    {
        get
        {
            UpdateFrameProperties();
            return this.visible;
        }

        set
        {
            if (value != visible)
            {
                visible = value;
                if (visible)
                    Activate();
                else
                    Close();
                UpdateFrameProperties();
            }
        }
    }

    public object SelectedObject
    {
        get
        {
            // Returns the first selected object, or null for a missing or empty selection.
            if (selectedObjects != null && selectedObjects.Count > 0)
                return selectedObjects[0];
            else
                return null;
        }
        set
        {
            AssignSelection(value, false);
        }
    }

    public ICollection SelectedObjects
    {
        get { return selectedObjects; }
        set { AssignSelection(value, true); }
    }

    public bool AutoHides
    {
        get
        {
            UpdateFrameProperties();
            return this.isAutoHides;
        }
        // Only switches between AttachedStatic and AutoHide. Setting true while DockedTabbedMdi
        // sends nothing, and the following refresh resets isAutoHides to false, so the call has no
        // lasting effect.
        set
        {
            if (value != this.isAutoHides)
            {
                this.isAutoHides = value;
                if (windowFrame != null)
                {
                    UpdateFrameProperties();
                    if (value == true)
                    {
                        if (frameType == WindowState.EnumFrameModeAttachedStatic)
                            windowFrame.SetProperty(FrameModeProperty, (int)WindowState.EnumWindowFrameAutoHide);
                    }
                    else
                    {
                        if (this.frameType == WindowState.EnumWindowFrameAutoHide)
                            windowFrame.SetProperty(FrameModeProperty, (int)WindowState.EnumFrameModeAttachedStatic);
                    }
                    UpdateFrameProperties();
                }
            }
        }
    }

    public Guid Id
    {
        get { return id; }
    }

    public bool IsFloating
    {
        get
        {
            UpdateFrameProperties();

            return this.isFloating;
        }
        // True moves a static, hidden or MDI frame to DockedTabbedMdi, or to DockedMultiInst when
        // isTabbed is set; false returns either docked mode to AttachedStatic. The refresh
        // afterwards makes the flags match what the frame accepted.
        set
        {
            if (value != this.isFloating)
            {
                this.isFloating = value;
                if (windowFrame != null)
                {
                    UpdateFrameProperties();
                    if (value == true)
                    {
                        if (frameType == WindowState.EnumFrameModeAttachedStatic
                            || frameType == WindowState.EnumWindowFrameHidden
                            || frameType == WindowState.EnumWindowFrameDockedTabbedMdi
                            || frameType == WindowState.EnumWindowFrameDockedMultiInst)
                        {
                            if (!isTabbed)
                                windowFrame.SetProperty(FrameModeProperty, (int)WindowState.EnumWindowFrameDockedTabbedMdi);
                            else
                                windowFrame.SetProperty(FrameModeProperty, (int)WindowState.EnumWindowFrameDockedMultiInst);

                        }
                    }
                    else
                    if (frameType == WindowState.EnumWindowFrameDockedTabbedMdi
                        || frameType == WindowState.EnumWindowFrameDockedMultiInst)
                        windowFrame.SetProperty(FrameModeProperty, (int)WindowState.EnumFrameModeAttachedStatic);

                    UpdateFrameProperties();
                }
            }
        }
    }

    public bool Tabbed
    {
        get
        {
            UpdateFrameProperties();
            return this.isTabbed;
        }
        // True moves static, hidden or MDI frames to DockedMultiInst, which the refresh reads back
        // as floating and tabbed; false sends MDI, multi-instance or hidden frames to
        // AttachedStatic.
        set
        {
            if (value != this.isTabbed)
            {
                this.isTabbed = value;
                if (windowFrame != null)
                {
                    UpdateFrameProperties();
                    if (value == true)
                    {
                        if (frameType == WindowState.EnumFrameModeAttachedStatic
                            || frameType == WindowState.EnumWindowFrameHidden
                            || frameType == WindowState.EnumWindowFrameDockedTabbedMdi)
                        {
                            windowFrame.SetProperty(FrameModeProperty, (int)WindowState.EnumWindowFrameDockedMultiInst);
                        }
                    }
                    else
                    {
                        if (frameType == WindowState.EnumWindowFrameDockedTabbedMdi
                            || frameType == WindowState.EnumWindowFrameDockedMultiInst
                            || this.frameType == WindowState.EnumWindowFrameHidden)
                            windowFrame.SetProperty(FrameModeProperty, (int)WindowState.EnumFrameModeAttachedStatic);
                    }
                    UpdateFrameProperties();
                }
            }
        }
    }

    /// <summary>
    /// Loads the module named by guidToolWindowId on first access and asks it for the control for
    /// id. On failure it reports the exception, hides the window and sets exceptionOccured, so
    /// later calls return null without retrying. With an empty module GUID it returns null each
    /// time.
    /// </summary>
    public virtual Control HostedControl
    {
        get
        {
            if (hostedControl == null && !exceptionOccured)
            {
                try
                {
                    if (guidToolWindowId != Guid.Empty)
                    {
                        IModule module = ServiceManager.Modules.LoadModule(guidToolWindowId);
                        if (module != null)
                            hostedControl = module.CreateToolWindowControl(id) as Control;
                        if (hostedControl == null)
                            throw new MessageException(string.Format(VsShellSR.WindowService_ToolWindowControlFailed, Caption));
                    }
                    InitHostedControl();
                }
                catch (Exception e)
                {
                    ServiceManager.HandleException(this, e);
                    this.Visible = false;
                    this.exceptionOccured = true;
                }
            }
            return hostedControl;
        }
    }

    public virtual bool IsControlCreated
    {
        get
        {
            return hostedControl != null && hostedControl.Created;
        }
    }

    /// <summary>
    /// Stores the selection through MiscUtils. A frame passed as the selection becomes this
    /// window's frame, and SetWindowFrame notifies the property browser. Otherwise an existing
    /// frame is looked up without creating one before notifying.
    /// </summary>
    private void AssignSelection(Object value, bool many)
    {
        MiscUtils.SetSelectedObjects(ref selectedObjects, value, many);
        if (value is IVsWindowFrame)
        {
            SetWindowFrame(value as IVsWindowFrame);
        }
        else
        {
            InitWindowFrame(false);
            PropertyBrowserService.OnSelectChange(windowFrame, ((ICollection)selectedObjects));
        }
    }

    private void OnToolWindowControlFloatingSizeChanged(object sender, EventArgs e)
    {
        IToolWindowControl ctl = sender as IToolWindowControl;
        if (ctl != null)
        {
            // An empty size is ignored; any other size is handed to the WindowService for this
            // window.
            if (ctl.FloatingSize == Size.Empty)
                return;
            (ServiceManager.Windows as WindowService).SetFloatingSize(this, ctl.FloatingSize);
        }
    }

    /// <summary>
    /// Walks the shell's tool-window frames one at a time and adopts the first whose
    /// persistence-slot GUID equals id; the local windowFrame here is the enumerator, not the
    /// field. With create set, a missing frame is force-created. Returns E_FAIL if still none,
    /// otherwise S_OK; callers ignore it and test the field.
    /// </summary>
    private int InitWindowFrame(bool create)
    {
        if (windowFrame == null)
        {
            Guid value = Guid.Empty;
            IVsUIShell vsUIShell = storage.GetService(typeof(SVsUIShell)) as IVsUIShell;
            IEnumWindowFrames windowFrame;
            vsUIShell.GetToolWindowEnum(out windowFrame);
            windowFrame.Reset();
            uint count;
            IVsWindowFrame[] windowFrames = new IVsWindowFrame[1];
            while (true)
            {
                windowFrame.Next(1, windowFrames, out count);
                if (1 != count)
                    break;
                windowFrames[0].GetGuidProperty(PersistenceSlotProperty, out value);
                if (value == this.id)
                {
                    this.SetWindowFrame(windowFrames[0]);
                    break;
                }
            }
            if (this.GetWindowFrame() == null)
            {
                if (create)
                {
                    vsUIShell.FindToolWindow((uint)__VSFINDTOOLWIN.FTW_fForceCreate, ref id, out windowFrames[0]);
                    this.SetWindowFrame(windowFrames[0]);
                }

                if (this.GetWindowFrame() == null)
                    return VSConstants.E_FAIL;
            }
        }
        return VSConstants.S_OK;
    }

    private Guid id = Guid.Empty;
    private string caption;
    private string fullCaption;
    private bool visible = false;
    /// <summary>
    /// Starts true until the first refresh with a recognised mode overwrites it.
    /// </summary>
    private bool isFloating = true;
    private bool isTabbed;
    private bool isAutoHides;
    private WindowState frameType;
    private ArrayList selectedObjects;
    private Control hostedControl;
    private Image icon;
    private IVsWindowFrame windowFrame;
    private IVsServiceProvider storage;
    private EventHandler onSizeChanged;
    /// <summary>
    /// Once set, it stays set for the window's lifetime and stops HostedControl from retrying
    /// control creation.
    /// </summary>
    private bool exceptionOccured;
    private Guid guidToolWindowId = Guid.Empty;

    private UserContextHelpContext helpCtx;

    /// <summary>
    /// Values are converted to and from the int stored in FrameModeProperty; UpdateFrameProperties
    /// and the mode setters use only the first five.
    /// </summary>
    internal enum WindowState : int
    {
        EnumFrameModeAttachedStatic = 0
        , EnumWindowFrameDockedTabbedMdi = 1
        , EnumWindowFrameHidden = 2
        , EnumWindowFrameDockedMultiInst = 3
        , EnumWindowFrameAutoHide = 4
        // A preview (provisional) frame, which VsWindowManager never remembers as the active window;
        // the served interop's frame modes (VSFRAMEMODE, VSFRAMEMODE2) stop at 4 and name none.
        , Preview = 5
    }
}
#endregion
