/*
 * Routes output text and error messages into named output panes and pushes the active pane's text
 * to listeners through the Output event. The public calls go through PerformOutputAction, and
 * OnOutputAction dispatches them by kind. Text for the active pane collects in textBuffer and is
 * flushed by a one-shot 300 ms timer in RefreshActiveSection. Text for any other pane goes
 * straight into that section's Text. Errors are mapped to line numbers in each section's Errors
 * table, and truncation keeps that mapping aligned. The ErrorsRemoved subscription is made on the
 * first error and dropped in Unload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Timers;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Studio;

namespace Devart.Shell.Studio
{
	/// <summary>
	/// Manages the output tool window and its output buffers. 
	/// </summary>
	internal sealed partial class OutputManager : OutputManagerBase
	{
		/// <summary>
		/// Character limit for a pane's text. Once it is exceeded, whole lines are removed from the
		/// start until at most half of the limit remains.
		/// </summary>
		private static int MaxOutputLength = 1048576;

		private OutputSection activeSection;

        private System.Timers.Timer refreshTextTimer;

		/// <summary>
		/// Set when Clear targets the active pane while a flush is pending. RefreshActiveSection
		/// then clears the pane after writing the buffer, and resets the flag.
		/// </summary>
		private bool scrolledDown;

		/// <summary>
		/// Text for the active pane that has not yet been flushed into its section's Text. It is
		/// guarded by textBufferLock only where textBufferLength changes.
		/// </summary>
		private StringBuilder textBuffer = new StringBuilder();

		/// <summary>
		/// Counts characters queued by OutputString but not yet handled by OnOutputText. It is
		/// raised on the caller's side and lowered when the action runs.
		/// </summary>
		private int textBufferLength;

		private object textBufferLock = new object();

		/// <summary>
		/// Holds the handler subscribed to ErrorsRemoved, so Unload can detach the same delegate. A
		/// null value means no subscription has been made.
		/// </summary>
		private EventHandler<ErrorListEventArgs> errors;

		public OutputManager()
		{
		}

		protected override void Initialize()
		{
			base.Initialize();

			this.refreshTextTimer = new System.Timers.Timer();
			this.refreshTextTimer.BeginInit();
			// With AutoReset off the timer fires once per Start, so several appends within 300 ms
			// share one flush.
			this.refreshTextTimer.AutoReset = false;
			this.refreshTextTimer.Interval = 300;
			this.refreshTextTimer.Elapsed += this.refreshTextTimer_Elapsed;
			this.refreshTextTimer.EndInit();
			// Elapsed is raised through the SyncInvoke object, so RefreshActiveSection runs there
			// rather than on a pool thread.
			this.refreshTextTimer.SynchronizingObject = ServiceManager.SyncInvoke;

			var window = ServiceManager.TryGetService<IWindowService>();
			if (window != null)
			{
				// If no window service exists, Window stays null, and output and output actions
				// are then ignored.
				this.Window = window.FindToolWindow(ShellToolWindows.Output);
			}
		}

		public override string ActivePane
		{
			get
			{
				return this.activeSection == null ? string.Empty : this.activeSection.Name;
			}
			set
			{
				// Routed synchronously. A pane that does not exist yet is created instead of being
				// activated.
				this.PerformOutputAction(OutputAction.SetActive, value, null, false);
			}
		}

		public IEnumerable<PaneControl> GetPanes()
		{
			return this.GetOutputPanes();
		}

		public override void LoadFromCache(Stream layoutCache)
		{
			base.LoadFromCache(layoutCache);
			this.LoadOptions();
		}

		protected override PaneControl CreateOutputPane(string name, string caption, int max, int lines, bool showTime, bool containsErrors)
		{
			return new OutputSection(this, name, caption, max, lines, showTime, containsErrors);
		}

		public override void OutputString(string paneName, string text, bool endLine)
		{
			if (this.Window == null)
			{
				return;
			}
			lock (this.textBufferLock)
			{
				this.textBufferLength += text.Length;
			}
			// The count is raised before queueing, and OnOutputText lowers it by the same length.
			this.PerformOutputAction(OutputAction.OutputString, paneName, new object[] { text, endLine }, true /* async */);
		}

		public override void OutputErrorString(string paneName, string text, IError error)
		{
			this.PerformOutputAction(OutputAction.OutputErrorString, paneName, new object[] { text, error }, true);
		}

		public override void Clear(string paneName)
		{
			this.PerformOutputAction(OutputAction.Clear, paneName, null, true);
		}

		public override void SetScroll(string paneName, bool scroll)
		{
			OutputSection s = this.GetOutputPane(paneName) as OutputSection;
			if (s != null)
			{
				s.ScrollToEnd(scroll);
			}
		}

		/// <summary>
		/// CleanupOutput runs only when a timer was created, that is, after Initialize.
		/// </summary>
		public override void Unload()
		{
			if (this.refreshTextTimer != null)
			{
				this.refreshTextTimer.Dispose();
				this.refreshTextTimer = null;

				this.CleanupOutput();
			}

			if (this.errors != null)
			{
				var errorList = ServiceManager.TryGetService<IErrorListService>();
				if (errorList != null)
				{
					errorList.ErrorsRemoved -= this.errors;
				}
				this.errors = null;
			}
			base.Unload();
		}

		protected override void OnOutputAction(OutputAction action, string paneName, object[] args)
		{
			if (this.Window == null)
			{
				return;
			}

			switch (action)
			{
				case OutputAction.OutputErrorString:
					// The argument order matches the arrays built in OutputErrorString and
					// OutputString.
					this.OnOutputError(paneName, args[0] as string, args[1] as IError);
					break;
				case OutputAction.OutputString:
					this.OnOutputText(paneName, args[0] as string, (bool)args[1]);
					break;
				case OutputAction.SetActive:
					// A missing pane is created here. An existing pane becomes active, which
					// flushes the previous one first.
					if (this.GetOutputPane(paneName) == null)
					{
						this.CreateOutputPane(paneName);
					}
					else
					{
						this.SetActivePane(paneName, false);
					}
					break;
				case OutputAction.Clear:
					// While a flush is pending, clearing the active pane is deferred. RefreshActiveSection clears
					// the pane after writing the buffered text, so a pending flush cannot
					// repopulate it.
					if (!this.refreshTextTimer.Enabled || paneName != this.ActivePane)
					{
						this.ClearPaneTextInternal(paneName);
					}
					else
					{
						this.scrolledDown = true;
					}
					break;
				default:
					base.OnOutputAction(action, paneName, args);
					break;
			}
		}

		private void ClearPaneTextInternal(string paneName)
		{
			var section = ((OutputSection)this.GetPaneTable()[paneName]);
			section.ClearPaneTextInternal();
			this.OnActiveRichSectionChanged();
		}

		/// <summary>
		/// Traces the message, appends it, and binds the error to the line index that AppendText
		/// returns.
		/// </summary>
		private void OnOutputError(string paneName, string text, IError error)
		{
			if (error.Category == ErrorCategory.Warning)
			{
				Tracer.WriteWarningLine("Output: {0}", text);
			}
			else
			{
				Tracer.WriteErrorLine("Output: {0}", text);
			}
			int line = this.AppendText(paneName, text);

			var section = (OutputSection)this.GetPaneTable()[paneName];
			AddError(error, line, section);

			if (this.errors == null)
			{
				this.errors = this.errorList_ErrorsRemoved;
				if (ServiceManager.ErrorList != null)
				{
					ServiceManager.ErrorList.ErrorsRemoved += this.errors;
				}
			}
		}

		private static void AddError(IError error, int line, OutputSection section)
		{
			section.Errors.Add(line, error);
			line--;

			int textLines = error.Description.Length;
			for (int counter = 0; (counter < textLines) && (line >= 0); line--, counter++)
			{
				counter = error.Description.IndexOf("\n", counter);
				if (counter < 0)
				{
					break;
				}
				section.Errors.Add(line, error);
			}
		}

		private void OnOutputText(string paneName, string text, bool lineCompleted)
		{
			lock (this.textBufferLock)
			{
				Tracer.WriteInfoLine("Output: {0}", text);
				this.textBufferLength -= text.Length;
			}
			// A completed line makes this pane active, so its text goes through the buffer and
			// timer path.
			if (lineCompleted)
			{
				this.SetActivePane(paneName, false);
			}
			this.AppendText(paneName, text);
		}

		private void SetActivePane(string paneName, bool switchSectionLater)
		{
			if (this.Window == null || this.ActivePane == paneName)
			{
				return;
			}

			// Stopping the timer and flushing now is required because textBuffer belongs to the
			// current active pane. Otherwise its text would be written into the new pane.
			if (this.refreshTextTimer.Enabled)
			{
				this.refreshTextTimer.Stop();
			}
			this.RefreshActiveSection();

			this.activeSection = (OutputSection)this.GetPaneTable()[paneName];
			this.OnActiveRichSectionChanged();
		}

		private void RefreshActiveSection()
		{
			if (this.Window == null || this.Window.HostedControl == null || this.activeSection == null)
			{
				return;
			}

			if (this.textBuffer.Length != 0)
			{
				this.RefreshTextTextBox();
			}
			else
			{
				// Even with nothing buffered, listeners get an Output event carrying the current
				// line.
				this.OnOutput(this.activeSection.Name, string.Empty, this.activeSection.CurrentLine, false);
			}

			this.textBuffer.Length = 0;
			if (this.scrolledDown)
			{
				this.scrolledDown = false;
				this.ClearPaneTextInternal(this.activeSection.Name);
			}
		}

		private void RefreshTextTextBox()
		{
			int textLength = this.activeSection.Text.Length;

			string textToAppend = null;

			if (textLength == 0)
			{
				// For an empty pane, leading CR/LF characters are trimmed so the pane does not
				// open with blank lines.
				textToAppend = MiscUtils.TrimStart(this.textBuffer, new char[] { '\r', '\n' });
			}
			else
			{
				textToAppend = this.textBuffer.ToString();
			}

			this.activeSection.Text.Append(textToAppend);

			// A truncation or a previously empty pane makes this a complete update. The event then
			// carries null text, and listeners reload the section's text. The line number is -1
			// when UpdateOnAppend is off.
			bool completeUpdate = this.activeSection.UpdateOnAppend && (TruncateText(this.activeSection) || (textLength == 0));
			this.OnOutput(this.activeSection.Name, completeUpdate ? null : textToAppend, this.activeSection.UpdateOnAppend ? this.activeSection.CurrentLine : -1, completeUpdate);

			if (!this.activeSection.ContainsFocus)
			{
				this.activeSection.ScrollToEnd(true);
			}
		}

		/// <summary>
		/// Appends text plus a trailing NewLine and keeps CurrentLine equal to the line count. It
		/// returns the zero-based index of the last line written, or -1 when the pane had to be
		/// created. Example: an empty pane, no timestamp, and text NewLine+"abc" append "abc".
		/// CurrentLine goes -1, then 0 for the newline in text, then 1, so the method returns 0.
		/// </summary>
		private int AppendText(string paneName, string text)
		{
			var section = (OutputSection)this.GetOutputPane(paneName);
			if (section == null)
			{
				this.CreateOutputPane(paneName);
				return -1;
			}

			bool updateReady = this.ActivePane == section.Name && this.Window != null && this.Window.HostedControl != null;
			// The buffer is used only when the pane is active and hosted. Otherwise the section's
			// Text is edited directly.
			StringBuilder output = updateReady ? this.textBuffer : section.Text;
			int firstLine = section.CurrentLine;
			bool stripEol =
				text.StartsWith(Environment.NewLine);
			bool showTime = section.ShowTime && !section.ContainsFocus && (bool)ServiceManager.Options.GetValue("Shell", "ShowEventTime");
			int counter;

			if (showTime)
			{
				// Later timestamps are preceded by a blank separator line, which adds one more
				// line.
				if (firstLine != 0)
				{
					output.Append(Environment.NewLine);
					section.CurrentLine = section.CurrentLine + 1;
				}
				section.CurrentLine = section.CurrentLine + 1;
				output.Append("--")
					.Append(" ")
					.Append(DateTime.Now.ToLongTimeString())
					.Append(" ")
					.Append("--");
				// If the text starts with a newline, that newline ends the timestamp line instead.
				if (!stripEol)
				{
					output.Append(Environment.NewLine);
				}
			}
			if (stripEol && firstLine == 0 && !showTime)
			{
				output.Append(text, Environment.NewLine.Length, text.Length - Environment.NewLine.Length);
				section.CurrentLine = section.CurrentLine - 1;
			}
			else
			{
				output.Append(text);
			}

			counter = -1;
			while ((counter = text.IndexOf('\n', counter + 1)) > -1)
			{
				section.CurrentLine = section.CurrentLine + 1;
			}
			if (stripEol && showTime)
			{
				section.CurrentLine = section.CurrentLine - 1;
			}

			section.CurrentLine = section.CurrentLine + 1;
			output.Append(Environment.NewLine);

			if (!updateReady)
			{
				if (section.UpdateOnAppend)
				{
					TruncateText(section);
					section.SetSelection(new Point(-1, -1));
				}
				if (!section.ContainsFocus)
				{
					section.ScrollToEnd(true);
				}
			}
			else
			{
				// The section text plus the buffer would exceed the limit. If the buffer alone
				// fits, the section text is prepended so truncation works on the whole content.
				// Otherwise the buffer replaces everything: errors are dropped and CurrentLine is
				// recounted from the buffer's newlines.
				if (section.UpdateOnAppend && (section.Text.Length + output.Length) > MaxOutputLength)
				{
					if (output.Length < MaxOutputLength)
					{
						output.Insert(0, section.Text);
					}
					else
					{
						section.Errors.Clear();
						section.CurrentLine = 0;
						for (int i = 0; i < output.Length; i++)
						{
							if (output[i] == '\n')
							{
								section.CurrentLine++;
							}
						}
					}
					int truncated = TruncateText(section, output);
					if (truncated > 0)
					{
						section.CurrentLine = section.CurrentLine - truncated;
					}
					// Emptying the section's Text makes the next flush a complete update that
					// writes the truncated buffer back.
					this.activeSection.Text.Length = 0;
					section.SetSelection(new Point(-1, -1));
				}
				// The timer is started only when idle, so appends are batched rather than delaying
				// the flush again.
				if (!this.refreshTextTimer.Enabled)
				{
					this.refreshTextTimer.Start();
				}
			}

			return section.CurrentLine - 1;
		}

		/// <summary>
		/// Also lowers CurrentLine by the removed line count. It returns whether anything was
		/// removed.
		/// </summary>
		private static bool TruncateText(OutputSection section)
		{
			var truncated = TruncateText(section, section.Text);
			if (truncated > 0)
			{
				section.CurrentLine = section.CurrentLine - truncated;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Removes whole lines from the start until at most MaxOutputLength / 2 characters remain,
		/// and returns the number of lines removed. Example: 1,100,000 characters in 100-character
		/// lines removes 5,758 lines, leaving 524,200. If the first search finds no newline, the
		/// whole text is removed and counted as one line.
		/// </summary>
		private static int TruncateText(OutputSection section, StringBuilder sb)
		{
			if (sb.Length > MaxOutputLength)
			{
				int beforeTruncateLength = sb.Length;
				int truncateLength = -1;
				int truncatedLinesCount = 0;

				do
				{
					for (int i = (truncateLength == -1 ? 0 : truncateLength); i < sb.Length; i++)
					{
						if (sb[i] == '\n')
						{
							truncateLength = i + 1;
							break;
						}
					}
					if (truncateLength == -1)
					{
						truncateLength = beforeTruncateLength;
					}
					truncatedLinesCount++;
				} while ((beforeTruncateLength - truncateLength) > (MaxOutputLength / 2));

				sb.Remove(0, truncateLength);
				
				if (section.CanContainErrors)
				{
					RescheduleErrors(section, truncatedLinesCount);
				}

				return truncatedLinesCount;
			}

			return 0;
		}

		/// <summary>
		/// Shifts each error's line key down by the removed count. Entries for lines that were
		/// removed are dropped.
		/// </summary>
		private static void RescheduleErrors(OutputSection section, int truncatedLinesCount)
		{
			Hashtable errors = new Hashtable(section.Errors);
			section.Errors.Clear();
			
			foreach (int line in errors.Keys)
			{
				int index = line - truncatedLinesCount;
				if (index >= 0)
				{
					section.Errors.Add(index, (IError)errors[line]);
				}
			}
		}

		private void errorList_ErrorsRemoved(object sender, ErrorListEventArgs e)
		{
			foreach (string section in this.GetPaneTable().Keys)
			{
				// Keys are collected first because removing entries while enumerating the table is
				// not allowed.
				ArrayList forRemove = new ArrayList();
				foreach (int line in ((OutputSection)this.GetPaneTable()[section]).Errors.Keys)
				{
					if (e.Errors.Contains(((OutputSection)this.GetPaneTable()[section]).Errors[line]))
					{
						forRemove.Add(line);
					}
				}
				foreach (int line in forRemove)
				{
					((OutputSection)this.GetPaneTable()[section]).Errors.Remove(line);
				}
			}
		}

		private void refreshTextTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			this.RefreshActiveSection();
		}

		public event EventHandler ActiveRichSectionChanged;

		/// <summary>
		/// Listeners receive the section name, the appended text or null for a full reload, the
		/// current line or -1, and the complete-update flag.
		/// </summary>
		public event OutputEventHandler Output;

		private void OnActiveRichSectionChanged()
		{
			if (this.ActiveRichSectionChanged != null)
			{
				this.ActiveRichSectionChanged(this, System.EventArgs.Empty);
			}
		}

		private void OnOutput(string sectionName, string textToAppend, int currentLine, bool completeUpdate)
		{
			if (this.Output != null)
			{
				this.Output(this, new OutputEventArgs(sectionName, textToAppend, currentLine, completeUpdate));
			}
		}

	}
}
