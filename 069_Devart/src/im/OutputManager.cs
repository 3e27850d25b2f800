using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Studio;

namespace im
{
  /// <summary>
  /// Output window manager: writes to the active visible pane are batched in pendingText and
  /// flushed by a 300 ms one-shot timer, while writes to other panes go straight into their own
  /// text.
  /// </summary>
  internal sealed class OutputManager : Sms
  {
    #region Fields (9)

    private EventHandler<ErrorListEventArgs> errorsRemovedHandler;
    private Qas activePane;
    private System.Timers.Timer updateTimer;
    private bool clearPending;
    private int pendingLength;
    private StringBuilder pendingText = new StringBuilder();
    /// <summary>
    /// Guards pendingLength, which OutputString raises on the caller's thread and OutputToPane
    /// lowers when the queued action runs.
    /// </summary>
    private object syncRoot = new object();
    /// <summary>
    /// Cap on the text one pane keeps, 1048576 characters (1 MiB of chars); trimming cuts it back
    /// to about half of this.
    /// </summary>
    private static int maxTextLength = 1048576;
    /// <summary>
    /// Ten times the per-pane cap, 10485760 characters.
    /// </summary>
    private static int maxTotalTextLength = OutputManager.maxTextLength * 10;

    #endregion Fields

    #region Constructors (1)

    /// <summary>
    /// Initializes a new instance of the <see cref="OutputManager"/> class.
    /// </summary>
    public OutputManager()
    {
    }

    #endregion Constructors

    #region Properties (1)

    /// <summary>
    /// Gets or sets the active output tool window pane.
    /// </summary>
    public override string ActivePane
    {
      get
      {
        if (this.activePane == null)
        {
          return string.Empty;
        }

        return this.activePane.Name;
      }

      set
      {
        this.KHr(vm7.PaneActivate, value, null, false);
      }
    }

    #endregion Properties

    #region Delegates and Events (2)

    // Events (2) 

    /// <summary>
    /// Occurs when the contents of the panes are changed.
    /// </summary>
    public event EventHandler OutputChanged;

    /// <summary>
    /// Occurs when the contents of the active pane is changed.
    /// </summary>
    public event OutputEventHandler ActivePaneChanged;

    #endregion Delegates and Events

    #region Methods

    /// <summary>
    /// Creates the update timer and looks up the output tool window.
    /// </summary>
    protected override void Initialize()
    {
      base.Initialize();
      this.updateTimer = new System.Timers.Timer();
      this.updateTimer.BeginInit();
      // One-shot timer: WriteToPane restarts it only when it is not already running, so a burst of
      // writes is flushed once, 300 ms after the first write.
      this.updateTimer.AutoReset = false;
      this.updateTimer.Interval = 300d;
      this.updateTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.OnUpdateTimerElapsed);
      this.updateTimer.EndInit();
      // Elapsed handlers are marshalled through this object, so the flush runs on the thread that
      // owns the output window controls.
      this.updateTimer.SynchronizingObject = (ISynchronizeInvoke)ServiceManager.SyncInvoke;

      IWindowService windowService = ServiceManager.TryGetService<IWindowService>();
      if (windowService != null)
      {
        this.Window = windowService.FindToolWindow(ShellToolWindows.Output);
      }
    }

    /// <summary>
    /// Returns a list of the shell's buildin panes.
    /// </summary>
    /// <returns>The list of the shell's buildin panes.</returns>
    public IEnumerable<vmp> GetPanes()
    {
      return this.bHt();
    }

    /// <summary>
    /// Loads the output manager content from the central studio settings file.
    /// </summary>
    /// <param name="stream">Input stream.</param>
    public override void LoadFromCache(Stream stream)
    {
      base.LoadFromCache(stream);
      this.fHk();
    }

    /// <summary>
    /// Creates a new pane instance.
    /// </summary>
    /// <param name="name">Pane name.</param>
    /// <param name="text">Pane text.</param>
    /// <param name="historyLength">The number of messages to keep in history.</param>
    /// <param name="maxCharacterCnt">Maximum number of message characters.</param>
    /// <param name="immutable">Is pane immutable.</param>
    /// <returns>Output pane instance.</returns>
    protected override vmp CreateOutputPane(string name, string text, int historyLength, int maxCharacterCnt, bool immutable, bool hasStringSelectionSupport)
    {
      return new Qas(this, name, text, historyLength, maxCharacterCnt, immutable, hasStringSelectionSupport);
    }

