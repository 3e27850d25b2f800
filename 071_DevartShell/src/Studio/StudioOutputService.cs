/*
 * Routes text and error messages to named output panes. Calls from other threads are marshaled
 * onto the UI thread through SynchronizingObject.BeginInvoke and handled in OnOutputAction. Text
 * for the active pane is collected in a shared buffer and flushed by a one-shot 300 ms timer, or
 * at once when the active pane changes, raising TextFlushed for the view; text for other panes is
 * appended straight to their stored text. Each pane's text is kept under MaxOutputSize characters
 * by removing whole lines from its start, and the pane's line-keyed error map is shifted to match.
 * Initialize must run first, since without an output window every write is ignored.
 */
using System;
using System.ComponentModel.Design;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Timers;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;

namespace Devart.Shell.Studio
{
  internal sealed class StudioOutputService : OutputService
  {
    /// <summary>
    /// Subscribed to the error list's ErrorsRemoved when the first error is written, and
    /// unsubscribed in Unload.
    /// </summary>
    private EventHandler<ErrorListEventArgs> errorListEventHandler;
    /// <summary>
    /// Holds the text written to the active pane since the last flush; because it belongs to
    /// whichever pane is active, it is flushed before the active pane changes.
    /// </summary>
    private StringBuilder textBuffer = new StringBuilder();
    private StudioOutputPane activePane;
    private System.Timers.Timer outputDelayTimer;
    /// <summary>
    /// Set when a Clear of the active pane arrives while a flush is pending; FlushTextBuffer
    /// performs the clear after it writes the buffer.
    /// </summary>
    private bool clearAfterBufferWrite;
    private object syncObject = new object();
    /// <summary>
    /// Characters accepted by OutputString but not yet handled by InternalOutputString; the count
    /// is raised on the calling thread and lowered on the UI thread, both under syncObject.
    /// </summary>
    private int currentTotalOutputSize;

    /// <summary>
    /// ”станавливаем максимальный размер данных в окне вывода.
    /// </summary>
    private static int MaxOutputSize = 1048576;
    /// <summary>
    /// Limits the pending count above to 10 × 1048576 = 10485760 characters before worker threads
    /// are held back.
    /// </summary>
    private static int MaxTotalOutputSize = MaxOutputSize * 10;

    public StudioOutputService()
    {
    }

    protected override void Initialize()
    {
      base.Initialize();

      this.outputDelayTimer = new System.Timers.Timer();
      System.ComponentModel.ISupportInitialize initForDelayTimer = this.outputDelayTimer;
      initForDelayTimer.BeginInit();
      // With AutoReset false each Start fires once, so a flush happens 300 ms after the first
      // buffered write instead of repeating.
      this.outputDelayTimer.AutoReset = false;
      this.outputDelayTimer.Interval = 300;
      this.outputDelayTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.outputDelayTimer_Elapsed);
      initForDelayTimer.EndInit();

      // With SynchronizingObject set, Elapsed is raised on that object's thread, so
      // FlushTextBuffer works on the panes from the UI thread.
      this.outputDelayTimer.SynchronizingObject = this.SynchronizingObject;

      IWindowService windowService = ServiceManager.TryGetService<IWindowService>();
      // Without a window service outputWindow stays null, and OutputString and OnOutputAction then
      // return without doing anything.
      if (windowService != null)
        this.outputWindow = windowService.FindToolWindow(ShellToolWindows.Output);
    }
    
    public override string ActivePane
    {
      get
      {
        if (this.activePane == null)
          return string.Empty;
        return activePane.Name;
      }
      set
      {
        // A call from another thread is queued with BeginInvoke, so the setter returns before the
        // pane is switched.
        if (this.SynchronizingObject != null && this.SynchronizingObject.InvokeRequired)
          this.SynchronizingObject.BeginInvoke(this.outputActionHandler, new object[] {OutputAction.SetActivePane, value, null});
        else
          this.OnOutputAction(OutputAction.SetActivePane, value, null);
      }
    }

