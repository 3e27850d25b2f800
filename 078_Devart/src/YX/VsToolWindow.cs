/*
 * Wraps a Visual Studio tool window frame behind IToolWindow, caching its captions, visibility and
 * docking flags and pushing changes back to the frame. The frame is found lazily by FindFrame,
 * which scans the shell's tool window list for toolWindowId and, when asked, creates it; assigning
 * it through the Frame setter reapplies the help context and selection. Getters such as Caption,
 * Visible and IsFloating call RefreshFrameState first, so their cached fields follow the frame's
 * current mode. The hosted control is created on first access to HostedControl through the owning
 * module and then wired to report floating size changes.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Vs;
using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;

namespace YX
{
    internal partial class VsToolWindow : IDisposable, IToolWindow, ISelectedObjectsContainer
    {
        /// <summary>
        /// Short caption. RefreshFrameState overwrites it from frame property -3012 whenever that
        /// read succeeds.
        /// </summary>
        private string caption;

        /// <summary>
        /// Long caption, refreshed from frame property -3004 in the same way.
        /// </summary>
        private string fullCaption;

        private Image icon;

        /// <summary>
        /// Forced true while the hosted control is missing or not yet created; otherwise taken from
        /// IsWindowVisible on the control's handle.
        /// </summary>
        private bool visible;

        private bool tabbed;

        private bool autoHides;

        /// <summary>
        /// Filled by WindowService.MWq. SelectedObject returns its first element, or null when it
        /// is null or empty.
        /// </summary>
        private ArrayList selectedObjects;

        private Guid toolWindowId;

        private Guid moduleId = Guid.Empty;

        private Control hostedControl;

        /// <summary>
        /// Last mode read from frame property -3008. It keeps its default until a frame is found
        /// and read.
        /// </summary>
        private yjA frameMode;

        /// <summary>
        /// Starts true, so IsFloating reports floating while there is no frame for
        /// RefreshFrameState to read.
        /// </summary>
        private bool floating = true;

        private IVsServiceProvider vsServiceProvider;

        private IVsWindowFrame frame;

        /// <summary>
        /// Kept so that Dispose can remove the handler that AttachHostedControl added.
        /// </summary>
        private EventHandler floatingSizeChangedHandler;

        /// <summary>
        /// Set after a failed creation attempt so that HostedControl neither retries nor reports
        /// the error again.
        /// </summary>
        private bool controlCreationFailed;

        /// <summary>
        /// Owned by this window: the HelpContext setter disposes a replaced instance, and Dispose
        /// disposes the last one.
        /// </summary>
        private FL3 helpContext;

        internal bool IsMdiChild
        {
            get
            {
                RefreshFrameState();
                return frameMode == yjA.MdiChild;
            }
        }

        /// <summary>
        /// Caption and FullCaption are assigned while frame is still null, so their setters only
        /// cache the text. FindFrame(create: false) then attaches to a frame the shell already has,
        /// without creating one.
        /// </summary>
        public VsToolWindow(IVsServiceProvider serviceProvider, Guid moduleGuid, Guid controlID, string caption, Image img)
        {
            if (serviceProvider == null)
            {
                throw new ArgumentNullException("Can not initialize VsToolWindow via constructor with Null serviceProvider passing!");
            }
            vsServiceProvider = serviceProvider;
            moduleId = moduleGuid;
            icon = img;
            Caption = caption;
            FullCaption = caption;
            toolWindowId = controlID;
            floatingSizeChangedHandler = OnFloatingSizeChanged;
            AttachHostedControl();
            FindFrame(create: false);
        }

        /// <summary>
        /// Unhooks the control's event, disposes the help context and closes the frame with flags
        /// 66048.
        /// </summary>
        public void Dispose()
        {
            if (hostedControl != null)
            {
                ((IToolWindowControl)hostedControl).FloatingSizeChanged -= floatingSizeChangedHandler;
            }
            if (helpContext != null)
            {
                helpContext.Dispose();
            }
            if (frame != null)
            {
                frame.CloseFrame(66048u);
            }
        }

        public IVsWindowFrame Frame
        {
            get
            {
                return frame;
            }
            set
            {
                // Work happens only when the frame changes. The help context is pushed to the new
                // frame, cached state is reread, and the current selection is handed to cLG.jyj.
                if (frame != value)
                {
                    frame = value;
                    if (frame != null && helpContext != null)
                    {
                        frame.SetProperty(-3010, helpContext.GT8());
                    }
                    RefreshFrameState();
                    cLG.jyj(frame, selectedObjects);
                }
            }
        }

        private void AttachHostedControl()
        {
            if (hostedControl != null)
            {
                hostedControl.Dock = DockStyle.Fill;
                ((IToolWindowControl)hostedControl).FloatingSizeChanged += floatingSizeChangedHandler;
                ((IToolWindowControl)hostedControl).Window = this;
            }
        }

        /// <summary>
        /// Returns 0 when a frame is already attached or is found, and a failure code otherwise.
        /// Frames are enumerated one at a time and matched on the Guid read from property -5000.
        /// Example: with create false and no match, Next fetches 0, the loop ends, frame stays null
        /// and the failure code is returned.
        /// </summary>
        private int FindFrame(bool create)
        {
            if (frame == null)
            {
                _ = (eLC)ServiceManager.Windows;
                IVsUIShell iVsUIShell = vsServiceProvider.GetService(typeof(SVsUIShell)) as IVsUIShell;
                IEnumWindowFrames ppenum;
                iVsUIShell.GetToolWindowEnum(out ppenum);
                ppenum.Reset();
                uint pceltFetched;
                IVsWindowFrame[] array = new IVsWindowFrame[1];
                while (true)
                {
                    ppenum.Next(1u, array, out pceltFetched);
                    // A fetched count below 1 means the enumeration is exhausted.
                    if (1 != pceltFetched)
                    {
                        break;
                    }
                    array[0].GetGuidProperty(-5000, out var pguid);
                    if (pguid == toolWindowId)
                    {
                        // Assigning through the property rather than the field applies the help
                        // context and selection to the found frame.
                        Frame = array[0];
                        break;
                    }
                }
                if (Frame == null)
                {
                    if (create)
                    {
                        // Reached only when the scan found nothing. The frame that FindToolWindow
                        // returns for toolWindowId with flags 524288, possibly null, goes through
                        // the Frame setter.
                        iVsUIShell.FindToolWindow(524288u, ref toolWindowId, out array[0]);
                        Frame = array[0];
                    }
                    if (Frame == null)
                    {
                        return unchecked((int)0x80004005u);
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Rereads the mode and both captions from the frame and recomputes the flags. Each value
        /// is applied only when GetProperty returns 0, so a failed read keeps the previous cached
        /// value; with no frame it returns at once.
        /// </summary>
        private void RefreshFrameState()
        {
            if (frame == null)
            {
                return;
            }
            int property = frame.GetProperty(-3008, out var pvar);
            if (property == 0)
            {
                frameMode = (yjA)pvar;
                // Example: FloatOnly gives floating and tabbed both true, and AutoHide gives only
                // autoHides true. A mode not listed here leaves all three flags as they were.
                switch (frameMode)
                {
                    case yjA.Dock:
                        floating = false;
                        tabbed = false;
                        autoHides = false;
                        break;
                    case yjA.MdiChild:
                        floating = false;
                        autoHides = false;
                        tabbed = false;
                        break;
                    case yjA.Float:
                        floating = true;
                        autoHides = false;
                        tabbed = false;
                        break;
                    case yjA.FloatOnly:
                        floating = true;
                        autoHides = false;
                        tabbed = true;
                        break;
                    case yjA.AutoHide:
                        autoHides = true;
                        floating = false;
                        tabbed = false;
                        break;
                }
            }
            property = frame.GetProperty(-3012, out pvar);
            if (property == 0)
            {
                caption = (string)pvar;
            }
            property = frame.GetProperty(-3004, out pvar);
            if (property == 0)
            {
                fullCaption = (string)pvar;
            }
            // Without a created control there is no handle to test, so the window counts as
            // visible.
            if (hostedControl == null || !hostedControl.Created)
            {
                visible = true;
                return;
            }
            IntPtr zero = IntPtr.Zero;
            // The handle is read on the control's own thread through Invoke when called from
            // another thread, as Windows Forms requires.
            zero = ((hostedControl.InvokeRequired)
                    ? ((IntPtr)hostedControl.Invoke(new Func<IntPtr>(GetControlHandle)))
                    : hostedControl.Handle);
            visible = Devart.Common.UnsafeNativeMethods.IsWindowVisible(zero) != 0;
        }

        public Image Icon => icon;

        /// <summary>
        /// Always reports Window and ignores assignments.
        /// </summary>
        public WindowVisibility Visibility
        {
            get
            {
                return WindowVisibility.Window;
            }
            set
            {
            }
        }

        public IHelpContext HelpContext
        {
            get
            {
                return helpContext;
            }
            set
            {
                // The old context is disposed before the new one is stored. The value is cast
                // straight to FL3, so it must be an FL3 or null.
                if (helpContext != value)
                {
                    if (helpContext != null)
                    {
                        helpContext.Dispose();
                    }
                    helpContext = (FL3)value;
                    if (frame != null && helpContext != null)
                    {
                        frame.SetProperty(-3010, helpContext.GT8());
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the constructor's lookup, this creates the frame on demand. If no frame can be
        /// obtained, nothing is shown.
        /// </summary>
        public void Activate()
        {
            if (frame == null)
            {
                FindFrame(create: true);
            }
            if (frame != null)
            {
                frame.Show();
            }
        }

        public void ShowNoActivate()
        {
            if (frame == null)
            {
                FindFrame(create: true);
            }
            if (frame != null)
            {
                frame.ShowNoActivate();
            }
        }

        /// <summary>
        /// Hides the frame rather than closing it, and returns false when no frame is attached.
        /// </summary>
        public bool Close()
        {
            if (frame != null)
            {
                frame.Hide();
                return true;
            }
            return false;
        }

        public string Caption
        {
            get
            {
                RefreshFrameState();
                return caption;
            }
            set
            {
                // After the new text is written to the frame, RefreshFrameState reads it back, so
                // the cached caption ends up as whatever the frame reports.
                if (value != caption)
                {
                    caption = value;
                    if (frame != null)
                    {
                        frame.SetProperty(-3012, caption);
                    }
                    RefreshFrameState();
                }
            }
        }

        public string FullCaption
        {
            get
            {
                RefreshFrameState();
                return fullCaption;
            }
            set
            {
                if (value != fullCaption)
                {
                    fullCaption = value;
                    if (frame != null)
                    {
                        frame.SetProperty(-3004, fullCaption);
                    }
                    RefreshFrameState();
                }
            }
        }

        public bool Visible
        {
            get
            {
                RefreshFrameState();
                return visible;
            }
            set
            {
                // Compares with the cached flag without refreshing first. It then shows through
                // Activate or hides through Close and rereads the actual state.
                if (value != visible)
                {
                    visible = value;
                    if (visible)
                    {
                        Activate();
                    }
                    else
                    {
                        Close();
                    }
                    RefreshFrameState();
                }
            }
        }

        public object SelectedObject
        {
            get
            {
                if (selectedObjects != null && selectedObjects.Count > 0)
                {
                    return selectedObjects[0];
                }
                return null;
            }
            set
            {
                SetSelection(value, multiple: false);
            }
        }

        public ICollection SelectedObjects
        {
            get
            {
                return selectedObjects;
            }
            set
            {
                SetSelection(value, multiple: true);
            }
        }

        public bool AutoHides
        {
            get
            {
                RefreshFrameState();
                return autoHides;
            }
            set
            {
                // Only switches between Dock and AutoHide: turning it on from Dock writes mode 4,
                // and turning it off from AutoHide writes Dock. In any other mode the frame is
                // untouched, and the final refresh replaces the flag just stored; for example,
                // setting true while Float leaves autoHides false.
                if (value != autoHides)
                {
                    autoHides = value;
                    if (frame != null)
                    {
                        // The current mode is needed to decide which transition, if any, applies.
                        RefreshFrameState();
                        if (value)
                        {
                            if (frameMode == yjA.Dock)
                            {
                                frame.SetProperty(-3008, 4);
                            }
                        }
                        else if (frameMode == yjA.AutoHide)
                        {
                            frame.SetProperty(-3008, yjA.Dock);
                        }
                        RefreshFrameState();
                    }
                }
            }
        }

        public Guid Id => toolWindowId;

        public bool IsFloating
        {
            get
            {
                RefreshFrameState();
                return floating;
            }
            set
            {
                // Turning floating on from Dock, MdiChild, Float or FloatOnly writes FloatOnly if
                // tabbed and Float otherwise; turning it off docks only from Float or FloatOnly.
                // Example: for a docked window the refresh sets tabbed false, so mode Float is
                // written and the next refresh sets floating true.
                if (value != floating)
                {
                    floating = value;
                    if (frame != null)
                    {
                        RefreshFrameState();
                        if (value)
                        {
                            if (frameMode == yjA.Dock || frameMode == yjA.MdiChild || frameMode == yjA.Float || frameMode == yjA.FloatOnly)
                            {
                                if (!tabbed)
                                {
                                    frame.SetProperty(-3008, yjA.Float);
                                }
                                else
                                {
                                    frame.SetProperty(-3008, yjA.FloatOnly);
                                }
                            }
                        }
                        else if (frameMode == yjA.Float || frameMode == yjA.FloatOnly)
                        {
                            frame.SetProperty(-3008, yjA.Dock);
                        }
                        RefreshFrameState();
                    }
                }
            }
        }

        public bool Tabbed
        {
            get
            {
                RefreshFrameState();
                return tabbed;
            }
            set
            {
                // Turning it on moves Dock, MdiChild or Float to FloatOnly, and turning it off
                // moves MdiChild, Float or FloatOnly to Dock. AutoHide is never changed here, so
                // the refresh restores the flag.
                if (value != tabbed)
                {
                    tabbed = value;
                    if (frame != null)
                    {
                        RefreshFrameState();
                        if (value)
                        {
                            if (frameMode == yjA.Dock || frameMode == yjA.MdiChild || frameMode == yjA.Float)
                            {
                                frame.SetProperty(-3008, yjA.FloatOnly);
                            }
                        }
                        else if (frameMode == yjA.MdiChild || frameMode == yjA.Float || frameMode == yjA.FloatOnly)
                        {
                            frame.SetProperty(-3008, yjA.Dock);
                        }
                        RefreshFrameState();
                    }
                }
            }
        }

        public virtual Control HostedControl
        {
            get
            {
                // Creates the control once. A non-empty moduleId loads the module and asks it for
                // the control for toolWindowId. With an empty moduleId nothing is created and null
                // is returned on every call.
                if (hostedControl == null && !controlCreationFailed)
                {
                    try
                    {
                        if (moduleId != Guid.Empty)
                        {
                            Devart.Shell.IModule modReference = ServiceManager.Modules.LoadModule(moduleId);
                            if (modReference != null)
                            {
                                hostedControl = modReference.CreateToolWindowControl(toolWindowId) as Control;
                            }
                            if (hostedControl == null)
                            {
                                // A missing module or a result that is not a Control ends up here,
                                // and the catch below reports it.
                                throw new MessageException(string.Format(VsShellSR.WindowService_ToolWindowControlFailed, Caption));
                            }
                        }
                        AttachHostedControl();
                    }
                    catch (Exception e)
                    {
                        ServiceManager.HandleException(this, e);
                        // Through the setter, this hides an attached frame if the window was
                        // cached as visible; controlCreationFailed then stops any further
                        // attempts.
                        Visible = false;
                        controlCreationFailed = true;
                    }
                }
                return hostedControl;
            }
        }

        public virtual bool IsControlCreated
        {
            get
            {
                if (hostedControl != null)
                {
                    return hostedControl.Created;
                }
                return false;
            }
        }

        /// <summary>
        /// Stores the selection through WindowService.MWq. If the value itself is a window frame it
        /// becomes Frame, whose setter passes the selection on only when that frame differs from
        /// the current one. Otherwise an existing frame is looked up without creating one, and the
        /// selection is passed with it even if it is null.
        /// </summary>
        private void SetSelection(object value, bool multiple)
        {
            WindowService.MWq(ref selectedObjects, value, multiple);
            if (value is IVsWindowFrame)
            {
                Frame = value as IVsWindowFrame;
                return;
            }
            FindFrame(create: false);
            cLG.jyj(frame, selectedObjects);
        }

        private void OnFloatingSizeChanged(object sender, EventArgs e)
        {
            if (!(sender is IToolWindowControl toolWindowControl))
            {
                return;
            }
            // A floating size of Size.Empty is ignored; any other size is forwarded to
            // WindowService.SetFloatingSize.
            if (toolWindowControl.FloatingSize != Size.Empty)
            {
                (ServiceManager.Windows as WindowService).SetFloatingSize(this, toolWindowControl.FloatingSize);
            }
        }

        /// <summary>
        /// Called through Invoke from RefreshFrameState so that the handle is read on the control's
        /// thread.
        /// </summary>
        private IntPtr GetControlHandle()
        {
            return hostedControl.Handle;
        }
    }
}