    /// <summary>
    /// Outputs a string in the specified pane.
    /// </summary>
    /// <param name="paneName">Name of the pane.</param>
    /// <param name="text">Output message.</param>
    /// <param name="autoActivate">Automatically activate the pane.</param>
    public override void OutputString(string paneName, string text, bool autoActivate)
    {
      // Check if the tool window is open in the shell.
      if (this.Window == null)
      {
        return;
      }
      lock (this.syncRoot)
      {
        // Counts text that has been queued but not yet written; OutputToPane subtracts the same
        // length when the action is processed.
        this.pendingLength += text.Length;
      }

      this.KHr(vm7.PaneOut, paneName, new object[] { text, autoActivate }, true);
    }

    /// <summary>
    /// Outputs a string in the specified pane.
    /// </summary>
    /// <param name="paneName">Name of the pane.</param>
    /// <param name="text">Output message.</param>
    /// <param name="error">Error information.</param>
    public override void OutputErrorString(string paneName, string text, IError error)
    {
      this.KHr(vm7.PaneErrorOut, paneName, new object[] { text, error }, true);
    }

    /// <summary>
    /// Clears the specified output pane.
    /// </summary>
    /// <param name="paneName">Name of the pane.</param>
    public override void Clear(string paneName)
    {
      this.KHr(vm7.PaneClear, paneName, null, true);
    }

    /// <summary>
    /// Sets scroll behaviour for the specified output pane.
    /// </summary>
    /// <param name="name">Name of the pane.</param>
    /// <param name="noScroll">Disable automatic scrolling.</param>
    public override void SetScroll(string name, bool noScroll)
    {
      Qas pane = this.QHu(name) as Qas;
      if (pane != null)
      {
        pane.cVU(noScroll);
      }
    }

    /// <summary>
    /// Unloads the common output manager resources, saves the content of the panes.
    /// </summary>
    public override void Unload()
    {
      if (this.updateTimer != null)
      {
        this.updateTimer.Dispose();
        this.updateTimer = null;
        this.GHV();
      }

      if (this.errorsRemovedHandler != null)
      {
        IErrorListService errorList = ServiceManager.TryGetService<IErrorListService>();
        if (errorList != null)
        {
          errorList.ErrorsRemoved -= this.errorsRemovedHandler;
        }

        this.errorsRemovedHandler = null;
      }

      base.Unload();
    }

    /// <summary>
    /// Performs the requested action on the specified pane.
    /// </summary>
    /// <param name="action">The action to perform.</param>
    /// <param name="paneName">Name of the pane.</param>
    /// <param name="args">Action arguments.</param>
    protected override void OnOutputAction(vm7 action, string paneName, object[] args)
    {
      if (this.Window == null)
      {
        return;
      }

      switch (action)
      {
        case vm7.PaneErrorOut:
          this.OutputErrorToPane(paneName, (string)args[0], (IError)args[1]);
          break;

        case vm7.PaneOut:
          this.OutputToPane(paneName, (string)args[0], (bool)args[1]);
          break;

        case vm7.PaneActivate:
          // Unknown pane: IH6 is called with the name and nothing is activated.
          if (this.QHu(paneName) == null)
          {
            this.IH6(paneName);
            break;
          }

          this.ActivatePane(paneName, false);
          break;

        case vm7.PaneClear:
          // While a flush of this pane is pending, the pending text is flushed in UpdateActivePane
          // first and the clear runs right after it.
          if (!this.updateTimer.Enabled || (this.ActivePane != paneName))
          {
            this.ClearPane(paneName);
            break;
          }

          this.updateTimer.Stop();
          this.clearPending = true;
          this.UpdateActivePane();
          break;

        default:
          base.OnOutputAction(action, paneName, args);
          break;
      }
    }

    #region Implementation

    private void ClearPane(string paneName)
    {
      ((Qas)this.UHi()[paneName]).PVk();
      this.RaiseOutputChanged();
    }