    public override void LoadFromCache(Stream stream)
    {
      base.LoadFromCache(stream);

      // User settings are applied after the base class has restored the cached state.
      this.LoadUserSettings();
    }

    protected override OutputPane CreateOutputPane(string name, string caption, int iconIndex, int position,
      bool showTime, bool canContainErrors)
    {
      return new StudioOutputPane(this, name, caption, iconIndex, position, showTime, canContainErrors);
    }

    public override void OutputString(string paneName, string text, bool activatePane)
    {
      if (this.outputWindow == null)
        return;

      // The count is raised before any waiting, so the text being written is itself part of the
      // total checked below.
      lock (syncObject)
        currentTotalOutputSize += text.Length;
      if (this.SynchronizingObject != null && this.SynchronizingObject.InvokeRequired)
      {
        int maxOutputSize = MaxTotalOutputSize;
        // A single string longer than the limit raises the limit to its own length, since the
        // count includes it and could otherwise never drop low enough. Example: for 12,000,000
        // characters the loop waits until all other pending text has drained.
        if (text.Length > maxOutputSize)
          maxOutputSize = text.Length;
        // Worker threads wait here until the UI thread catches up; the direct path below does not
        // wait, because it handles the text at once.
        while (System.Threading.Thread.VolatileRead(ref currentTotalOutputSize) > maxOutputSize)
          System.Threading.Thread.Sleep(1);
        this.SynchronizingObject.BeginInvoke(this.outputActionHandler, new object[] {OutputAction.OutputText, paneName,
          new object[] {text, activatePane}});
      }
      else
        this.OnOutputAction(OutputAction.OutputText, paneName, new object[] {text, activatePane});
    }

    public override void OutputErrorString(string paneName, string text, IError error)
    {
      // Error output is marshaled like text but is not counted toward the pending total.
      if (this.SynchronizingObject != null && this.SynchronizingObject.InvokeRequired)
        this.SynchronizingObject.BeginInvoke(this.outputActionHandler, new object[] {OutputAction.OutputError, paneName,
          new object[] {text, error}});
      else
        this.OnOutputAction(OutputAction.OutputError, paneName, new object[] {text, error});
    }

    public override void Clear(string paneName)
    {
      if (this.SynchronizingObject != null && this.SynchronizingObject.InvokeRequired)
        this.SynchronizingObject.BeginInvoke(this.outputActionHandler, new object[] {OutputAction.Clear, paneName, null});
      else
        this.OnOutputAction(OutputAction.Clear, paneName, null);
    }

    public override void SetScroll(string paneName, bool enabled)
    {
      // Sets the flag directly on the calling thread; an unknown pane, or one of another type, is
      // ignored.
      StudioOutputPane pane = this.GetPane(paneName) as StudioOutputPane;
      if (pane != null)
        pane.ToScroll = enabled;
    }

    public override void Unload()
    {
      // The timer exists only after Initialize, so settings are saved only when the service was
      // initialized.
      if (this.outputDelayTimer != null)
      {
        this.outputDelayTimer.Dispose();
        this.outputDelayTimer = null;
        this.SaveUserSettings();
      }

      if (this.errorListEventHandler != null)
      {
        IErrorListService errorsService = ServiceManager.TryGetService<IErrorListService>();
        if (errorsService != null)
          errorsService.ErrorsRemoved -= this.errorListEventHandler;
        this.errorListEventHandler = null;
      }
      
      base.Unload();
    }

    internal IList<OutputPane> Panes
    {
      get { return this.sortedPanes; }
    }

