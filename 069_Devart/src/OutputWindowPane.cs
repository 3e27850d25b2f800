/*
 * Buffers text and error output for the named panes of an output tool window and pushes it to the
 * visible pane in batches. Calls from any thread are marshalled through the sync invoker to
 * ExecuteGroupCommand, which handles writes, errors, pane activation and clearing. Text for the
 * current pane collects in pendingText, and a one-shot 300 ms timer flushes it into the pane
 * buffer and raises ContentChanged. Text for other panes goes straight into their own buffers.
 * Length-limited panes are trimmed from the top once they pass MaxChunkLength, and error line keys
 * are shifted to match. pendingLength counts queued write characters and must be lowered once for
 * each time it is raised.
 */
using System;
using System.Timers;
using System.Threading;
using System.IO;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using Devart.Shell;
using Devart.Shell.Wizard;
using Devart.Shell.Controls;

internal sealed class OutputWindowPane : OutputServiceBase
{
    /// <summary>
    /// Character count above which a length-limited pane is trimmed; trimming cuts the text down to
    /// at most half of this, 524288 characters.
    /// </summary>
    private static readonly int MaxChunkLength = 1048576;
    /// <summary>
    /// Cap on characters queued by writers off the UI thread: ten chunks, 10485760 characters.
    /// </summary>
    private static readonly int MaxPendingLength = MaxChunkLength * 10;

    private IToolWindow toolWindow;
    private EventHandler<ErrorListEventArgs> errorsRemovedHandler;
    /// <summary>
    /// Pane whose text is on screen; pendingText always belongs to it, so pendingText must be
    /// flushed before this field changes.
    /// </summary>
    private PaneBuffer currentPane;
    private StringBuilder pendingText;
    private System.Timers.Timer flushTimer;
    private object syncLock;
    /// <summary>
    /// Characters of write commands queued but not yet run; raised in WriteText and lowered in
    /// ExecWriteText, or in ExecuteGroupCommand when a write is dropped.
    /// </summary>
    private int pendingLength;

    public event EventHandler Changed;
    public event ContentChangedHandler ContentChanged;

    public OutputWindowPane()
    {
        this.pendingText = new System.Text.StringBuilder();
        syncLock = new object();
    }

