/*
 * Handles main form and application events for the desktop shell. A one-time idle pass opens
 * startup files and checks for updates, and UI events refresh command state. A message filter
 * receives files forwarded by another instance over WM_COPYDATA, switches file change events on
 * activation, and routes dropped files to a view, a drop-target tool window or OpenFile. Closing
 * asks for confirmation and saves the layout, and Closed detaches the idle handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

using Devart.Common;
using Devart.Shell;

public partial class ShellApplication : IUserSettings, IDisposable
{
    private void OnApplication_Idle(object sender, EventArgs e)
    {
        // Waits until the form exists and is visible; firstIdle is cleared before the work so an
        // exception does not repeat it on the next tick.
        if (this.firstIdle && mainForm != null && !studioForm.IsDisposed && studioForm.Visible)
        {
            try
            {
                this.firstIdle = false;
                if (commandLine.IsSwitchSpecified("time"))
                {
                    DateTime startTime = Process.GetCurrentProcess().StartTime;
                    // /time reports seconds since process start rounded to three decimals, e.g.
                    // 2.34567 shows as 2.346.
                    double t = (DateTime.Now - startTime).TotalSeconds;
                    MessageBox.Show(studioForm, "Startup time till first idle tick is " + Math.Round(t, 3) + " seconds",
                        "Profiling", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                OpenStartupFiles();
                if ((Boolean)ServiceManager.Options.GetValue("Shell", "CheckUpdatesOnStartup"))
                    UpdateChecker.CheckOnStartup(AppInfo);
            }
            catch (Exception ex)
            {
                ServiceManager.HandleException(this, ex);
            }
        }
    }
    private void OnPropertyBrowser_SelectionChanged(object sender, object component)
    {
        if (mainForm != null)
            studioForm.UpdateCommandsUI();
    }
    private void OnDocument_Reloaded(IDocument document)
    {
        if (mainForm != null)
            studioForm.UpdateCommandsUI();
    }
    private void OnStudioForm_Load(object sender, EventArgs e)
    {
        // These services can be null because their factories are feature-gated.
        if (ServiceManager.PropertyBrowser != null)
            ServiceManager.PropertyBrowser.SelectionChanged += new BrowseObjectChangedEventHandler(OnPropertyBrowser_SelectionChanged);
        if (ServiceManager.Documents != null)
            ServiceManager.Documents.DocumentReloaded += new DocumentEventHandler(OnDocument_Reloaded);
        if (ServiceManager.StatusBar != null)
            ServiceManager.StatusBar.SetText(GlossaryRes.Ready);
        if (ServiceManager.Output != null)
            ServiceManager.Output.OutputString("General",
                String.Format(CultureInfo.CurrentCulture, ShellSR.ApplicationStarted, DateTime.Now), false);
        if (ServiceManager.Windows != null && ServiceManager.Windows.ActiveWindow != null)
            ServiceManager.Windows.ActiveWindow.Activate();
    }
    private bool MessageFilter(ref Message m)
    {
        if (m.Msg == WM_COPYDATA)
        {
            Process current = Process.GetCurrentProcess();

            // Acts only when wParam equals this process id, which the sender in
            // CmdLineProcContinue sets to its target's id.
            if (current.Id == (int)m.WParam)
            {
                NativeMethods.COPYDATASTRUCT cpdata = new NativeMethods.COPYDATASTRUCT();
                try
                {
                    cpdata = (NativeMethods.COPYDATASTRUCT)Marshal.PtrToStructure(m.LParam,
                        typeof(NativeMethods.COPYDATASTRUCT));
                    if (cpdata.cbData > 0)
                    {
                        byte[] arrBytes = new byte[cpdata.cbData];
                        Marshal.Copy(cpdata.lpData, arrBytes, 0, cpdata.cbData);
                        System.IO.MemoryStream ms = new System.IO.MemoryStream(arrBytes);
                        System.IO.BinaryReader reader = new System.IO.BinaryReader(ms, Encoding.UTF8);

                        // Reads the layout CmdLineProcContinue writes: an Int32 count, then that
                        // many length-prefixed UTF-8 strings.
                        int count = reader.ReadInt32();
                        IList<string> objArray = new List<string>();
                        for (int i = 0; i < count; i++)
                            objArray.Add(reader.ReadString());
                        // Result 1 is the nonzero reply that tells the sender the files were
                        // taken; it is set before the files are opened.
                        m.Result = new IntPtr(1);
                        // Restores a minimized window and brings it to the front before opening
                        // the files.
                        if (studioForm.WindowState == FormWindowState.Minimized)
                            UnsafeNativeMethods.ShowWindow(studioForm.Handle, SW_RESTORE);
                        UnsafeNativeMethods.SetForegroundWindow(studioForm.Handle);
                        foreach (string str in objArray)
                            OpenFile(str, null);
                        return true;
                    }
                }
                catch (MessageException ex)
                {
                    // A MessageException is shown to the user and still counts as handled; other
                    // exceptions are only logged and fall through to false.
                    ErrorLogger.Log(ex);
                    IMessageService ms = ServiceManager.Messages;
                    if (ms != null)
                        ms.ShowError(studioForm, ex);
                    return true;
                }
                catch (Exception ex)
                {
                    ErrorLogger.Log(ex);
                }
            }
        }
        else if (m.Msg == WM_ACTIVATEAPP)
        {
            // WM_ACTIVATEAPP's wParam is nonzero on activation, so file change events run only
            // while the application is active; the service is not created just for this.
            if (ServiceManager.IsServiceLoaded(typeof(IFileChangeService))) 
                ServiceManager.FileChange.EnableRaisingEvents = (m.WParam.ToInt32() != 0);
        }
        else if (m.Msg == WM_DROPFILES)
        {
            byte[] filepath = null;
            bool passToView = false;
            try
            {
                // Index -1 asks DragQueryFileW for the number of dropped files.
                int fileCount = UnsafeNativeMethods.DragQueryFileW(m.WParam, -1, null, 0);
                List<string> fileNames = new List<string>(fileCount);

                for (int i = 0; i < fileCount; i++)
                {
                    // The length comes back in characters without the terminator; doubling gives
                    // UTF-16 bytes plus two for the null, so a 10-character path needs 22 bytes
                    // and is decoded from the first 20.
                    int reqd = UnsafeNativeMethods.DragQueryFileW(m.WParam, i, null, 0) * 2 + 2;
                    filepath = new byte[reqd];
                    UnsafeNativeMethods.DragQueryFileW(m.WParam, i, filepath, reqd);
                    fileNames.Add(System.Text.Encoding.Unicode.GetString(filepath, 0, reqd - 2));
                }
                // A drop over the visible active view of a dependent document is left to that
                // view: returning false lets the message go on, and passToView stops finally from
                // releasing the handle.
                foreach (IDocument doc in ServiceManager.Documents)
                {
                    if (doc is IDependedDocument)
                    {
                        if (doc.Window!=null && doc.Window.ActiveView != null)
                        {
                            if (doc.Window.ActiveView.Control is Control)
                            {
                                if (((Control) doc.Window.ActiveView.Control).Visible)
                                {
                                    Point cursorPos = Cursor.Position;
                                    cursorPos = ((Control)doc.Window.ActiveView.Control).PointToClient(cursorPos);
                                    if (((Control)doc.Window.ActiveView.Control).Bounds.Contains(cursorPos))
                                    {
                                        passToView = true;
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }
                // A handler from the init parameters takes all dropped files. Otherwise each file
                // is dropped as text on the IHierarchyDropTarget tool window under the cursor, and
                // is opened as a document only if no drop effect resulted.
                if (ServiceManager.GetService<IShell>().InitParameters.Features.AppDropFilesHandler != null)
                    ServiceManager.GetService<IShell>().InitParameters.Features.AppDropFilesHandler(fileNames);
                else
                foreach (string filename in fileNames)
                {
                    DragDropEffects dde = DragDropEffects.None;
                    foreach (IWindow window in ServiceManager.Windows)
                    {
                        IToolWindow toolWnd = window as IToolWindow;
                        if (toolWnd != null && toolWnd.IsControlCreated && toolWnd.HostedControl is IHierarchyDropTarget)
                        { 
                            Point cursorPos = Cursor.Position;
                            cursorPos = toolWnd.HostedControl.PointToClient(cursorPos);
                            if (toolWnd.HostedControl.Bounds.Contains(cursorPos))
                            {
                                ((IHierarchyDropTarget) toolWnd.HostedControl).Drop(new DataObject(DataFormats.Text, filename), 0, null,
                                    null, out dde);
                                break;
                            }
                        }
                    }
                    if (dde == DragDropEffects.None)
                        OpenFile(filename, null);
                }
                // Handled only when at least one file was dropped.
                return fileCount != 0;
            }
            catch (Exception ex)
            {
                // Errors go to the shared handler and the message is reported unhandled;
                // DragFinish still runs.
                ServiceManager.HandleException(this, ex);
            }
            finally
            {
                // DragFinish releases the drop handle, including on exception, unless the drop
                // is passed on to a view that still needs the handle.
                if (!passToView)
                    UnsafeNativeMethods.DragFinish(m.WParam);
            }
        }

        return false;
    }
    private void OnStudioForm_Closing(object sender, CancelEventArgs e)
    {
        // ConfirmClose returns true to cancel; the layout is saved only when the close goes ahead.
        e.Cancel = ConfirmClose();
        if (!e.Cancel)
            SaveWindowLayout();
    }
    private void OnStudioForm_Closed(object sender, EventArgs e)
    {
        // Application.Idle is static, so the handler is removed when the main form closes.
        Application.Idle -= new EventHandler(this.OnApplication_Idle);
    }
}