    /// <summary>
    /// Marks every pane line covered by a multi-line error description with the same error, walking
    /// upward from the line of its last row. Example: a description with two newlines written
    /// ending at line 10 marks lines 10, 9 and 8. A line that is already marked takes the new error.
    /// </summary>
    private static void AddErrorLines(IError error, int line, Qas pane)
    {
      pane.Errors[line] = error;
      line--;
      int length = error.Description.Length;
      // Stops at line 0 so that a description with more rows than the pane holds never produces
      // negative keys.
      for (int i = 0; (i < length) && (line >= 0); i++, line--)
      {
        i = error.Description.IndexOf("\n", i);
        if (i < 0)
        {
          break;
        }

        pane.Errors[line] = error;
      }
    }

    /// <summary>
    /// Cuts whole lines from the front once the text exceeds maxTextLength, until no more than
    /// maxTextLength / 2 characters remain. Returns the number of lines removed, or 0 when nothing
    /// was cut.
    /// </summary>
    private static int TrimText(Qas pane, StringBuilder builder)
    {
      if (builder.Length > OutputManager.maxTextLength)
      {
        int length = builder.Length;
        int oldIndex = -1;
        int lineCount = 0;
        do
        {
          // Each pass resumes just after the last newline found, so each pass drops one more line.
          for (int i = oldIndex == -1 ? 0 : oldIndex; i < builder.Length; i++)
          {
            if (builder[i] == '\n')
            {
              oldIndex = i + 1;
              break;
            }
          }

          // Without a newline before the end, the whole text counts as one line and is removed.
          if (oldIndex == -1)
          {
            oldIndex = length;
          }

          lineCount++;
        }
        while ((length - oldIndex) > (OutputManager.maxTextLength / 2));

        builder.Remove(0, oldIndex);
        if (pane.CanContainErrors)
        {
          // Error keys are line numbers, so they must move up by the same number of lines that
          // were cut.
          ShiftErrors(pane, lineCount);
        }

        return lineCount;
      }

      return 0;
    }

    /// <summary>
    /// Rebuilds the map from a copy because keys cannot be changed in place; errors whose line was
    /// cut away are dropped.
    /// </summary>
    private static void ShiftErrors(Qas pane, int lineCount)
    {
      Dictionary<int, IError> clonedErrors = new Dictionary<int, IError>(pane.Errors);
      pane.Errors.Clear();
      foreach (KeyValuePair<int, IError> pair in clonedErrors)
      {
        int newLine = pair.Key - lineCount;
        if (newLine >= 0)
        {
          pane.Errors.Add(newLine, pair.Value);
        }
      }
    }

    // Event handlers 

    private void OnErrorsRemoved(object sender, ErrorListEventArgs e)
    {
      // remove all the errors out of all the panes
      foreach (string name in this.UHi().Keys)
      {
        // Matching lines are collected first because removing entries while enumerating
        // Errors.Keys would throw.
        System.Collections.ArrayList removedItems = new System.Collections.ArrayList();
        foreach (int line in ((Qas)this.UHi()[name]).Errors.Keys)
        {
          if (e.Errors.Contains(((Qas)this.UHi()[name]).Errors[line]))
          {
            removedItems.Add(line);
          }
        }

        foreach (int removedItem in removedItems)
        {
          ((Qas)this.UHi()[name]).Errors.Remove(removedItem);
        }
      }
    }

    private void RaiseOutputChanged()
    {
      if (this.OutputChanged != null)
      {
        this.OutputChanged(this, EventArgs.Empty);
      }
    }

    private void RaiseActivePaneChanged(string from, string text, int pos, bool invalidate)
    {
      if (this.ActivePaneChanged != null)
      {
        this.ActivePaneChanged(this, new OutputEventArgs(from, text, pos, invalidate));
      }
    }

    #region PaneOut

    private void OutputErrorToPane(string name, string text, IError error)
    {
      if (error.Category == ErrorCategory.Warning)
      {
        Tracer.WriteWarningLine("Output: {0}", new object[] { text });
      }
      else
      {
        Tracer.WriteErrorLine("Output: {0}", new object[] { text });
      }

      // WriteToPane returns -1 for an unknown pane; nothing is written there, so no lines are
      // marked.
      int line = this.WriteToPane(name, text);
      if (line < 0)
      {
        return;
      }

      Qas pane = (Qas)this.UHi()[name];
      OutputManager.AddErrorLines(error, line, pane);
      // Subscribes only once, on the first error written, so that error-list removals also clear
      // the error marks on the lines.
      if (this.errorsRemovedHandler == null)
      {
        this.errorsRemovedHandler = new EventHandler<ErrorListEventArgs>(this.OnErrorsRemoved);
        if (ServiceManager.ErrorList != null)
        {
          ServiceManager.ErrorList.ErrorsRemoved += this.errorsRemovedHandler;
        }
      }
    }
    #endregion PaneOut