    protected override void InitializeInvoker()
    {
        base.InitializeInvoker();
        flushTimer = new System.Timers.Timer();
        ((System.ComponentModel.ISupportInitialize)(flushTimer)).BeginInit();
        // AutoReset is false, so each Start produces a single Elapsed; Write starts the timer
        // again for the next batch.
        flushTimer.AutoReset = false;
        flushTimer.Interval = 300;
        flushTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.BatchTimerElapsed);
        ((System.ComponentModel.ISupportInitialize)(flushTimer)).EndInit();
        // With SynchronizingObject set, Elapsed is raised on the invoker's thread, so FlushPending
        // works on the buffers from the same thread as ExecuteGroupCommand.
        flushTimer.SynchronizingObject = GetSyncInvoke();
        IWindowService windowService = ServiceManager.TryGetService<IWindowService>();
        if (windowService != null)
        {
            // While toolWindow is null, ExecuteGroupCommand discards every command.
            toolWindow = windowService.FindToolWindow(PaneIds.OutputToolWindow);
        }
    }

    public override string GetCurrentPaneName()
    {
        if (currentPane != null)
        {
            return currentPane.TabName;
        }
        return string.Empty;
    }

    public override void SetActivePane(string tabName)
    {
        // Off the UI thread the command is posted with BeginInvoke as (command, tab, parameters)
        // and runs later through paneInvoker; on the UI thread it runs at once. WriteText,
        // WriteError and ClearPane follow the same pattern.
        if (GetSyncInvoke() != null && GetSyncInvoke().InvokeRequired)
        {
            GetSyncInvoke().BeginInvoke(paneInvoker, new object[] { GroupCommand.Activate2, tabName, null });
            return;
        }
        this.ExecuteGroupCommand(GroupCommand.Activate2, tabName, null);
    }

    public override void LoadState(Stream cacheStream)
    {
        base.LoadFromCache(cacheStream);
        this.LoadPaneState();
    }

    protected override OutputPane CreatePane(string text, string tabName, int maxOutputString, int maxOutputPercent,
                                bool binaryMode, bool isFake)
    {
        return new PaneBuffer(this, text, tabName, maxOutputString, maxOutputPercent, binaryMode, isFake);
    }

    public override void WriteText(string tabName, string text, bool scroll)
    {
        lock (syncLock)
        {
            // Counted before dispatch so the wait loop below and later decrements see this text.
            pendingLength += text.Length;
        }
        if (GetSyncInvoke() != null && GetSyncInvoke().InvokeRequired)
        {
            // Holds the calling thread while the queued text exceeds MaxPendingLength, which lets
            // the UI thread drain posted writes before more are added.
            do
            {
            } while (pendingLength > MaxPendingLength);

            // The inner array packs the text and the scroll flag; ExecuteGroupCommand unpacks them
            // by position.
            GetSyncInvoke().BeginInvoke(paneInvoker, new object[] { GroupCommand.Write, tabName, new object[] { text, scroll } });
            return;
        }
        this.ExecuteGroupCommand(GroupCommand.Write, tabName, new object[] { text, scroll });
    }

    public override void WriteError(string tabName, string text, IError error)
    {
        if (GetSyncInvoke() != null && GetSyncInvoke().InvokeRequired)
        {
            GetSyncInvoke().BeginInvoke(paneInvoker, new object[] { GroupCommand.Error, tabName, new object[] { text, error } });
            return;
        }
        this.ExecuteGroupCommand(GroupCommand.Error, tabName, new object[] { text, error });
    }

    public override void ClearPane(string tabName)
    {
        if (GetSyncInvoke() != null && GetSyncInvoke().InvokeRequired)
        {
            GetSyncInvoke().BeginInvoke(paneInvoker, new object[] { GroupCommand.Clear2, tabName, null });
            return;
        }
        this.ExecuteGroupCommand(GroupCommand.Clear2, tabName, null);
    }

    public override void SetPaneFlag(string tabName, bool hasChanged)
    {
        // Runs on the caller's thread without marshalling; an unknown tab is ignored.
        PaneBuffer outputView = FindPane(tabName) as PaneBuffer;
        if (outputView != null)
        {
            outputView.HasChanged = hasChanged;
        }
    }

    public override void Shutdown()
    {
        // Pane state is saved only while the timer exists, that is, after InitializeInvoker has
        // run and before an earlier Shutdown.
        if (flushTimer != null)
        {
            flushTimer.Dispose();
            flushTimer = null;
            base.SavePaneState();
        }
        if (this.errorsRemovedHandler != null && ServiceManager.ErrorList != null)
        {
            ServiceManager.ErrorList.ErrorsRemoved -= this.errorsRemovedHandler;
            this.errorsRemovedHandler = null;
        }
        base.Unload();
    }

    internal IList<OutputPane> GetPanes()
    {
        return panes;
    }

    protected override void ExecuteGroupCommand(GroupCommand command, string tabName, object[] parameters)
    {
        if (toolWindow == null)
        {
            // A dropped write still undoes its pendingLength increment; otherwise the count that
            // WriteText waits on would never fall.
            if (command == GroupCommand.Write)
            {
                lock (syncLock)
                {
                    pendingLength -= ((string)parameters[0]).Length;
                }
            }
            return;
        }
        switch (command)
        {
            case GroupCommand.Error:
                WriteErrorText(tabName, (string)parameters[0], (IError)parameters[1]);
                break;
            case GroupCommand.Write:
                // The scroll flag arrives as flushShared; when it is true, the pane is made
                // current before the text is written.
                this.ExecWriteText(tabName, (string)parameters[0], (bool)parameters[1]);
                break;
            case GroupCommand.Activate2:
                // An unknown tab is reported instead of being activated.
                if (FindPane(tabName) == null)
                {
                    ReportUnregisteredPane(tabName);
                }
                else
                {
                    this.SwitchToPane(tabName, false);
                }
                break;
            case GroupCommand.Clear2:
                this.ClearText(tabName);
                break;
            default: base.ExecuteGroupCommand(command, tabName, parameters);
                break;
        }
    }

    private void ClearText(string tabName)
    {
        PaneBuffer outputView = (PaneBuffer)panesByName[tabName];
        outputView.ClearText();
        this.OnChanged();
    }

    private void WriteErrorText(string tabName, string text, IError error)
    {
        // Write returns the index of the last line it wrote, or -1 when the tab is unknown.
        int internalLine = this.Write(tabName, text);
        if (internalLine < 0)
            return;
        PaneBuffer outputView = (PaneBuffer)panesByName[tabName];
        // The error is keyed by the last line written.
        outputView.Errors[internalLine] = error;
        if (error.Category == ErrorCategory.Error)
        {
            ErrorLogger.TraceError("Output: {0}", text);
        }
        else
        {
            ErrorLogger.TraceInformation("Output: {0}", text);
        }
        // Each '\n' in the description marks one more line above the last as belonging to this
        // error. A description with two '\n' maps lines n, n-1 and n-2.
        for (int i = 0, descriptionLenth = error.Description.Length; i < descriptionLenth && internalLine >= 0; i++)
        {
            i = error.Description.IndexOf("\n", i);
            if (i < 0)
            {
                break;
            }
            internalLine--;
            outputView.Errors[internalLine] = error;
        }
        //Register error's removing
        if (this.errorsRemovedHandler == null)
        {
            // Subscribed once, on the first error, and removed again in Shutdown.
            this.errorsRemovedHandler = new EventHandler<ErrorListEventArgs>(this.ErrorListEventListener);
            if (ServiceManager.ErrorList != null)
                ServiceManager.ErrorList.ErrorsRemoved += this.errorsRemovedHandler;
        }
    }

    private void ExecWriteText(string tabName, string text, bool flushShared)
    {
        lock (syncLock)
        {
            ErrorLogger.TraceVerbose("Output: {0}", text);
            // Balances the increment made in WriteText.
            pendingLength -= text.Length;
        }
        if (flushShared)
            SwitchToPane(tabName, false);
        this.Write(tabName, text);
    }

    private void SwitchToPane(string tabName, bool scroll)
    {
        // Nothing happens if the pane is already current, so repeated writes to the shown pane do
        // not force a flush each time.
        if (toolWindow == null || GetCurrentPaneName() == tabName)
            return;
        // The timer is stopped and the pending text flushed so that buffered text lands in the old
        // pane before currentPane changes.
        if (flushTimer.Enabled)
            flushTimer.Stop();
        FlushPending();
        currentPane = (PaneBuffer)panesByName[tabName];
        this.OnChanged();
    }

    private void FlushPending()
    {
        // Without a created window control or a current pane, pending text is kept for a later
        // flush.
        if (toolWindow == null || !toolWindow.IsControlCreated || currentPane == null)
            return;
        if (pendingText.Length != 0)
        {
            int previousLength = currentPane.Text.Length;
            string newText = null;
            // When the pane is empty, leading CR and LF are trimmed so the view does not start
            // with blank lines.
            if (previousLength == 0)
            {
                newText = InstanceCounter.TrimStart(pendingText, new char[] { '\r', '\n' });
            }
            else
            {
                newText = pendingText.ToString();
            }
            currentPane.Text.Append(newText);
            // reload asks listeners to redisplay the whole text instead of appending. It is set
            // only for length-limited panes, and only when trimming removed lines or the pane was
            // empty.
            bool reload = currentPane.IsLengthLimited && (RemoveExceedingLines(currentPane) || previousLength == 0);
            int countNew = 0;
            // The line count is recomputed from the whole buffer by counting '\n'.
            for (int i = 0; i < currentPane.Text.Length; i++)
            {
                if (currentPane.Text[i] == '\n')
                    countNew++;
            }
            // Listeners get null text on reload, and -1 as the line count for panes without a
            // length limit.
            this.OnContentChanged(currentPane.TabName, reload ? null : newText, currentPane.IsLengthLimited ? countNew : -1, reload);
            if (!currentPane.HasChanged)
                currentPane.HasChanged = true;
            currentPane.LineCount = countNew;
        }
        else
        {
            // An empty flush still raises ContentChanged, with no new text and the stored line
            // count.
            this.OnContentChanged(currentPane.TabName, string.Empty, currentPane.LineCount, false);
        }
        pendingText.Length = 0;
    }

    /// <summary>
    /// Appends text plus a trailing newline and keeps LineCount in step, returning LineCount-1, the
    /// index of the last line. Example: empty pane, text "a\nb", no header; one '\n' makes
    /// LineCount 1, the final increment makes it 2, and the method returns 1.
    /// </summary>
    private int Write(string tabName, string text)
    {
        PaneBuffer currentView = (PaneBuffer)FindPane(tabName);
        if (currentView == null)
        {
            ReportUnregisteredPane(tabName);
            return -1;
        }
        // Text goes to pendingText only for the current pane once its window control exists;
        // otherwise it goes straight into the pane's buffer.
        bool isViewActive = GetCurrentPaneName() == currentView.TabName && toolWindow != null && toolWindow.IsControlCreated;

        StringBuilder sbView;
        if (isViewActive)
        {
            sbView = pendingText;
        }
        else
        {
            sbView = currentView.Text;
        }

        // LineCount before this write; zero means the pane has no lines yet.
        int lineToReturn = currentView.LineCount;
        bool startingWithNewLine = text.StartsWith(Environment.NewLine);

        // A timestamp header is written only when the ShowEventTime option is on, the view reports
        // IsNewText and the pane is not yet marked changed. HasChanged is then set, so each header
        // is followed by one batch until SetPaneFlag clears the flag.
        bool showEventTime = (bool)ServiceManager.Options.GetValue("Shell", "ShowEventTime") && currentView.IsNewText;
        if (showEventTime && !currentView.HasChanged)
        {
            // A separating newline goes before the header unless the pane is empty and not
            // current.
            if (currentPane == currentView || currentView.Text.Length != 0)
            {
                sbView.Append(Environment.NewLine);
                currentView.LineCount= currentView.LineCount+ 1;
            }
            sbView.Append("-- " + DateTime.Now.ToLongTimeString() + " --");
            currentView.LineCount++;

            if (!startingWithNewLine)
                sbView.Append(Environment.NewLine);
        }

        int nNewLine= -1;
        do
        {
            nNewLine = text.IndexOf('\n', nNewLine+1);
            if(nNewLine <= -1)
                break;
            currentView.LineCount++;
        } while (true);

        // A leading newline on the first text of an empty pane is dropped and its line uncounted,
        // unless a header was written; in that case the newline separates the header from the
        // text.
        if (startingWithNewLine && lineToReturn == 0 && !showEventTime)
        {
            sbView.Append(text, Environment.NewLine.Length, text.Length - Environment.NewLine.Length);
            currentView.LineCount--;
        }
        else
        {
            sbView.Append(text);
        }

        // Every write ends with a newline that counts as one line.
        currentView.LineCount++;
        sbView.Append(Environment.NewLine);

        if (isViewActive)
        {
            //If view is visible remove exceeding lines and update text
            if (currentView.IsLengthLimited)
            {
                int totalChars = currentView.Text.Length + sbView.Length;

                if (totalChars > MaxChunkLength)
                {
                    // If pending text is under a chunk, the pane text is put in front of it so
                    // trimming sees all the content. If pending text alone reaches a chunk, the
                    // old pane text will be discarded, so its errors are cleared.
                    if (sbView.Length < MaxChunkLength)
                    {
                        sbView.Insert(0, currentView.Text);
                    }
                    else
                    {
                        currentView.Errors.Clear();
                    }
                    int removedLines = RemoveExceedingLines(currentView, sbView);
                    if (removedLines > 0)
                    {
                        currentView.LineCount -= removedLines;
                    }

                    // The combined content now lives in pendingText, so the pane buffer is
                    // emptied; the next flush refills it and, since the pane is empty, requests a
                    // reload.
                    currentPane.Text.Length = 0;

                    // (-1, -1) resets the stored selection and caret after trimming.
                    currentView.SelectionAndCaretPositions=new Point(-1, -1);
                }
            }

            // Writes made before the timer fires join the same batch.
            if (!flushTimer.Enabled)
                flushTimer.Start();
        }
        else
        {
            if (currentView.IsLengthLimited)
            {
                // Inactive panes are trimmed in place; the overload adjusts LineCount.
                RemoveExceedingLines(currentView);
                currentView.SelectionAndCaretPositions=new Point(-1, -1);
            }
            if (!currentView.HasChanged)
                currentView.HasChanged = true;
        }

        return currentView.LineCount - 1;
    }

    /// <summary>
    /// Trims the pane's own buffer, lowers LineCount by the removed lines and reports whether any
    /// were cut.
    /// </summary>
    private static bool RemoveExceedingLines(PaneBuffer currentView)
    {
        int removedLines= RemoveExceedingLines(currentView, currentView.Text);
        if (removedLines > 0)
        {
            currentView.LineCount -= removedLines;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Once sbView exceeds MaxChunkLength, cuts whole lines from the front until at most half the
    /// limit remains. Example: 1,200,000 characters lose leading lines until 524,288 or fewer are
    /// left. If no further line break is found, everything is cut and counted as one line. Returns
    /// the number of lines removed.
    /// </summary>
    private static int RemoveExceedingLines(PaneBuffer currentView, StringBuilder sbView)
    {
        if (sbView.Length > MaxChunkLength)
        {
            int lengthView = sbView.Length;
            int newLineAt= -1;
            int removedLines = 0;
            do
            {
                newLineAt = InstanceCounter.IndexOf(sbView, (newLineAt == -1) ? 0 : newLineAt,
                    Environment.NewLine);
                if (newLineAt == -1)
                {
                    newLineAt = lengthView;
                }
                else
                {   //get length of carriage return char too, in order to cut the newline out
                    newLineAt= newLineAt + Environment.NewLine.Length;
                }
                removedLines++;
            } while (lengthView - newLineAt > MaxChunkLength / 2);
            sbView.Remove(0, newLineAt);
            // Error keys are renumbered only for panes in BinaryMode.
            if(currentView.BinaryMode)
                ErrorRelocation(currentView, removedLines);
            return removedLines;
        }
        return 0;
    }

    /// <summary>
    /// Shifts each error key down by linesRemoved and drops errors whose lines were cut. With 3
    /// lines removed, key 5 becomes 2 and key 1 is dropped.
    /// </summary>
    private static void ErrorRelocation(PaneBuffer currentView, int linesRemoved)
    {
        // A copy is iterated because Errors itself is cleared and refilled.
        Dictionary<int, IError> oldErrors = new Dictionary<int, IError>(currentView.Errors);
        currentView.Errors.Clear();
        int lineTo;
        foreach (KeyValuePair<int, IError> pair in oldErrors)
        {
            lineTo = pair.Key - linesRemoved;
            if (lineTo >= 0)
            {
                currentView.Errors.Add(lineTo, pair.Value);
            }
        }
    }

    /// <summary>
    /// Removes, in every pane, the line entries whose error appears among the removed errors.
    /// </summary>
    private void ErrorListEventListener(Object sender, ErrorListEventArgs e)
    {

        ArrayList removeds;
        foreach (string key in this.panesByName.Keys)
        {
            // Lines are collected first and removed afterwards, because changing Errors while
            // enumerating its Keys would throw.
            removeds = new ArrayList();
            foreach (int line in ((PaneBuffer)this.panesByName[key]).Errors.Keys)
            {
                if (e.Errors.Contains(((PaneBuffer)this.panesByName[key]).Errors[line]))
                {
                    removeds.Add(line);
                }
            }
            foreach (int i in removeds)
            {
                ((PaneBuffer)this.panesByName[key]).Errors.Remove(i);
            }
        }
    }

    private void BatchTimerElapsed(Object sender, ElapsedEventArgs e)
    {
        FlushPending();
    }

    private void OnChanged()
    {
        if (Changed != null)
            Changed(this, EventArgs.Empty);
    }

    private void OnContentChanged(string tabName, string text, int lineCount, bool reload)
    {
        if (ContentChanged != null)
            ContentChanged(this, new ContentChangedEventArgs(tabName, text, lineCount, reload));
    }
}