    protected override void OnOutputAction(OutputAction action, string paneName, object[] args)
    {
      if (this.outputWindow == null)
        return;

      switch (action)
      {
        case OutputAction.OutputError:
          this.InternalOutputErrorString(paneName, (string) args[0], (IError) args[1]);
          break;
        case OutputAction.OutputText:
          this.InternalOutputString(paneName, (string) args[0], (bool) args[1]);
          break;
        case OutputAction.SetActivePane:
          // SelectPane would also ignore an unknown pane; checking here lets OnInvalidPane report
          // it.
          if (this.GetPane(paneName) == null)
          {
            this.OnInvalidPane(paneName);
            return;
          }

          this.SelectPane(paneName, false);
          break;
        case OutputAction.Clear:
          // While a flush is pending a clear of the active pane is deferred until after the buffer
          // is written, so buffered text is not shown after the clear.
          if (!outputDelayTimer.Enabled || this.ActivePane != paneName)
            this.InternalClear(paneName);
          else
            clearAfterBufferWrite = true;
          break;
        default:
          base.OnOutputAction(action, paneName, args);
          break;
      }
    }

    private void InternalClear(string paneName)
    {
      // An unknown pane is reported through OnInvalidPane; otherwise the pane is emptied and
      // UpdatePane is raised so the view redraws.
      StudioOutputPane pane = (StudioOutputPane) this.GetPane(paneName);
      if (pane == null)
      {
        this.OnInvalidPane(paneName);
        return;
      }
      pane.Clear();

      this.OnUpdatePane();
    }

    private void InternalOutputErrorString(string paneName, string text, IError error)
    {
      if (error.Category == ErrorCategory.Warning)
        Tracer.WriteWarningLine("Output: {0}", text);
      else
        Tracer.WriteErrorLine("Output: {0}", text);

      // WriteToOutput returns the index of the last line written, or -1 when the pane is unknown,
      // in which case it has already been reported.
      int lineError = this.WriteToOutput(paneName, text);
      StudioOutputPane studioPane = (StudioOutputPane) this.GetPane(paneName);
      if (studioPane == null)
        return;
      AddErrorToPane(error, lineError, studioPane);

      // Subscribes only once; the field is set even when no error list exists, so the subscription
      // is not tried again until Unload resets it.
      if (this.errorListEventHandler == null)
      {
        this.errorListEventHandler = OnErrorsRemoved;
        if (ServiceManager.ErrorList != null)
          ServiceManager.ErrorList.ErrorsRemoved += this.errorListEventHandler;
      }
    }

    /// <summary>
    /// ƒобавл€ет ошибку в некоторую панель вывода.
    /// </summary>
    /// <param name="error"> сама ошибка.</param>
    /// <param name="outline">строка вывода, соответствующа€ ошибке.</param>
    /// <param name="studioPane">целева€ панель вывода.</param>
    private static void AddErrorToPane(IError error, int outline, StudioOutputPane studioPane)
    {
      studioPane.Errors[outline] = error;
      
      outline--;
      int realLen = error.Description.Length;
      for (int i = 0; i < realLen && outline >= 0; outline--, i++)
      {
        i = error.Description.IndexOf("\n", i);
        if (i < 0)
          break;

        studioPane.Errors[outline] = error;
      }
    }

    private void InternalOutputString(string paneName, string text, bool activatePane)
    {
      lock (syncObject)
      {
        Tracer.WriteInfoLine("Output: {0}", text);
        // Lowering the pending count here releases worker threads that are waiting in
        // OutputString.
        currentTotalOutputSize -= text.Length;
      }
      if (activatePane)
        this.SelectPane(paneName, false);

      this.WriteToOutput(paneName, text);
    }

    private void SelectPane(string paneName, bool force)
    {
      if (this.outputWindow == null || this.ActivePane == paneName)
        return;
      if (this.GetPane(paneName) == null)
        return;

      // The buffer holds text for the pane that is active now, so it is written out before the
      // switch; otherwise it would appear in the new pane.
      if (outputDelayTimer.Enabled)
        // не дожидаемс€ таймера
        this.outputDelayTimer.Stop();

      this.FlushTextBuffer(); // принудительно отображаем текст, накопленный на данный момент

      // panes is indexed directly because GetPane above has confirmed that the name exists.
      this.activePane = (StudioOutputPane) panes[paneName];

      this.OnUpdatePane();
    }