    private void OutputToPane(string name, string text, bool autoActivate)
    {
      lock (this.syncRoot)
      {
        Tracer.WriteInfoLine("Output: {0}", new object[] { text });
        this.pendingLength -= text.Length;
      }

      if (autoActivate)
      {
        this.ActivatePane(name, false);
      }

      this.WriteToPane(name, text);
    }

    #region PaneActivate

    /// <summary>
    /// Switches the currently active pane.
    /// </summary>
    /// <param name="name">Name of the new active pane.</param>
    /// <param name="force">if set to <c>true</c> makes sure the tool window becomes visible.</param>
    /// <remarks>Note that if the pane contents are changed, but the pane is not active, the output window will be updated only when activated.</remarks>
    private void ActivatePane(string name, bool force)
    {
      if ((this.Window == null) || (this.ActivePane == name))
      {
        return;
      }

      // Stops the scheduled flush because UpdateActivePane flushes immediately, before the active
      // pane is switched.
      if (this.updateTimer.Enabled)
      {
        this.updateTimer.Stop();
      }

      this.UpdateActivePane();
      this.activePane = (Qas)this.UHi()[name];
      this.RaiseOutputChanged();
    }

    /// <summary>
    /// Updates the output window content if the active pane is changed.
    /// </summary>
    private void UpdateActivePane()
    {
      if ((this.Window == null) || (this.Window.HostedControl == null) || (this.activePane == null))
      {
        return;
      }

      if (this.pendingText.Length != 0)
      {
        this.FlushPendingText();
      }
      else
      {
        this.RaiseActivePaneChanged(this.activePane.Name, string.Empty, this.activePane.pV6(), false);
      }

      // Empties the buffer on both branches so that no text is flushed twice.
      this.pendingText.Length = 0;
      if (this.clearPending)
      {
        this.clearPending = false;
        this.ClearPane(this.activePane.Name);
      }
    }

    private void FlushPendingText()
    {
      int startPos = this.activePane.Text.Length;
      string added = null;

      // A pane that is still empty gets no leading blank lines.
      if (startPos == 0)
      {
        added = MiscUtils.TrimStart(this.pendingText, new char[] { '\r', '\n' });
      }
      else
      {
        added = this.pendingText.ToString();
      }

      this.activePane.Text.Append(added);

      // When trimming changed the start of the text, or the pane was empty, listeners get a full
      // reset (null text with invalidate) instead of the appended fragment.
      bool setText = this.activePane.dVD() && (OutputManager.TrimPaneText(this.activePane) || (startPos == 0));

      this.RaiseActivePaneChanged(this.activePane.Name, setText ? null : added, this.activePane.dVD() ? this.activePane.pV6() : -1, setText);
      if (!this.activePane.jHf())
      {
        this.activePane.cVU(true);
      }
    }
    #endregion PaneActivate

    #region PaneOut

