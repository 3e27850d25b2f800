/*
 * Buffers text for named output panes and hands it to listeners through OutputAppended. Calls from
 * other threads are queued to the UI thread with BeginInvoke and all end in OnOutputAction. Text
 * for the active pane collects in pendingString and is flushed by a 300 ms one-shot timer, so a
 * burst of writes reaches listeners as one append; other panes append straight to their own Text.
 * Each pane counts its lines in CurrentLength. Error lines are keyed by line index in the pane's
 * Errors map. TrimText caps cached text and shifts those keys, and a shared ErrorsRemoved handler
 * drops entries for removed errors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Devart.Shell.Common.Resources;
using Devart.Shell.Common.Utils;

namespace Devart.Shell.Studio
{
	sealed internal class VSOutputPane : OutputPane
	{
		/// <summary>
		/// Compared against StringBuilder lengths, so the limit is counted in characters.
		/// </summary>
		private static int MaxTextLength = 1024 * 1024; /* 1 Mb */
        /// <summary>
        /// Ceiling on characters queued by OutputString but not yet taken by OnOutput, ten times
        /// the pane limit; producer threads wait while it is exceeded.
        /// </summary>
        private static int ClearUntilLength = MaxTextLength * 10;

		/// <summary>
		/// The pane whose text goes through pendingString and the timer; null until a pane is made
		/// active.
		/// </summary>
		private VSOutputPaneItem activeItem;

		private System.Timers.Timer	elapsedTimer = null;	

		/// <summary>
		/// Both pendingString and pendingClear belong to activeItem, which is why the active pane
		/// is flushed before it changes.
		/// </summary>
		private StringBuilder pendingString = new StringBuilder();
		private object pendingLock = new Object();
		private bool pendingClear;
        /// <summary>
        /// Guarded by pendingLock: OutputString adds each text's length and OnOutput subtracts it
        /// once that text is handled.
        /// </summary>
        private int pendingTotalLen;

		private EventHandler<ErrorListEventArgs> removeErrorsEventHandler;

		public event EventHandler ActiveItemChanged;
		public event OutputEventHandler OutputAppended;

        public VSOutputPane()
		{
		}

		protected override void Initialize()
		{
			base.Initialize();

			this.elapsedTimer = new System.Timers.Timer();
			((System.ComponentModel.ISupportInitialize)this.elapsedTimer).BeginInit();
			// One-shot: each Start schedules a single flush 300 ms later, and AddInternalString
			// restarts it only when it is not already running.
			this.elapsedTimer.AutoReset = false;
			this.elapsedTimer.Interval = 300.0;
			this.elapsedTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.OnTimerElapsed);
			((System.ComponentModel.ISupportInitialize)this.elapsedTimer).EndInit();
			// Makes Elapsed run on the UI thread, so ApplyPendingString never runs at the same
			// time as the BeginInvoke'd actions.
			this.elapsedTimer.SynchronizingObject = ControlHelper;

			IWindowService ws = ServiceManager.TryGetService<IWindowService>();
			if (ws != null)
				window = ws.FindToolWindow(ShellToolWindows.Output);
		}

		public override string ActivePane
		{
			get
			{
				if (activeItem == null)
					return string.Empty;
				else
					return activeItem.Name;
			}
			// Switching panes is queued like output, so it keeps its order relative to text
			// already queued from the same thread.
			set
			{
				if (ControlHelper != null && ControlHelper.InvokeRequired)
				{
					ControlHelper.BeginInvoke(new UpdateTextDelegate(OnOutputAction), OutputActions.SetActivePane, value, null);
				}
				else
				{
					OnOutputAction(OutputActions.SetActivePane, value, null);
				}
			}
		}

		public override void LoadFromCache(System.IO.Stream stream)
		{
			base.LoadFromCache(stream);
			UpdateActivePane();
		}

        protected override OutputPaneItem CreateOutputPane(string paneName, string caption, 
			int imageIndex, int imageReadOnlyIndex, bool showTime, bool needCache)
		{
			return new VSOutputPaneItem(this, paneName, caption, imageIndex, 
				    imageReadOnlyIndex, showTime, needCache);
		}

		public override void OutputString(string paneName, string text, bool forceVisible)
		{
			if (window == null)
				return;

			lock (pendingLock)
			{
                // Counted before queuing, so the wait below also sees this text's own length.
                pendingTotalLen += text.Length;
			}

            if (ControlHelper != null && ControlHelper.InvokeRequired)
			{
                // A single string longer than the ceiling raises the limit to its own length;
                // otherwise the wait would never end. For a 12,000,000-character text, the thread
                // waits until the backlog falls to 12,000,000, meaning only this text is still
                // pending.
                int maxLen = ClearUntilLength;
                if (text.Length > ClearUntilLength)
                    maxLen = text.Length;

                // Waits until the UI thread drains the backlog; this runs only when
                // InvokeRequired is true, so the UI thread never waits here.
                while (System.Threading.Thread.VolatileRead(ref pendingTotalLen) > maxLen)
                {
                    System.Threading.Thread.Sleep(1);
                }

                ControlHelper.BeginInvoke(new UpdateTextDelegate(OnOutputAction), 
					OutputActions.Output, paneName, new object[]{text, forceVisible});
			}
			else
			{
				OnOutputAction(OutputActions.Output, paneName, new object[]{text, forceVisible});
			}
		}

		public override void OutputErrorString(string paneName, string text, IError error)
		{
			if (ControlHelper != null && ControlHelper.InvokeRequired)
			{
				ControlHelper.BeginInvoke(new UpdateTextDelegate(OnOutputAction), 
					OutputActions.ErrorOut, paneName, new object[]{text, error});
			}
			else
			{
				OnOutputAction(OutputActions.ErrorOut, paneName, new object[]{text, error});
			}
		}

		public override void Clear(string paneName)
		{
			if (ControlHelper != null && ControlHelper.InvokeRequired)
			{
				ControlHelper.BeginInvoke(new UpdateTextDelegate(OnOutputAction),
					OutputActions.Clear, paneName, null);
			}
			else
			{
				OnOutputAction(OutputActions.Clear, paneName, null);
			}
		}

		public override void SetScroll(string paneName, bool autoScroll)
		{
			// Panes of any other item type ignore the scroll request.
			if (this[paneName] is VSOutputPaneItem)
				((VSOutputPaneItem)this[paneName]).SetScroll(autoScroll);
		}

		public override void Unload()
		{
			if (this.elapsedTimer != null)
			{
				this.elapsedTimer.Dispose();
				this.elapsedTimer = null;
				// Runs only when the timer still exists, so a second Unload does not repeat it.
				ResetActivePane();
			}

			if (this.removeErrorsEventHandler != null)
			{
				IErrorListService el = ServiceManager.TryGetService<IErrorListService>();
				if (el != null)
					el.ErrorsRemoved -= this.removeErrorsEventHandler;
				// Cleared so that a later OnErrorOut builds and subscribes the handler again.
				this.removeErrorsEventHandler = null;
			}

			base.Unload();
		}

		internal IList<OutputPaneItem> KeyedPanes
		{
			get { return panesList; }
		}

		protected override void OnOutputAction(OutputActions action, string paneName, object[] args)
		{
			if (window == null)
				return;

			switch (action)
			{
				case OutputActions.ErrorOut :
					OnErrorOut(paneName, (string)args[0], (IError)args[1]);
					break;
				case OutputActions.Output :
					OnOutput(paneName, (string)args[0], (bool)args[1]);
					break;
				case OutputActions.SetActivePane :
					if (this[paneName] == null)
						ShowUnknownPaneError(paneName);
					else
						SetActivePaneItem(paneName, false);

					break;
				case OutputActions.Clear :
					// If the active pane still has a flush pending, the clear is deferred to
					// ApplyPendingString so it happens after the text queued before it, not
					// before.
					if (!this.elapsedTimer.Enabled || this[paneName] != this.activeItem)
						OnClear(paneName);
					else
						this.pendingClear = true;
					break;
				default :
					base.OnOutputAction(action, paneName, args);
					break;
			}
		}

		private void OnClear(string paneName)
		{
			((VSOutputPaneItem)panes[paneName]).Clear();
			RaiseActiveItemChanged();
		}

		private void OnErrorOut(string paneName, string text, IError error)
		{
			if (error.Category == Devart.Shell.ErrorCategory.Warning)
                Common.Tracer.WriteWarningLine("Output: {0}", text);
			else
                Common.Tracer.WriteErrorLine("Output: {0}", text);

            // A negative index means the pane name was unknown and has already been reported, so
            // no navigator is added.
            int indexAt = AddInternalString(paneName, text);
            if (indexAt < 0)
                return;

			VSOutputPaneItem outputPane = (VSOutputPaneItem)panes[paneName];
            AddErrorNavigator(error, indexAt, outputPane);

            // Built once and shared by all panes: it scans every pane's map each time errors are
            // removed.
            if (this.removeErrorsEventHandler == null)
			{
				this.removeErrorsEventHandler = delegate (object sender, ErrorListEventArgs e)
                {
                    foreach (string pn in panes.Keys)
                    {
                        // Matching keys are collected first so the map is not changed while its
                        // keys are being enumerated.
                        ArrayList temp = new ArrayList();

                        foreach (int pos in ((VSOutputPaneItem)panes[pn]).Errors.Keys)
                        {
                            if (e.Errors.Contains(((VSOutputPaneItem)panes[pn]).Errors[pos]))
                                temp.Add(pos);
                        }

                        foreach (int pos in temp)
                        {
                            ((VSOutputPaneItem)panes[pn]).Errors.Remove(pos);
                        }
                    }
                };

				if (ServiceManager.ErrorList != null)
					ServiceManager.ErrorList.ErrorsRemoved += this.removeErrorsEventHandler;
			}
		}

        private static void AddErrorNavigator(IError error, int indexAt, VSOutputPaneItem outputPane)
        {
            outputPane.Errors.Add(indexAt, error);
            indexAt--;

            for (int msgLen = error.Description.Length, i = 0; i < msgLen && indexAt >= 0; --indexAt, ++i)
            {
                i = error.Description.IndexOf("\n", i);
                if (i < 0)
                    break;

                outputPane.Errors.Add(indexAt, error);
            }
        }

        private void OnOutput(string paneName, string text, bool forceVisible)
		{
			lock (pendingLock)
            {
                Common.Tracer.WriteInfoLine("Output: {0}", text);
                // Releases producer threads waiting in OutputString; the direct path also runs
                // through here, so the counter always returns to balance.
                pendingTotalLen -= text.Length;
            }

            // Making the pane active first routes this text into pendingString and the timed
            // flush.
            if (forceVisible)
					SetActivePaneItem(paneName, false);

			AddInternalString(paneName, text);
		}

		private void SetActivePaneItem(string paneName, bool forceShow)
		{
			// Selecting the pane that is already active does nothing, so no flush and no
			// ActiveItemChanged.
			if (window == null || ActivePane == paneName)
				return;
			
			if (this.elapsedTimer.Enabled)
				this.elapsedTimer.Stop();

			// Text and any deferred clear still pending are applied to the outgoing pane before
			// activeItem is replaced.
			ApplyPendingString();

			this.activeItem = (VSOutputPaneItem)panes[paneName];
			RaiseActiveItemChanged();
		}

		private void ApplyPendingString()
		{
			if (window == null || !window.IsControlCreated || this.activeItem == null)
				return;

			if (this.pendingString.Length != 0)
             	AppendString();
			else
				AppendCachedString(this.activeItem.Name, string.Empty, this.activeItem.CurrentLength, false);

			this.pendingString.Length = 0;

			if (this.pendingClear)
			{
				this.pendingClear = false;
				OnClear(this.activeItem.Name);
			}
		}

		private void AppendString()
		{
			int currentLength = this.activeItem.Text.Length;
			string text = null;

			// Leading line breaks are dropped when the pane is empty so its text does not begin
			// with blank lines.
			if (currentLength == 0)
				text = this.pendingString.ToString().TrimStart('\r', '\n');
			else
				text = this.pendingString.ToString();

			this.activeItem.Text.Append(text);

			bool addFullText = false;

			if (this.activeItem.CacheOutput)
			{
				bool removedString = TrimText(this.activeItem);
				// After a trim or on an empty pane, listeners get a null text with fullText true
				// and must reload the whole buffer; otherwise they get just the new piece. A pane
				// that does not cache passes -1 as the length.
				addFullText = (removedString || currentLength == 0);
			}

			AppendCachedString(this.activeItem.Name, addFullText ? null : text, 
				this.activeItem.CacheOutput ? this.activeItem.CurrentLength : -1, addFullText);

            if (!this.activeItem.IsReadOnly)
                this.activeItem.SetScroll(true);
        }

		/// <summary>
		/// Appends one entry, with an optional timestamp line, to the pane and returns the index of
		/// its last line. CurrentLength counts the lines written so far. For an empty pane with no
		/// timestamp, "a\nb" counts one newline plus the trailing one, giving CurrentLength 2 and a
		/// result of 1 (the line "b"). Returns -1 for an unknown pane.
		/// </summary>
		private int AddInternalString(string paneName, string text)
		{
			VSOutputPaneItem opInfo = (VSOutputPaneItem)this[paneName];
			if (opInfo == null)
			{
				ShowUnknownPaneError(paneName);
				return -1;
			}

			bool isActivePane = ActivePane == opInfo.Name && window != null && window.IsControlCreated;
			StringBuilder sbOutput;

			// The active pane's text is held back for the timer; other panes write straight into
			// their own buffer.
			if (isActivePane)
				sbOutput = pendingString;
			else
				sbOutput = opInfo.Text;
			int startOutputPos = opInfo.CurrentLength;
			bool startsWithNewLine = text.StartsWith(Environment.NewLine);
			bool insertTime = opInfo.ShowTime && !opInfo.IsReadOnly && (bool)ServiceManager.Options.GetValue("Shell", "ShowEventTime");

			if (insertTime)
			{
				if (startOutputPos != 0)
				{
					sbOutput.Append(Environment.NewLine);
					opInfo.CurrentLength++;
				}

				opInfo.CurrentLength++;
				sbOutput.Append(string.Concat("--", " ", DateTime.Now.ToLongTimeString(), " ", "--"));

				if (!startsWithNewLine)
					sbOutput.Append(Environment.NewLine);
			}
			
			if (startsWithNewLine && startOutputPos == 0 && !insertTime)
			{
				// The leading newline is dropped so an empty pane does not start blank; the
				// decrement cancels the count the loop below still makes for it.
				sbOutput.Append(text, Environment.NewLine.Length, text.Length - Environment.NewLine.Length);
				opInfo.CurrentLength--;
			}
			else
			{
				sbOutput.Append(text);
			}

			int indexNewLine = -1;
			while (true)
			{
				// Counts every '\n' in the original text, including a leading one that was
				// stripped or that ends the timestamp line.
				indexNewLine = text.IndexOf('\n', ++indexNewLine);
				if (indexNewLine <= -1)
					break;
				opInfo.CurrentLength++;
			}

			// Here the text's leading newline ended the timestamp line, which was already counted
			// above.
			if (startsWithNewLine && insertTime)
				opInfo.CurrentLength--;

			opInfo.CurrentLength++;

			sbOutput.Append(Environment.NewLine);

			if (isActivePane)
			{
                // Only when the cached text plus pending text would exceed the limit: a short
                // pending buffer gets the existing text put in front so the trim sees all of it; a
                // pending buffer at or above the limit replaces it, so the errors are cleared and
                // lines are recounted from the pending text alone.
                if (activeItem.CacheOutput && activeItem.Text.Length + sbOutput.Length > MaxTextLength)
                {
                    if (sbOutput.Length < MaxTextLength)
                        sbOutput.Insert(0, activeItem.Text.ToString());
                    else
                    {
                        activeItem.Errors.Clear();
                        activeItem.CurrentLength = 0;

                        for (int i = 0; i < sbOutput.Length; i++)
                            if (sbOutput[i] == '\n')
                                activeItem.CurrentLength++;
                    }

                    int removedRowsCount = TrimText(activeItem, sbOutput);

                    if (removedRowsCount > 0)
                        activeItem.CurrentLength -= (removedRowsCount);

                    // The combined content now lives in pendingString, so the cached text is
                    // emptied; AppendString then sees an empty pane and asks listeners for a full
                    // reload.
                    this.activeItem.Text.Length = 0;
					this.activeItem.SetPosition(new System.Drawing.Point(-1, -1));
				}
				
				if (!this.elapsedTimer.Enabled)
					this.elapsedTimer.Start();
			}
			else
			{
				if (opInfo.CacheOutput)
				{
					TrimText(opInfo);
					opInfo.SetPosition(new System.Drawing.Point(-1, -1));
				}
				
				if (!opInfo.IsReadOnly)
                {
					opInfo.SetScroll(true);
                }
            }

			// CurrentLength counts lines, so this is the zero-based index of the entry's last
			// line.
			return opInfo.CurrentLength - 1;
		}

		/// <summary>
		/// Trims the pane's own buffer and reports whether any lines were removed, which
		/// AppendString uses to ask for a full reload.
		/// </summary>
		private static bool TrimText(VSOutputPaneItem outputPane)
		{
			int removedRowsCount = TrimText(outputPane, outputPane.Text);

			if (removedRowsCount > 0)
            {
				outputPane.CurrentLength -= removedRowsCount;
                return true;
            }

            return false;
		}

		private static int TrimText(VSOutputPaneItem outputPane, StringBuilder text)
        {
			if (text.Length <= MaxTextLength)
				return 0;

			int startIndex = -1;
            int removedRowsCount = 0;
            int textLen = text.Length;

			do
			{
				for (int i = startIndex == -1 ? 0 : startIndex; i < text.Length; i++)
					if (text[i] == '\n')
					{
						startIndex = i + 1;
						break;
					}

				// Text with no newline at all is removed entirely and counted as one line.
				if (startIndex == -1)
					startIndex = textLen;

                removedRowsCount++;
            }
			while (textLen - startIndex > (MaxTextLength / 2));

            text.Remove(0, startIndex);
            
            if (outputPane.CanContainErrors)
            {
                int indexErr = 0;
                Dictionary<int, IError> errors = new Dictionary<int, IError>(outputPane.Errors);
                outputPane.Errors.Clear();
                foreach (KeyValuePair<int, IError> err in errors)
                {
                    indexErr = err.Key - removedRowsCount;
                    if (indexErr >= 0)
                        outputPane.Errors.Add(indexErr, err.Value);
                }
            }

            return removedRowsCount;
        }

		private void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			ApplyPendingString();
		}

		private void RaiseActiveItemChanged()
		{
			if (ActiveItemChanged != null)
				ActiveItemChanged(this, EventArgs.Empty);
		}

		private void AppendCachedString(string paneName, string text, int currentLength, bool fullText)
		{
			if (OutputAppended != null)
				OutputAppended(this, new OutputEventArgs(paneName, text, currentLength, fullText));
		}
	}
}