    private void FlushTextBuffer()
    {
      // If the window is not created yet or no pane is active, the buffer is kept and flushed on a
      // later call.
      if (this.outputWindow == null || !this.outputWindow.IsControlCreated || this.activePane == null)
        return;

      if (textBuffer.Length != 0)
        this.WriteTextBuffer();
      else
        this.OnTextFlushed(this.activePane.Name, string.Empty, this.activePane.LinesCount, false);

      this.textBuffer.Length = 0;

      // A deferred Clear runs only after the buffered text has been written, so the pane ends up
      // empty.
      if (this.clearAfterBufferWrite)
      {
        this.clearAfterBufferWrite = false;
        this.InternalClear(this.activePane.Name);
      }
    }

    private void WriteTextBuffer()
    {
      int textLength = this.activePane.Text.Length;

      string insert = null;
      // удал€ем начальные \r и \n (без показани€ времени вывода) 
      // дл€ предотвращени€ фальшивого перехода на следующую строку при выводе текста методом Insert
      if (textLength == 0)
        insert = MiscUtils.TrimStart(this.textBuffer, '\r', '\n');
      else
        insert = this.textBuffer.ToString();

      this.activePane.Text.Append(insert);

      // A full redraw is requested when scrolling is on and either old lines were trimmed or the
      // pane was empty; the event then carries null instead of the appended piece. Line is -1 when
      // the pane is not scrolling.
      bool refresh = this.activePane.ToScroll && (CheckTextCapacity(this.activePane) || textLength == 0);
      // если точно произойдет прокрутка текста - перерисовка не требуетс€
      this.OnTextFlushed(this.activePane.Name, refresh ? null : insert,
        this.activePane.ToScroll ? this.activePane.LinesCount : -1, refresh);

      // Non-group panes turn scrolling back on after every write; group panes keep their setting.
      if (!this.activePane.IsGroup)
        this.activePane.ToScroll = true;
    }

