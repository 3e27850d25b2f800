/*
 * Sends text, errors, clear and select requests to named output channels. Public calls made off
 * the UI thread are queued through SyncInvoker.BeginInvoke with _dispatchHandler; calls already on
 * the UI thread go straight to DispatchOperation. Text for the active channel, once its window
 * control exists, collects in _fragment. A one-shot timer then moves it into the channel's Text
 * and raises OutputWritten. Text for other channels is appended to their Text at once. Channels
 * with LimitSize are cut from the top when they grow past BufferSize, and each channel's ErrorList
 * keeps error line indices in step with those cuts. InitializeSync must run before writes are
 * dispatched, because ActivatePane and AppendText use the timer it creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;

using Devart.Shell;
using Devart.Shell.Studio;
using Devart.Shell.Utils;

internal sealed class OutputManager : OutputService
{
  /// <summary>
  /// 1,048,576 characters; a size-limited channel is trimmed once its text passes this length.
  /// </summary>
  private static readonly int BufferSize = 1048576;
  /// <summary>
  /// 10,485,760 characters of queued text; writers on other threads wait while more than this is
  /// pending.
  /// </summary>
  private static readonly int ThrottleThreshold = BufferSize * 10;

  private EventHandler<ErrorListEventArgs> _errorsRemovedHandler;
  /// <summary>
  /// Channel whose new text collects in _fragment rather than in its own Text.
  /// </summary>
  private OutputChannel _activePane;
  private StringBuilder _fragment;
  private System.Timers.Timer _timerPrintOutput;
  private object _syncFragment;
  /// <summary>
  /// Characters passed to WriteText that WriteFragment has not yet handled. It is volatile because
  /// the wait loop in WriteText reads it without the lock.
  /// </summary>
  private volatile int _fragmentLength;
  private EventHandler _contentChanged;
  private OutputEventHandler _outputWritten;

  public OutputManager()
    : base()
  {
    _fragment = new StringBuilder();
    _syncFragment = new object();
  }

  protected override void InitializeSync()
  {
    base.InitializeSync();
    _timerPrintOutput = new System.Timers.Timer();
    ((ISupportInitialize)_timerPrintOutput).BeginInit();
    // The timer fires once per Start. AppendText starts it only when it is stopped, so a burst of
    // writes is flushed about 300 ms after the first one.
    _timerPrintOutput.AutoReset = false;
    _timerPrintOutput.Interval = 300;
    _timerPrintOutput.Elapsed += new System.Timers.ElapsedEventHandler(TimerPrintOutput_Elapsed);
    ((ISupportInitialize)_timerPrintOutput).EndInit();
    // Elapsed is raised through SyncInvoker, so FlushFragment runs on the same thread as the
    // dispatched operations.
    _timerPrintOutput.SynchronizingObject = SyncInvoker;

    IWindowService windowService = ServiceManager.TryGetService<IWindowService>();
    // While _info is null, DispatchOperation discards every request.
    if (windowService != null)
      _info = windowService.FindToolWindow(OutputToolWindowIds.OutputWindow);
  }

  public override string ActiveChannelName
  {
    get { return _activePane == null ? string.Empty : _activePane.Name; }
  }

  public override void SelectChannel(string paneName)
  {
    if (SyncInvoker != null && SyncInvoker.InvokeRequired)
      SyncInvoker.BeginInvoke(_dispatchHandler,
        new object[] { OutputAction.SetActivePane, paneName, null });
    else
      DispatchOperation(OutputAction.SetActivePane, paneName, null);
  }

  public override void RestoreState(System.IO.Stream stream)
  {
    base.LoadFromCache(stream);
    base.RestoreActivePane();
  }

  protected override OutputChannelBase CreatePane(string name, string description, int maxLines, int maxPanes, bool closePane, bool deletePane)
  {
    return new OutputChannel(this, name, description, maxLines, maxPanes, closePane, deletePane);
  }

  public override void WriteText(string paneName, string text, bool flush)
  {
    lock (_syncFragment)
    {
      // The count is raised before dispatch and lowered by WriteFragment on the UI thread, so it
      // measures the backlog of queued text.
      _fragmentLength += text.Length;
    }

    if (SyncInvoker != null && SyncInvoker.InvokeRequired)
    {
      // Throttling
      while (_fragmentLength > ThrottleThreshold)
      { }

      SyncInvoker.BeginInvoke(_dispatchHandler,
        new object[] { OutputAction.WriteFragment, paneName, new object[] { text, flush } });
    }
    else
      DispatchOperation(OutputAction.WriteFragment, paneName, new object[] { text, flush });
  }

  public override void WriteError(string paneName, string text, IError error)
  {
    if (SyncInvoker != null && SyncInvoker.InvokeRequired)
      SyncInvoker.BeginInvoke(_dispatchHandler,
        new object[] { OutputAction.WriteError, paneName, new object[] { text, error } });
    else
      DispatchOperation(OutputAction.WriteError, paneName, new object[] { text, error });
  }

  public override void ClearChannel(string paneName)
  {
    if (SyncInvoker != null && SyncInvoker.InvokeRequired)
      SyncInvoker.BeginInvoke(_dispatchHandler,
        new object[] { OutputAction.Clear, paneName, null });
    else
      DispatchOperation(OutputAction.Clear, paneName, null);
  }

  public override void SetChannelEnabled(string paneName, bool enabled)
  {
    OutputChannel pane = FindPane(paneName) as OutputChannel;
    if (pane != null)
      pane.HasData = enabled;
  }

  public override void Shutdown()
  {
    // Clearing the timer field means a second Shutdown does not save the active pane again.
    if (_timerPrintOutput != null)
    {
      _timerPrintOutput.Dispose();
      _timerPrintOutput = null;

      SaveActivePane();
    }

    base.Unload();
  }

  internal IList<OutputChannelBase> Channels
  {
    get { return _paneList; }
  }

  protected override void DispatchOperation(OutputAction request, string paneName, object[] args)
  {
    if (_info == null)
      return;

    switch (request)
    {
      case OutputAction.WriteError:
        PostError(paneName, (string)args[0], (IError)args[1]);
        break;
      case OutputAction.WriteFragment:
        WriteFragment(paneName, (string)args[0], (bool)args[1]);
        break;
      case OutputAction.SetActivePane:
        // A name that is not registered is passed to OnUnregisteredPaneActivated and does not
        // change the active pane.
        if (FindPane(paneName) == null)
          OnUnregisteredPaneActivated(paneName);
        else
          ActivatePane(paneName, false);
        break;
      case OutputAction.Clear:
        ClearPane(paneName);
        break;
      default:
        base.DispatchOperation(request, paneName, args);
        break;
    }
  }

  private void ClearPane(string paneName)
  {
    OutputChannel pane = (OutputChannel)_Panes[paneName];
    if (pane == null)
      return;
    pane.ClearOutput();
    OnContentChanged();
  }

  private void PostError(string paneName, string text, IError error)
  {
    // AppendText returns -1 for an unregistered channel, so the error is then keyed at -1 only if
    // the channel has an entry, and the loop below does not run.
    int startPosition = AppendText(paneName, text);
    OutputChannel currPane = (OutputChannel)_Panes[paneName];
    if (currPane != null)
      currPane.ErrorList[startPosition] = error;
    // Only Warning is traced as a warning; every other category is traced as an error.
    if (error.Category == ErrorCategory.Warning)
      Tracer.WriteWarningLine("Output: {0}", text);
    else
      Tracer.WriteErrorLine("Output: {0}", text);

    // Post errors and warning in ErrorList
    for (int len = error.Description.Length, i = 0; i < len && startPosition >= 0; i++)
    {
      i = error.Description.IndexOf('\n', i);
      if (i < 0)
        break;

      startPosition--;
      currPane.ErrorList[startPosition] = error;
    }

    // The handler is created and subscribed once, on the first error posted.
    if (_errorsRemovedHandler == null)
    {
      _errorsRemovedHandler = new EventHandler<ErrorListEventArgs>(ErrorList_ErrorsRemoved);
      if (ServiceManager.ErrorList != null)
        ServiceManager.ErrorList.ErrorsRemoved += _errorsRemovedHandler;
    }
  }

  private void WriteFragment(string paneName, string text, bool flush)
  {
    lock (_syncFragment)
    {
      Tracer.WriteInfoLine("Output: {0}", text);
      // Lowering the count under the same lock releases writers waiting in WriteText.
      _fragmentLength -= text.Length;
    }
    // Activating first makes the text go into _fragment for this pane.
    if (flush)
      ActivatePane(paneName, false);

    AppendText(paneName, text);
  }

  private void ActivatePane(string paneName, bool takeFocus)
  {
    if (_info == null || ActiveChannelName == paneName)
      return;

    // The pending fragment belongs to the pane that was active, so it is flushed before
    // _activePane changes.
    if (_timerPrintOutput.Enabled)
      _timerPrintOutput.Stop();

    FlushFragment();

    // Init new active pane
    _activePane = (OutputChannel)_Panes[paneName];

    OnContentChanged();
  }

  private void FlushFragment()
  {
    if (_info == null || !_info.IsControlCreated || _activePane == null)
      return;

    if (_fragment.Length != 0)
    {
      int step = _activePane.Text.Length;

      string text = null;
      // Leading CR and LF characters are trimmed only when the channel is empty before this flush.
      if (step == 0)
        text = MiscUtils.TrimStart(_fragment, "\r\n".ToCharArray());
      else
        text = _fragment.ToString();

      _activePane.Text.Append(text);
      // When a limited channel was trimmed, or was empty before this flush, listeners get null
      // text with reset=true instead of the appended text.
      bool dropBuffer = _activePane.LimitSize && (CheckSize(_activePane) || step == 0);

      int count = 0;
      for (int i = 0; i < _activePane.Text.Length; i++)
        if (_activePane.Text[i] == '\n')
          count++;

      // The line count sent to listeners is -1 for channels without a size limit.
      OnOutputWritten(_activePane.Name, dropBuffer ? null : text, _activePane.LimitSize ? count : -1, dropBuffer);

      if (!_activePane.HasData)
        _activePane.HasData = true;
      _activePane.Lines = count;
    }
    else
      OnOutputWritten(_activePane.Name, string.Empty, _activePane.Lines, false);

    _fragment.Length = 0;
  }

  /// <summary>
  /// Returns the zero-based index of the last line written. For example, "a\nb" on a channel with 5
  /// lines counts 6 at the loop and 7 after the final increment, and returns 6.
  /// </summary>
  private int AppendText(string paneName, string text)
  {
    OutputChannel pane = (OutputChannel)FindPane(paneName);

    // If pane isn't created, but name is in list
    if (pane == null)
    {
      OnUnregisteredPaneActivated(paneName);
      return -1;
    }

    // Text goes to _fragment only when this is the active channel and the window control exists;
    // otherwise it goes straight into the channel's Text.
    bool active = ActiveChannelName == pane.Name && _info != null && _info.IsControlCreated;
    StringBuilder buffer;
    if (active)
      buffer = _fragment;
    else
      buffer = pane.Text;

    int lines = pane.Lines;
    bool beginsWithCrLf = text.StartsWith(Environment.NewLine);
    bool showEventTime = (bool)ServiceManager.Options.GetValue("Shell", "ShowEventTime") && pane.ShowTimeStamp;
    // Add TimeStamp instead of the first \r\n
    if (showEventTime && !pane.HasData)
    {
      if (_activePane == pane || pane.Text.Length != 0)
      {
        buffer.Append(Environment.NewLine);
        pane.Lines++;
      }
      buffer.Append(string.Concat("-- ", DateTime.Now.ToLongTimeString(), " --"));
      pane.Lines++;

      if (!beginsWithCrLf)
        buffer.Append(Environment.NewLine);
    }

    for (int i = -1; (i = text.IndexOf('\n', i + 1)) > -1; )
      pane.Lines++;

    // On an empty channel without a timestamp, the leading line break is dropped. The decrement
    // cancels the '\n' the loop above counted for it.
    if (beginsWithCrLf && lines == 0 && !showEventTime)
    {
      buffer.Append(text, Environment.NewLine.Length, text.Length - Environment.NewLine.Length);
      pane.Lines--;
    }
    else
      buffer.Append(text);
    pane.Lines++;
    buffer.Append(Environment.NewLine);

    if (active)
    {
      if (pane.LimitSize)
      {
        int len = pane.Text.Length + buffer.Length;
        if (len > BufferSize)
        {
          // If the fragment alone is smaller than the limit, the channel's text is moved in front
          // of it so the trim works on the whole content. Otherwise the old text is discarded
          // along with every error key.
          if (buffer.Length < BufferSize)
            buffer.Insert(0, pane.Text);
          else
            pane.ErrorList.Clear();

          int dropped = CutBufferAndUpdateErrorList(pane, buffer);
          if (dropped > 0)
            pane.Lines -= dropped;
          // The fragment now holds all content, so the next FlushFragment sees an empty channel
          // and sends listeners a reset.
          _activePane.Text.Length = 0;

          pane.Selection = new Point(-1, -1);
        }
      }

      if (!_timerPrintOutput.Enabled)
        _timerPrintOutput.Start();
    }
    else
    {
      if (pane.LimitSize)
      {
        // Inactive limited channels are trimmed in place right away.
        CheckSize(pane);
        pane.Selection = new Point(-1, -1);
      }

      if (!pane.HasData)
        pane.HasData = true;
    }

    return pane.Lines - 1;
  }

  private static bool CheckSize(OutputChannel pane)
  {
    int dropped = CutBufferAndUpdateErrorList(pane, pane.Text);
    if (dropped > 0)
    {
      pane.Lines -= dropped;
      return true;
    }

    return false;
  }

  /// <summary>
  /// Removes whole lines from the start until at most BufferSize / 2 characters remain, and returns
  /// how many lines were removed. For example, 1,100,000 characters in 100-character lines loses
  /// 5,758 lines and keeps 524,200 characters.
  /// </summary>
  private static int CutBufferAndUpdateErrorList(OutputChannel pane, StringBuilder text)
  {
    if (text.Length > BufferSize)
    {
      int oldLen = text.Length;
      int newStartIdx = -1;
      int deletedLinesCount = 0;
      do
      {
        newStartIdx = MiscUtils.IndexOf(text, newStartIdx == -1 ? 0 : newStartIdx, Environment.NewLine);
        // If no further line break is found, everything to the end is removed.
        if (newStartIdx == -1)
          newStartIdx = oldLen;
        else
          newStartIdx += Environment.NewLine.Length;
        deletedLinesCount++;
      } while (oldLen - newStartIdx > BufferSize / 2);

      // Drop the out of date fragment
      text.Remove(0, newStartIdx);

      // Update errors and warning in ErrorList
      if (pane.HasErrors)
        CutErrorList(pane, deletedLinesCount);

      return deletedLinesCount;
    }

    return 0;
  }

  /// <summary>
  /// Shifts each error key up by the number of removed lines and drops keys that fall below 0. For
  /// example, after 5 lines are removed, key 7 becomes 2 and key 3 is dropped.
  /// </summary>
  private static void CutErrorList(OutputChannel pane, int lines)
  {
    // The copy lets the original dictionary be cleared and refilled while the old entries are
    // read.
    Dictionary<int, IError> oldDic = new Dictionary<int, IError>(pane.ErrorList);
    pane.ErrorList.Clear();
    foreach (KeyValuePair<int, IError> item in oldDic)
    {
      int key = item.Key - lines;
      if (key < 0)
        continue;
      pane.ErrorList.Add(key, item.Value);
    }
  }

  private void ErrorList_ErrorsRemoved(object sender, ErrorListEventArgs e)
  {
    ArrayList delKeys = null;
    foreach (string paneName in _Panes.Keys)
    {
      // Keys are collected first because a dictionary cannot be changed while it is being
      // enumerated.
      delKeys = new ArrayList();
      foreach (int key in ((OutputChannel)_Panes[paneName]).ErrorList.Keys)
      {
        if (e.Errors.Contains(((OutputChannel)_Panes[paneName]).ErrorList[key]))
          delKeys.Add(key);
      }

      foreach (int key in delKeys)
        ((OutputChannel)_Panes[paneName]).ErrorList.Remove(key);
    }
  }

  private void TimerPrintOutput_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
  {
    FlushFragment();
  }

  public void AddContentChanged(EventHandler handler)
  {
    _contentChanged += handler;
  }

  public void RemoveContentChanged(EventHandler handler)
  {
    _contentChanged -= handler;
  }

  public void AddOutputWritten(OutputEventHandler handler)
  {
    _outputWritten += handler;
  }

  public void RemoveOutputWritten(OutputEventHandler handler)
  {
    _outputWritten -= handler;
  }

  private void OnContentChanged()
  {
    if (_contentChanged != null)
      _contentChanged.Invoke(this, EventArgs.Empty);
  }

  private void OnOutputWritten(string paneName, string text, int lines, bool reset)
  {
    if (_outputWritten != null)
      _outputWritten.Invoke(this, new OutputEventArgs(paneName, text, lines, reset));
  }
}