    /// <summary>
    /// Outputs text to the specified window.
    /// </summary>
    /// <param name="paneName">Name of the pane.</param>
    /// <param name="text">Output text.</param>
    private int WriteToPane(string paneName, string text)
    {
      Qas pane = (Qas)this.QHu(paneName);
      if (pane == null)
      {
        this.IH6(paneName);
        return -1;
      }

      // Only the pane currently shown is buffered; hidden panes accumulate directly in their Text.
      bool outputtingIsActive = (this.ActivePane == pane.Name) && (this.Window != null) && (this.Window.HostedControl != null);
      StringBuilder paneAppend = outputtingIsActive ? this.pendingText : pane.Text;

      int lineCount = pane.pV6();

      // Text beginning with a newline has that break taken out, or absorbed by the timestamp line,
      // so no empty line appears.
      bool startedNewLine = text.StartsWith(Environment.NewLine);
      bool showTime = pane.ShowTime &&
        !pane.jHf() &&
        (bool)ServiceManager.Options.GetValue("Shell", "ShowEventTime");

      if (showTime)
      {
        // A blank line separates the timestamp from earlier output; both that line and the stamp
        // count as lines.
        if (lineCount != 0)
        {
          paneAppend.Append(Environment.NewLine);
          pane.uVR(pane.pV6() + 1);
        }

        pane.uVR(pane.pV6() + 1);
        paneAppend.Append("--" + " " + DateTime.Now.ToLongTimeString() + " " + "--");
        if (!startedNewLine)
        {
          paneAppend.Append(Environment.NewLine);
        }
      }

      if (startedNewLine && lineCount == 0 && !showTime)
      {
        //remove first new line
        paneAppend.Append(text, Environment.NewLine.Length, text.Length - Environment.NewLine.Length);
        pane.uVR(pane.pV6() - 1);
      }
      else
      {
        paneAppend.Append(text);
      }

      int index = -1;
      // Counts every '\n' in the incoming text to keep the pane's line count in sync with its
      // content.
      while ((index = text.IndexOf('\n', index + 1)) > -1)
      {
        pane.uVR(pane.pV6() + 1);
      }

      if (startedNewLine && showTime)
      {
        pane.uVR(pane.pV6() - 1);
      }

      // Every write ends with a line break, which accounts for one more line.
      pane.uVR(pane.pV6() + 1);
      paneAppend.Append(Environment.NewLine);

      int result;

      if (outputtingIsActive)
      {
        //remove possibly exceeded part of text from begining
        if (pane.dVD() && ((pane.Text.Length + paneAppend.Length) > OutputManager.maxTextLength))
        {
          // The buffer is merged with the pane text so the cut works on the full contents, and the
          // combined result is kept in the buffer.
          if (paneAppend.Length < OutputManager.maxTextLength)
          {
            paneAppend.Insert(0, pane.Text);
          }
          else
          {
            // When the buffer alone reaches the cap, the old text is discarded; errors are cleared
            // and lines recounted from the buffer.
            pane.Errors.Clear();
            pane.uVR(0);
            for (int i = 0; i < paneAppend.Length; i++)
            {
              if (paneAppend[i] == '\n')
              {
                pane.uVR(pane.pV6() + 1);
              }
            }
          }

          int cutLines = OutputManager.TrimText(pane, paneAppend);
          if (cutLines > 0)
          {
            pane.uVR(pane.pV6() - cutLines);
          }

          // The pane text now lives in pendingText, and the flush appends it to this emptied text.
          this.activePane.Text.Length = 0;
          pane.OVy(new System.Drawing.Point(-1, -1));
        }

        if (!this.updateTimer.Enabled)
        {
          this.updateTimer.Start();
        }
      }
      else
      {
        if (pane.dVD())
        {
          // don't work on visible panes
          //otherwise see flickering issue
          OutputManager.TrimPaneText(pane);

          pane.OVy(new System.Drawing.Point(-1, -1));
        }

        if (!pane.jHf())
        {
          pane.cVU(true);
        }
      }

      // Zero-based index of the last line written, used by AddErrorLines as the line of the final
      // row.
      result = pane.pV6() - 1;

      return result;
    }

    private static bool TrimPaneText(Qas pane)
    {
      int cutLines = OutputManager.TrimText(pane, pane.Text);
      if (cutLines > 0)
      {
        pane.uVR(pane.pV6() - cutLines);
        return true;
      }

      return false;
    }
    #endregion PaneOut
    #region Timer