    /// <summary>
    /// Appends one entry to a pane and keeps LinesCount equal to the number of lines ended so far,
    /// returning the index of the entry's last line. Text for the active pane goes to textBuffer
    /// and is shown on the timer flush; text for any other pane is appended to its stored text.
    /// Example without time stamps: on an empty pane "abc" gives LinesCount 1 and returns 0, then
    /// "x\ny" adds one counted '\n' plus the final line, giving 3 and returning 2.
    /// </summary>
    private int WriteToOutput(string paneName, string text)
    {
      StudioOutputPane pane = (StudioOutputPane) this.GetPane(paneName);
      if (pane == null)
      {
        this.OnInvalidPane(paneName);
        return -1;
      }

      bool buff = this.ActivePane == pane.Name && this.outputWindow != null && this.outputWindow.IsControlCreated;
      StringBuilder targetText;
      if (buff)
        targetText = this.textBuffer;
      else
        targetText = pane.Text;

      int linesCount = pane.LinesCount;
      bool mustTrimStart = text.StartsWith(Environment.NewLine);
      // A time stamp line is written only when both the pane and the Shell option ShowEventTime
      // ask for it, and never for group panes.
      bool addTime = pane.ShowTime && !pane.IsGroup && (bool) ServiceManager.Options.GetValue("Shell", "ShowEventTime");
      if (addTime)
        // перед каждым новым “ј√ом вывода возможен переход на новую строку (время выводитс€ с новой строки)
      {
        if (linesCount != 0)
        {
          // On a pane that already has lines, a blank line separates the time stamp from earlier
          // output and is counted here.
          targetText.Append(Environment.NewLine);
          pane.LinesCount++; // если приходиться добавл€ть символ \n, компенсируем этот символ, дописанный в конце
        }

        pane.LinesCount++;
        targetText.Append("--").Append(" ").Append(DateTime.Now.ToLongTimeString()).Append(" ").Append("--");
        if (!mustTrimStart) // что бы далее не перейти на еще одну новую строку
          targetText.Append(Environment.NewLine);
      }

      // не можем вставл€ть в начало метод Insert, так как это приводит к неверному подсчету линий
      // дополнительна€ проверка: если панель очищена и нет вывода времени
      if ((mustTrimStart && linesCount == 0) && !addTime)
        // удал€ем Environment.NewLine только после "чистого" вывода
      {
        // On an empty pane without a time stamp a leading NewLine is skipped, and the decrement
        // cancels the '\n' counted in the loop below. Example: "\r\nabc" on an empty pane ends
        // with LinesCount 1.
        targetText.Append(text, Environment.NewLine.Length, text.Length - Environment.NewLine.Length);
        pane.LinesCount--;
      }
      else
        targetText.Append(text);

      int indexN = -1;
      while ((indexN = text.IndexOf('\n', indexN + 1)) > -1)
        pane.LinesCount++;

      // With a time stamp, the text's leading NewLine ends the time stamp line, which was already
      // counted, so its '\n' is not counted twice.
      if (mustTrimStart & addTime)
        pane.LinesCount--;

      pane.LinesCount++;

      targetText.Append(Environment.NewLine);

      if (buff)
      {
        // On the buffered path, when the pane text plus the buffer exceeds the limit, the trimmed
        // result is built in the buffer and the pane's stored text is emptied, so the flush
        // rewrites the pane from the start.
        if (pane.ToScroll && pane.Text.Length + targetText.Length > MaxOutputSize)
          // ни€ка€ прокрутка (и это порладок) при условии, что общий размер полностью превышает лимит (он всегда больше)
        {
          // If the buffer alone is under the limit, the pane's text is put in front of it so that
          // old lines can be trimmed together.
          if (targetText.Length < MaxOutputSize)
            // 1. такое возможно в случае, когда содержимое панели < лимита, и очередной вывод размером > лимита - поэтому все целикком идет в буфер
            //    при следующих итераци€х прокрутки - буфер и панель имеют одинаковые границы вывода, и может начать сработать ниже приведенна€ ветка проверок
            targetText.Insert(0, pane.Text);
          else
          {
            // 2. случай, когда очередной вывод > лимита - такой вывод игнорируетс€, то есть панель обнул€етс€
            pane.Errors.Clear();
            pane.LinesCount = 0; // инициализируем в любом случае - так как точно будет хот€бы перерисовка  
            // Otherwise the pane's old text is dropped and its errors are cleared, and LinesCount
            // is recounted from the buffer's '\n' characters.
            for (int i = 0; i < targetText.Length; i++)
              if (targetText[i] == '\n')
                pane.LinesCount++;
          }

          var needToLinesClear = CheckTextCapacity(pane, targetText);
          if (needToLinesClear > 0)
            pane.LinesCount -= needToLinesClear;

          // activePane is this same pane here, since buffering happens only for the active pane.
          activePane.Text.Length = 0; // очищаем только без пересчетов LinesCount

          // перед отправкой текстового буфера отображени€ - обнул€ем положение каретки - так как она будет в другом месте
          // (в самом начале, помимо случа€ отсутстви€ прокрутки будет еще перерисованной)
          pane.CarriagePosition = new Point(-1, -1);
        }

        // Only the first buffered write starts the timer, so later writes are flushed with it
        // instead of pushing it back.
        if (!outputDelayTimer.Enabled)
          outputDelayTimer.Start();
      }
      else
      {
        if (pane.ToScroll)
        {
          // The unbuffered path trims the stored text at once and resets the caret position.
          CheckTextCapacity(pane);
          pane.CarriagePosition = new Point(-1, -1);
        }

        if (!pane.IsGroup)
          pane.ToScroll = true;
      }

      return pane.LinesCount - 1;
    }

    /// <summary>
    /// Trims a pane's own text and lowers its LinesCount by the number of removed lines; returns
    /// true when anything was removed.
    /// </summary>
    private static bool CheckTextCapacity(StudioOutputPane targetPane)
    {
      int newLinesCount = CheckTextCapacity(targetPane, targetPane.Text);
      if (newLinesCount > 0) //  произошла прокрутка
      {
        targetPane.LinesCount -= newLinesCount;
        return true;
      }

      return false;
    }

    /// <summary>
    /// ¬ыполн€ем прокрутку текста в выводе.
    /// </summary>
    private static int CheckTextCapacity(StudioOutputPane targetPane, StringBuilder text)
    {
      if (text.Length > MaxOutputSize)
      {
        int textLength = text.Length;
        int beginIndex = -1;
        int removedLineCount = 0;

        do
        {
          int searchBeginIndex = beginIndex == -1 ? 0 : beginIndex;
          for (int i = searchBeginIndex; i < text.Length; i++)
          {
            if (text[i] == '\n')
            {
              beginIndex = i + 1;
              break;
            }
          }

          // When the first search finds no '\n', the whole text is removed.
          if (beginIndex == -1)
            beginIndex = textLength;

          removedLineCount++;
        } while (textLength - beginIndex > MaxOutputSize / 2);

        text.Remove(0, beginIndex);

        if (targetPane.CanContainErrors)
          ChangeErrorsPositions(targetPane, removedLineCount);

        return removedLineCount;
      }

      return 0;
    }

    /// <summary>
    /// —двигаем линии, содержащие ошибки.
    /// </summary>
    private static void ChangeErrorsPositions(StudioOutputPane targetPane, int removedLinesCount)
    {
      Dictionary<int, IError> oldErrors = new Dictionary<int, IError>(targetPane.Errors);
      targetPane.Errors.Clear();

      foreach (KeyValuePair<int, IError> pair in oldErrors)
      {
        int move = pair.Key - removedLinesCount;
        if (move >= 0)
          targetPane.Errors.Add(move, pair.Value);
      }
    }

    /// <summary>
    /// In every pane, drops the output lines whose error has left the error list. Keys are
    /// collected first, so the map is not changed while its keys are being enumerated.
    /// </summary>
    private void OnErrorsRemoved(object sender, ErrorListEventArgs e)
    {
      foreach (string paneName in panes.Keys)
      {
        // удал€ем ошибки пропавшие из списка ошибок
        ArrayList removeErrorOutput = new ArrayList();
        foreach (int outline in ((StudioOutputPane) panes[paneName]).Errors.Keys)
          if (e.Errors.Contains(((StudioOutputPane) panes[paneName]).Errors[outline]))
            removeErrorOutput.Add(outline);

        foreach (int remove in removeErrorOutput)
          ((StudioOutputPane) panes[paneName]).Errors.Remove(remove);
      }
    }

    private void outputDelayTimer_Elapsed(object sender, ElapsedEventArgs e)
    {
      // Runs when the one-shot delay ends and writes out the text collected since the first
      // buffered write.
      FlushTextBuffer();
    }

    /// <summary>
    /// Raised after a pane is cleared or becomes active.
    /// </summary>
    public event EventHandler UpdatePane;
    public event OutputEventHandler TextFlushed;

    private void OnUpdatePane()
    {
      if (UpdatePane != null)
        UpdatePane(this, EventArgs.Empty);
    }

    private void OnTextFlushed(string pane, string text, int line, bool refresh)
    {
      if (TextFlushed != null)
        TextFlushed(this, new OutputEventArgs(pane, text, line, refresh));
    }
  }

  /// <summary>
  /// Carries one flush: the pane name, the appended text or null when the whole pane must be
  /// redrawn, the line count or -1 when the pane is not scrolling, and whether a full refresh is
  /// requested.
  /// </summary>
  public class OutputEventArgs : EventArgs
  {
    private string pane;
    private string text;
    private int line;
    private bool refresh;

    public OutputEventArgs(string pane, string text, int line, bool refresh)
    {
      this.pane = pane;
      this.text = text;
      this.line = line;
      this.refresh = refresh;
    }

    public string Pane
    {
      get { return this.pane; }
    }

    public string Text
    {
      get { return this.text; }
    }

    public int Line
    {
      get { return this.line; }
    }

    public bool Refresh
    {
      get { return this.refresh; }
    }
  }

}