    private void OnUpdateTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
      this.UpdateActivePane();
    }
    #endregion Timer

    #endregion Implementation

    #endregion Methods
  }

  /// <summary>
  /// Panel that shows the designer verbs of the property grid's selected component as clickable
  /// links.
  /// </summary>
  internal class PropertyVerbsPanel : DevExpress.XtraEditors.PanelControl
  {
    private DevExpress.XtraVerticalGrid.PropertyGridControl propertyGrid;
    private System.Windows.Forms.FlowLayoutPanel pnLinks;

    public PropertyVerbsPanel()
    {
      this.pnLinks = new System.Windows.Forms.FlowLayoutPanel();

      this.SuspendLayout();

      this.pnLinks.Dock = DockStyle.Fill;
      this.pnLinks.Name = "pnLinks";
      this.Controls.Add(this.pnLinks);

      this.ResumeLayout(false);
      this.PerformLayout();
    }

    public DevExpress.XtraVerticalGrid.PropertyGridControl PropertyGrid
    {
      get
      {
        return this.propertyGrid;
      }

      set
      {
        if (this.propertyGrid == value)
        {
          return;
        }

        this.propertyGrid = value;
      }
    }

    public bool UpdateVerbs()
    {
      System.ComponentModel.Design.DesignerVerbCollection verbs = this.GetVerbs();
      if (verbs == null)
      {
        return false;
      }

      // Handlers are detached before the links are cleared so that the removed labels hold no
      // reference to this panel.
      foreach (Devart.Shell.Controls.LinkLabel link in this.pnLinks.Controls)
      {
        link.LinkClicked -= new LinkLabelLinkClickedEventHandler(this.OnVerbLinkClicked);
      }

      this.pnLinks.SuspendLayout();

      Devart.Shell.Controls.LinkLabel ctl = null;
      System.Windows.Forms.Control[] oldLinks = new System.Windows.Forms.Control[this.pnLinks.Controls.Count];
      this.pnLinks.Controls.CopyTo(oldLinks, 0);
      this.pnLinks.Controls.Clear();
      foreach (System.Windows.Forms.Control oldLink in oldLinks)
      {
        oldLink.Dispose();
      }

      foreach (System.ComponentModel.Design.DesignerVerb verb in verbs)
      {
        ctl = new Devart.Shell.Controls.LinkLabel();
        ctl.AutoSize = true;
        ctl.Text = verb.Text;
        ctl.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnVerbLinkClicked);
        // The verb is stored as link data so that the click handler can invoke it directly.
        ctl.Links.Add(0, verb.Text.Length, verb);
        this.pnLinks.Controls.Add(ctl);
      }

      this.pnLinks.ResumeLayout();

      // True only if at least one verb link is now shown.
      return this.pnLinks.Controls.Count > 0;
    }

    #region Implementation
    private System.ComponentModel.Design.DesignerVerbCollection GetVerbs()
    {
      // Returns null (and the panel is left unchanged) when the feature is off, in design mode, or
      // when nothing sited is selected.
      if (!ServiceManager.Features.IsAvailable("PropertyBrowserVerbs") ||
        this.DesignMode ||
        this.PropertyGrid == null)
      {
        return null;
      }

      System.ComponentModel.Component selectedObject = this.PropertyGrid.SelectedObject as System.ComponentModel.Component;
      if (selectedObject == null)
      {
        return null;
      }

      System.ComponentModel.Design.DesignerVerbCollection verbs = new System.ComponentModel.Design.DesignerVerbCollection();
      System.ComponentModel.ISite site = selectedObject.Site;
      if (site == null)
      {
        return null;
      }

      System.ComponentModel.Design.IMenuCommandService mcs = (System.ComponentModel.Design.IMenuCommandService)site.GetService(typeof(System.ComponentModel.Design.IMenuCommandService));
      // Verbs from the menu command service are preferred; only without one are the designer's own
      // verbs used.
      if (mcs != null)
      {
        System.ComponentModel.Design.DesignerVerb[] verbsArr = new System.ComponentModel.Design.DesignerVerb[mcs.Verbs.Count];
        mcs.Verbs.CopyTo(verbsArr, 0);
        verbs.AddRange(verbsArr);
      }
      else
      {
        System.ComponentModel.Design.IDesignerHost designer = (System.ComponentModel.Design.IDesignerHost)site.GetService(typeof(System.ComponentModel.Design.IDesignerHost));
        if (designer != null)
        {
          System.ComponentModel.Design.IDesigner des = designer.GetDesigner(selectedObject);
          if (des != null)
          {
            System.ComponentModel.Design.DesignerVerb[] verbsArr = new System.ComponentModel.Design.DesignerVerb[des.Verbs.Count];
            des.Verbs.CopyTo(verbsArr, 0);
            verbs.AddRange(verbsArr);
          }
        }
      }
      return verbs;
    }

    private void OnVerbLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      ((System.ComponentModel.Design.DesignerVerb)(e.Link.LinkData)).Invoke();
    }

    #endregion Implementation
  }
}
