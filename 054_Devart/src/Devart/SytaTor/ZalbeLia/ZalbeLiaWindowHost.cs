/*
 * Adapts a Visual Studio native text view and its buffer to the IZalbeLiaWindowHost contract,
 * turning editor commands, caret, selection, scroll, focus and text-change notifications into
 * named ZalbeLiaEventArgs raised through ZalbeLiaEvent. SubscribeToEvents puts the host into the
 * view's command filter chain and advises the view and buffer connection points. Exec then runs
 * PreExec, forwards to the previous command target only when PreExec did not consume the command,
 * and runs PostExec after a forward that did not throw. AddUpdate and ProcessCaretChangedEvent
 * compare live view state with cached selection and caret values, so change events fire only when
 * those cached values differ. Subclasses supply the highlighter, editor settings, environment,
 * window handle and prompt text; the rest covers text edits, screen-to-text hit testing and token
 * classification.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using System.Data;
using System.Data.SqlTypes;
using System.Drawing;
using System.Text;
using System.Runtime.InteropServices;

using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

using Devart.Common;
using Devart.SytaTor;
using Devart.SytaTor.UI;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.Controls;
using Devart.Shell.Utils;

using TextSpan = Devart.Shell.TextSpan;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// Provides base implementation of the ZalbeLiaWindowHost
    /// </summary>
    public abstract class ZalbeLiaWindowHost : IZalbeLiaWindowHost, IOleCommandTarget, IVsTextViewEvents, IVsTextLinesEvents, IDisposable
    {

#region Constants
        private const string DefaultFontFamily = "Courier New";
        private const short DefaultFontSize = 10;
#endregion

#region Private Fields
        private DTE2 _dte;
        private IVsTextView _textView;
        private IVsTextLines _textLines;
        /// <summary>
        /// Next target in the view's command filter chain, returned by AddCommandFilter; Exec and
        /// QueryStatus forward to it, and unsubscribing sets it to null.
        /// </summary>
        private IOleCommandTarget _prevCmdTarget;
        /// <summary>
        /// Set true by OnSetFocus and false by OnKillFocus; IsActive only reports this flag.
        /// </summary>
        private bool _isActive = false;
        /// <summary>
        /// False while Exec is running; OnChangeScrollInfo calls AddUpdate only when it is true, so
        /// scrolling caused by a command leaves selection and caret reporting to PostExec.
        /// </summary>
        private bool _isEndUpdate = true;
        /// <summary>
        /// Last first-visible units reported by the view (X horizontal, Y vertical);
        /// SetScrollPositionCash writes it from scroll notifications, and the view itself is never
        /// queried.
        /// </summary>
        private Point _scrollPosition = new Point(0, 0);
        /// <summary>
        /// Last caret position that was reported, stored as (column, line).
        /// </summary>
        private Point _caretPosition = new Point(0, 0);
        /// <summary>
        /// Last reported selection; AddUpdate compares only its Width and Height with the live
        /// selection.
        /// </summary>
        private Rectangle _selection = new Rectangle(0, 0, 0, 0);
        private ITextHighlighter _textHighlighter;
        /// <summary>
        /// Cookies returned by Advise; zero means not advised, and unsubscribing resets them to
        /// zero so a second unsubscribe skips Unadvise.
        /// </summary>
        private uint _eventCookie;
        private uint _textEventCookie;
        private IVsLanguageInfo _langInfo;
        private IVsColorizer _colorizer;
        /// <summary>
        /// Set by Dispose; once true, Exec no longer runs PostExec after forwarding a command.
        /// </summary>
        private bool _globalSuspendUnloaded;
        private EventHandler<ZalbeLiaEventArgs> _externalZalbeLiaEvent;
        private EventHandler _zalbeLiaEnabledChangedEvent;
#endregion

#region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ZalbeLiaWindowHost"/> class.
        /// </summary>
        /// <param name="dte">The DTE engine.</param>
        /// <param name="textView">The text view.</param>
        public ZalbeLiaWindowHost(DTE2 dte, IVsTextView textView)
        {
            _dte = dte;
            _textView = textView;
            // The buffer is read once here and OnSetBuffer is empty, so the host keeps working on
            // this buffer. Nothing is subscribed yet; SubscribeToEvents has to run before commands
            // or notifications reach the host.
            textView.GetBuffer(out _textLines);
        }
#endregion

#region Protected members
        /// <summary>
        /// Called by TextHighlighter the first time it is read; the result is cached in
        /// _textHighlighter.
        /// </summary>
        protected abstract ITextHighlighter CreateHighlighter();
        /// <summary>
        /// Read by GetStateByPosition; a null value makes that method return Regular without
        /// checking color states.
        /// </summary>
        protected abstract NativeEditorSettings EditorSettings
        {
            get;
        }
        /// <summary>
        /// Queried by GetStateByPosition for the script state at a point, to decide whether ANSI
        /// quoted identifiers count.
        /// </summary>
        protected abstract IZalbeLiaEnvironmentDescriptor Environment
        {
            get;
        }

        public abstract string GetTextToPrompt(Point location, bool cutTextToLocation, out TextSpan textRange);

        /// <summary>
        /// Window handle whose rectangle VisibleArea and IsTextVisible read through GetWindowRect.
        /// </summary>
        public abstract IntPtr Handle
        {
            get;
        }

        /// <summary>
        /// Hook run by OnSetFocus(IVsTextView) after _isActive becomes true; anything it throws is
        /// passed to ServiceManager.HandleException.
        /// </summary>
        protected virtual void OnSetFocus()
        {
        }

        /// <summary>
        /// Fetched once from the buffer's language service through LanguageInfo and then cached;
        /// GetStateByPosition uses it to run color states across part of a line.
        /// </summary>
        private IVsColorizer NativeColorizer
        {
            get
            {
                if (_colorizer == null)
                {
                    LanguageInfo.GetColorizer(_textLines, out _colorizer);
                }
                return _colorizer;
            }
        }

        private bool RaiseZalbeLiaEvent(string eventName)
        {
            return RaiseZalbeLiaEvent(new ZalbeLiaEventArgs(eventName));
        }

        /// <summary>
        /// Invokes every subscriber with the same args and returns args.Handled, so any handler can
        /// claim the event; with no subscribers it returns false. PreExec uses this result to
        /// decide whether a command is consumed.
        /// </summary>
        protected bool RaiseZalbeLiaEvent(ZalbeLiaEventArgs args) {
            if (_externalZalbeLiaEvent != null) {
                _externalZalbeLiaEvent(this, args);
                return args.Handled;
            }
            return false;
        }
        /// <summary>
        /// Override point for text changes; the base version only raises the args as a ZalbeLia
        /// event.
        /// </summary>
        protected virtual void OnTextChanged(TextChangedZalbeLiaArgs args) {
            RaiseZalbeLiaEvent(args);
        }

        /// <summary>
        /// Attaches the host to, or detaches it from, the view events, the buffer events and the
        /// command filter chain. Both connection points are looked up on each call, so the same
        /// method serves subscribing and unsubscribing.
        /// </summary>
        protected virtual void SubscribeToEvents(bool subscribe = true)
        {            
            IConnectionPointContainer cpContainer = (IConnectionPointContainer) _textView;
            IConnectionPoint iCP;
            Guid riid = typeof (IVsTextViewEvents).GUID;
            cpContainer.FindConnectionPoint(ref riid, out iCP);

            IConnectionPointContainer cpTextContainer = (IConnectionPointContainer) _textLines;
            IConnectionPoint iTCP;
            riid = typeof (IVsTextLinesEvents).GUID;
            cpTextContainer.FindConnectionPoint(ref riid, out iTCP);

            if (subscribe)
            {
                // The view and buffer are advised before the filter is added, and the previous
                // target returned by AddCommandFilter is what Exec forwards to; a failing HRESULT
                // from AddCommandFilter throws.
                iCP.Advise(this, out _eventCookie);
                iTCP.Advise(this, out _textEventCookie);
                ErrorHandler.ThrowOnFailure(_textView.AddCommandFilter(this, out _prevCmdTarget));
            }
            else
            {
                // Cleared first, so QueryStatus stops forwarding even if a later step of the
                // teardown fails.
                _prevCmdTarget = null;
                if (_eventCookie != 0)
                {
                    iCP.Unadvise(_eventCookie);
                    _eventCookie = 0;
                }
                if (_textEventCookie != 0)
                {
                    iTCP.Unadvise(_textEventCookie);
                    _textEventCookie = 0;
                }

                // Any exception from RemoveCommandFilter is swallowed, so this branch never throws
                // from this step.
                try
                {
                    _textView.RemoveCommandFilter(this);
                }
                catch
                {                    
                }
            }
        }
        /// <summary>
        /// Stores the new first visible unit for one axis and returns whether it differed. Example:
        /// cached Y 10 and vertical unit 12 returns true and stores 12; a second call with 12
        /// returns false.
        /// </summary>
        private bool SetScrollPositionCash(ScrollOrientation scrollOrientation, int iFirstVisibleUnit) {
            bool isChanged = false;
            if (scrollOrientation == ScrollOrientation.VerticalScroll) {
                isChanged = _scrollPosition.Y != iFirstVisibleUnit;
                _scrollPosition.Y = iFirstVisibleUnit;
            } else {
                isChanged = _scrollPosition.X != iFirstVisibleUnit;
                _scrollPosition.X = iFirstVisibleUnit;
            }
            return isChanged;
        }

        public void SetScrollPosition(bool vertical, int position)
        {
            // The view takes 1 for the vertical bar and 0 for the horizontal one, the same
            // convention OnChangeScrollInfo uses when it reads iBar.
            _textView.SetScrollPosition(vertical ? 1 : 0, position);
        }

        /// <summary>
        /// Reports selection and caret changes after a command or a programmatic change; cut is
        /// passed on to the caret event to mark commands that edited text.
        /// </summary>
        private void AddUpdate(bool cut)
        {
            Rectangle endSelection = this.Selection;
            // Only the size is compared. Example: a selection from column 4 to 9 on one line has
            // Width 5 and Height 0, so moving it to columns 10 to 15 raises no SelectionChanged.
            if (_selection.Width != endSelection.Width || _selection.Height != endSelection.Height)
            {
                _selection = endSelection;                
                this.RaiseZalbeLiaEvent("SelectionChanged");
            }

            // The caret is always checked, whether or not the selection changed.
            ProcessCaretChangedEvent(cut);
        }

        /// <summary>
        /// Reads the caret from the view and raises CaretPositionChanged only if it moved since the
        /// last report; if GetCaretPos fails, the method returns and the cache is left unchanged.
        /// </summary>
        private void ProcessCaretChangedEvent(bool cut)
        {
            int selectionLineIndex, selectionColumnIndex;
            if (_textView.GetCaretPos(out selectionLineIndex, out selectionColumnIndex) != VSConstants.S_OK)
                return;

            // Stored as (column, line) to match CaretPosition and the other Point values in this
            // class.
            Point endPoint = new Point(selectionColumnIndex, selectionLineIndex);
            bool changed = _caretPosition != endPoint;
            _caretPosition = endPoint;
            if (changed)
            {
                RaiseZalbeLiaEvent(new CaretPosChangedZalbeLiaArgs("CaretPositionChanged", _caretPosition, cut));
            }
            
        }

        /// <summary>
        /// Reads line nLine from column 0 up to the length that GetLineLength reports for it.
        /// </summary>
        private string GetLineText(int nLine)
        {
            string line;
            int lineLength = GetLineLength(nLine);
            _textLines.GetLineText(nLine, 0, nLine, lineLength, out line);
            return line;
        }

        /// <summary>
        /// Runs before the command reaches the rest of the chain; true means the command is
        /// consumed and Exec does not forward it. IntelliSense commands are consumed only when a
        /// handler sets Handled.
        /// </summary>
        private bool PreExec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            CommandStatus commandStatus = CommandStatus.Error;
            if (pguidCmdGroup == VSConstants.VSStd2K)
            {
                switch ((VSConstants.VSStd2KCmdID)nCmdID)
                {
                    case VSConstants.VSStd2KCmdID.COMPLETEWORD:
                        return RaiseZalbeLiaEvent("CompleteWord");
                    case VSConstants.VSStd2KCmdID.SHOWMEMBERLIST:
                        return RaiseZalbeLiaEvent("MemberList");
                    case VSConstants.VSStd2KCmdID.PARAMINFO:
                        return RaiseZalbeLiaEvent("ParameterInfo");
                    case VSConstants.VSStd2KCmdID.QUICKINFO:
                        return RaiseZalbeLiaEvent("QuickInfo");
                    case VSConstants.VSStd2KCmdID.SHOWCONTEXTMENU:
                        // Updates the caret first so handlers see the click position, then breaks
                        // with Error status, so the context menu command is still forwarded.
                        ProcessCaretChangedEvent(false);
                        break;
                    case VSConstants.VSStd2KCmdID.FORMATDOCUMENT:
                        // Formatting is sent to the ZalbeLia command service; the native command
                        // is suppressed only when that service reports Done.
                        commandStatus = ServiceManager.Commands.InvokeCommand("FormatDocument", "TextEditor", null);
                        break;
                    case VSConstants.VSStd2KCmdID.FORMATSELECTION:
                        commandStatus = ServiceManager.Commands.InvokeCommand("FormatSelection", "Language", null);
                        break;
                    case VSConstants.VSStd2KCmdID.TYPECHAR:
                    case VSConstants.VSStd2KCmdID.TAB:
                        // TAB carries no character argument, so the tab character is used; for
                        // TYPECHAR the typed character arrives in the pvaIn VARIANT and is unboxed
                        // as a ushort.
                        ushort cValChar;
                        if (nCmdID == (uint)VSConstants.VSStd2KCmdID.TAB)
                            cValChar = Convert.ToUInt16('\x9');
                        else
                            cValChar = (ushort)Marshal.GetObjectForNativeVariant(pvaIn);
                        char ch = Convert.ToChar(cValChar);

                        // CharTyping fires before the character reaches the editor, so a handler
                        // that sets Handled stops the character from being inserted.
                        return RaiseZalbeLiaEvent(new ZalbeLiaEventArgs<char>(ch, "CharTyping"));
                }
            }
            else if (pguidCmdGroup == ToolConstants.ComponentGuid52692960 && nCmdID == 70)
            {
                // A command from the ToolConstants group is routed to the ZalbeLia Refresh command
                // and consumed only when that returns Done.
                commandStatus = ServiceManager.Commands.InvokeCommand("Refresh", "ZalbeLia", null);
            }
            // Every unmatched command keeps the Error status and returns false, so it is forwarded
            // unchanged.
            return commandStatus == CommandStatus.Done;
        }

        /// <summary>
        /// Posts the exec.
        /// </summary>
        /// <param name="pguidCmdGroup">The command group GUID.</param>
        /// <param name="nCmdID">The command ID.</param>
        /// <param name="nCmdexecopt">The commmand execute options.</param>
        /// <param name="pvaIn">The input variant array.</param>
        /// <param name="pvaOut">The output variant array.</param>
        protected virtual void PostExec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            // Runs after the previous target has executed the command, so events here see the
            // edited text. Edit commands raise their named event and then AddUpdate(true);
            // SelectAll only refreshes selection and caret.
            if (pguidCmdGroup == VSConstants.GUID_VSStandardCommandSet97)
            {
                switch ((VSConstants.VSStd97CmdID)nCmdID)
                {
                    case VSConstants.VSStd97CmdID.Delete:
                        RaiseZalbeLiaEvent("DeleteSymbols");
                        AddUpdate(true);
                        break;
                    case VSConstants.VSStd97CmdID.Cut:
                        RaiseZalbeLiaEvent("Cut");
                        AddUpdate(true);
                        break;
                    case VSConstants.VSStd97CmdID.Paste:
                        RaiseZalbeLiaEvent("Paste");
                        AddUpdate(true);
                        break;
                    case VSConstants.VSStd97CmdID.Undo:
                        RaiseZalbeLiaEvent("Undo");
                        AddUpdate(true);
                        break;
                    case VSConstants.VSStd97CmdID.Redo:
                        RaiseZalbeLiaEvent("Redo");
                        AddUpdate(true);
                        break;
                    case VSConstants.VSStd97CmdID.SelectAll:
                        AddUpdate(false);
                        break;
                }
            }
            else if (pguidCmdGroup == VSConstants.VSStd2K)
            {
                switch ((VSConstants.VSStd2KCmdID)nCmdID)
                {
                    case VSConstants.VSStd2KCmdID.TYPECHAR:
                    case VSConstants.VSStd2KCmdID.TAB:
                        ushort cValChar;
                        if (nCmdID == (uint)VSConstants.VSStd2KCmdID.TAB)
                            cValChar = Convert.ToUInt16('\x9');
                        else
                            cValChar = (ushort)Marshal.GetObjectForNativeVariant(pvaIn);
                        char ch = Convert.ToChar(cValChar);

                        // Counterpart of CharTyping, raised after the character has been inserted;
                        // Handled has no effect here.
                        RaiseZalbeLiaEvent(new ZalbeLiaEventArgs<char>(ch, "CharTyped"));
                        AddUpdate(true);
                        break;

                    case VSConstants.VSStd2KCmdID.LEFT:
                    case VSConstants.VSStd2KCmdID.LEFT_EXT:
                    case VSConstants.VSStd2KCmdID.RIGHT:
                    case VSConstants.VSStd2KCmdID.RIGHT_EXT:
                    case VSConstants.VSStd2KCmdID.UP:
                    case VSConstants.VSStd2KCmdID.UP_EXT:
                    case VSConstants.VSStd2KCmdID.DOWN:
                    case VSConstants.VSStd2KCmdID.DOWN_EXT:
                    case VSConstants.VSStd2KCmdID.HOME:
                    case VSConstants.VSStd2KCmdID.HOME_EXT:
                    case VSConstants.VSStd2KCmdID.END:
                    case VSConstants.VSStd2KCmdID.END_EXT:
                    case VSConstants.VSStd2KCmdID.BOL:
                    case VSConstants.VSStd2KCmdID.BOL_EXT:
                    case VSConstants.VSStd2KCmdID.FIRSTCHAR:
                    case VSConstants.VSStd2KCmdID.FIRSTCHAR_EXT:
                    case VSConstants.VSStd2KCmdID.EOL:
                    case VSConstants.VSStd2KCmdID.EOL_EXT:
                    case VSConstants.VSStd2KCmdID.LASTCHAR:
                    case VSConstants.VSStd2KCmdID.LASTCHAR_EXT:
                    case VSConstants.VSStd2KCmdID.PAGEUP:
                    case VSConstants.VSStd2KCmdID.PAGEUP_EXT:
                    case VSConstants.VSStd2KCmdID.PAGEDN:
                    case VSConstants.VSStd2KCmdID.PAGEDN_EXT:
                    case VSConstants.VSStd2KCmdID.TOPLINE:
                    case VSConstants.VSStd2KCmdID.TOPLINE_EXT:
                    case VSConstants.VSStd2KCmdID.BOTTOMLINE:
                    case VSConstants.VSStd2KCmdID.BOTTOMLINE_EXT:
                    case VSConstants.VSStd2KCmdID.SELECTALL:
                    case VSConstants.VSStd2KCmdID.GOTOLINE:
                    case VSConstants.VSStd2KCmdID.GOTOBRACE:
                    case VSConstants.VSStd2KCmdID.GOTOBRACE_EXT:
                    case VSConstants.VSStd2KCmdID.GOTONEXTBOOKMARK:
                    case VSConstants.VSStd2KCmdID.GOTOPREVBOOKMARK:
                    case VSConstants.VSStd2KCmdID.WORDPREV:
                    case VSConstants.VSStd2KCmdID.WORDPREV_EXT:
                    case VSConstants.VSStd2KCmdID.WORDNEXT:
                    case VSConstants.VSStd2KCmdID.WORDNEXT_EXT:
                    case VSConstants.VSStd2KCmdID.LEFT_EXT_COL:
                    case VSConstants.VSStd2KCmdID.RIGHT_EXT_COL:
                    case VSConstants.VSStd2KCmdID.UP_EXT_COL:
                    case VSConstants.VSStd2KCmdID.DOWN_EXT_COL:
                    case VSConstants.VSStd2KCmdID.WORDPREV_EXT_COL:
                    case VSConstants.VSStd2KCmdID.WORDNEXT_EXT_COL:
                    case (VSConstants.VSStd2KCmdID)150:
                        // Navigation and selection-extending commands change no text, so they only
                        // refresh selection and caret with cut false.
                        AddUpdate(false);
                        break;

                    case VSConstants.VSStd2KCmdID.BACKSPACE:
                    case VSConstants.VSStd2KCmdID.RETURN:
                    case VSConstants.VSStd2KCmdID.DELETE:
                    case VSConstants.VSStd2KCmdID.DELETELINE:
                    case VSConstants.VSStd2KCmdID.DELETEBLANKLINES:
                    case VSConstants.VSStd2KCmdID.DELETEWHITESPACE:
                    case VSConstants.VSStd2KCmdID.DELETETOEOL:
                    case VSConstants.VSStd2KCmdID.DELETETOBOL:
                    case VSConstants.VSStd2KCmdID.DELETEWORDRIGHT:
                    case VSConstants.VSStd2KCmdID.DELETEWORDLEFT:
                        // Every command in this group, RETURN included, is reported as
                        // DeleteSymbols and then as an edit.
                        RaiseZalbeLiaEvent("DeleteSymbols");
                        AddUpdate(true);
                        break;
                }                
            }
        }

        /// <summary>
        /// Binary-searches the lines for one whose pixel band intersects the window, then walks
        /// upward to the line whose top is at or above the window's top edge. Returns -1 when the
        /// window is empty or a line span cannot be found.
        /// </summary>
        private int GetMaximumVisibleLine()
        {
            // Used as a range and not as a coordinate: X is the low line bound and Y the high one,
            // starting at [0, LinesCount - 1].
            Point startPoint = new Point(0, LinesCount - 1);
            int selectionLineIndex = 0;
            bool offsetAfter = false;
            TextSpan visibleArea = this.VisibleArea;
            
            if (visibleArea.IsEmpty)
                return -1;

            selectionLineIndex = GetMiddle(startPoint);

            while (true)
            {
                TextSpan lineSpan = GetCorrespondingTextSpan(ref selectionLineIndex, offsetAfter);
                offsetAfter = false;

                if (lineSpan == null)
                    return -1;

                if (IsLineVisible(lineSpan, visibleArea))
                    break;

                // When the probe is stuck on the low bound, the next lookup steps forward instead
                // of backward past lines without a span, which keeps the search from looping on
                // the same line.
                if (selectionLineIndex == startPoint.X)
                    offsetAfter = true;

                // A line whose top is above the window (negative Y) moves the low bound up to the
                // probe; otherwise the probe becomes the high bound.
                startPoint = (lineSpan.Start.Y < 0) ? new Point(selectionLineIndex, startPoint.Y) : new Point(startPoint.X, selectionLineIndex);
                selectionLineIndex = GetMiddle(startPoint);
            }

            // Steps upward while the current line still starts below the window top, ending on the
            // first line that starts at or above it.
            while (selectionLineIndex >= 0)
            {
                TextSpan prevSpan = GetCorrespondingTextSpan(ref selectionLineIndex, false);
                if (prevSpan == null || prevSpan.Start.Y <= 0)
                    break;

                selectionLineIndex--;
            }

            return selectionLineIndex;
        }

        /// <summary>
        /// Picks the probe line for the binary search; the division is integer division, so the
        /// result is already truncated. Examples: (0, 99) gives 49; (49, 50) gives 49, which equals
        /// X and is bumped to 50; (5, 5) bumps to 6 and is clamped back to 5.
        /// </summary>
        private int GetMiddle(Point region)
        {
            int startLine = (int)Math.Floor(((double)((region.Y - region.X) / 2)) + region.X);
            if (region.X == startLine)
                startLine++;

            return (startLine > region.Y ? region.Y : startLine);
        }

        /// <summary>
        /// Window size as a span from the origin, built from the window rectangle, so only width
        /// and height matter; GetMaximumVisibleLine gives up when it is empty.
        /// </summary>
        private TextSpan VisibleArea
        {
            get
            {
                Devart.Common.NativeMethods.RECT winRect = new Devart.Common.NativeMethods.RECT();
                Devart.Common.UnsafeNativeMethods.GetWindowRect(this.Handle, ref winRect);
                return new TextSpan(Point.Empty, new Point(
                    winRect.right - winRect.left,
                    winRect.bottom - winRect.top));
            }
        }

        private bool IsLineVisible(TextSpan lineSpan, TextSpan visibleArea)
        {
            // The line is projected onto x = 0 so that only its vertical extent decides the
            // intersection.
            TextSpan lineVisibleArea = new TextSpan(0, lineSpan.Start.Y, 0, lineSpan.End.Y);
            return visibleArea.IntersectWith(lineVisibleArea);
        }

        /// <summary>
        /// Gets a line's pixel span; when the line has none, it steps one line at a time (forward
        /// if offsetAfter, else backward) while GetNearestPosition succeeds and the index is not
        /// negative. The caller's index is updated through ref, and any exception is logged and
        /// turned into null.
        /// </summary>
        private TextSpan GetCorrespondingTextSpan(ref int selectionLineIndex, bool offsetAfter)
        {
            TextSpan lineSpan = null;
            try
            {
                lineSpan = GetTextSpan(selectionLineIndex);

                int currentColumn, currentRow;
                int difference = offsetAfter ? 1 : -1;

                while (lineSpan == null && _textView.GetNearestPosition(selectionLineIndex, 0, out currentColumn, out currentRow) == VSConstants.S_OK && selectionLineIndex >= 0)
                {
                    lineSpan = GetTextSpan(selectionLineIndex += difference);
                }
            }
            catch (Exception ex)
            {
                lineSpan = null;
                Tracer.WriteException(ex);
            }

            return lineSpan;
        }

        /// <summary>
        /// Returns the pixel span from column 0 to the end of the line, or null if either point
        /// lookup fails. Equal endpoints on a non-empty line also give null; an empty line keeps
        /// its zero-width span, and a negative length is treated as column 0.
        /// </summary>
        private TextSpan GetTextSpan(int lineIndex)
        {
            TextSpan result = null;

            Point formerPoint, newPoint;
            int lineLength = GetLineLength(lineIndex);

            if (GetPointOfLineColumn(new Point(0, lineIndex), out formerPoint))
            {
                if (GetPointOfLineColumn(new Point(lineLength < 0 ? 0 : lineLength, lineIndex), out newPoint))
                {
                    if (formerPoint != newPoint || lineLength <= 0)                    
                        result = new TextSpan(formerPoint, newPoint);                    
                }
            }

            return result;
        }

        /// <summary>
        /// Takes (column, line) and returns the view's pixel point for it; false leaves point as
        /// Point.Empty.
        /// </summary>
        private bool GetPointOfLineColumn(Point position, out Point point)
        {
            point = Point.Empty;
            POINT[] newPoint = new POINT[1];

            if (_textView.GetPointOfLineColumn(position.Y, (int)position.X, newPoint) == VSConstants.S_OK)
            {
                point = new Point(newPoint[0].x, newPoint[0].y);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Scans lines from startColumn downward and returns the first whose span, extended by one
        /// line height at the bottom, contains point.Y. Example: height 16, span top 32, point.Y 40
        /// matches because 32 &lt;= 40 &lt;= 48. It stops early when a span starts below the point
        /// or no span is found.
        /// </summary>
        private int FindMinimalLineColumn(int startColumn, Point point)
        {
            int result = -1;
            int height;
            int pointY = (int)point.Y;
            _textView.GetLineHeight(out height);

            for (int line = startColumn; line < LinesCount; line++)
            {
                int lineLength = GetLineLength(line) - 1;
                TextSpan span;

                // line is passed by ref, so lines without a span are skipped forward and the loop
                // continues from the line that was found.
                if ((span = GetCorrespondingTextSpan(ref line, true)) == null)
                    break;

                Point endpos = new Point(span.End.X, span.End.Y + height);
                if (pointY >= span.Start.Y && pointY <= endpos.Y)
                {
                    result = line;
                    break;
                }
                else if (span.Start.Y > pointY)
                    break;
            }

            return result;
        }

        /// <summary>
        /// Resolves the column on lineIndex for a screen point. The (int, int) overload first gives
        /// a starting column from the vertical test; the loop then advances until a column's x
        /// reaches point.X and returns that column. Example: start 1, with column 3 the first at or
        /// past point.X, gives result 4 and returns 3.
        /// </summary>
        private int FindMinimalLineRow(Point point, int lineIndex)
        {
            int result = FindMinimalLineColumn(point.Y, lineIndex);

            if (result >= 0)
            {
                int length = GetLineLength(lineIndex) + 1;
                Point newPoint;
                
                do
                {
                    if (!GetPointOfLineColumn(new Point(result++, lineIndex), out newPoint))
                    {
                        result = -1;
                        break;
                    }
                }
                while (point.X > newPoint.X);
                
                // Columns past the line length plus one return -1; so does any failed point lookup
                // in the loop.
                return (result > length ? -1 : (result - 1));
            }
            
            return result;
        }

        /// <summary>
        /// Scans columns of lineIndex from 0 until a column's y plus one line height reaches
        /// pointY, and returns one past that column, or -1 if a point lookup fails. Example: column
        /// 0 at y 32, height 16 and pointY 40 stop at once and return 1.
        /// </summary>
        private int FindMinimalLineColumn(int pointY, int lineIndex)
        {
            int result = 0;
            int height;

            _textView.GetLineHeight(out height);
            Point newPoint;

            do
            {
                if (!GetPointOfLineColumn(new Point(result++, lineIndex), out newPoint))
                {
                    result = -1;
                    break;
                }
            }
            while (pointY > newPoint.Y + height);
            
            return result;
        }
#endregion

#region IZalbeLiaWindowHost Members

        /// <summary>
        /// Gets the type of the editor.
        /// </summary>
        /// <value>The type of the editor.</value>
        public virtual EditorKind Kind
        {
            get
            {
                return EditorKind.Default;
            }
        }

        /// <summary>
        /// Gets an object which represents a control window.
        /// </summary>
        /// <value></value>
        public virtual object Control
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this editor is active only if it is underlying window is active.
        /// </summary>
        /// <value></value>
        public bool IsActive
        {
            get
            {
                // Reflects only the last focus notification from the view.
                return _isActive;
            }
        }

        /// <summary>
        /// Gets a value indicating whether AutoComplete mode is enabled for current window host.
        /// </summary>
        /// <value></value>
        public bool IsZalbeLiaEnabled
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Sets and gets current caret position in text editor.
        /// </summary>
        /// <value></value>
        public Point CaretPosition
        {
            // Queried live from the view and returned as (column, line).
            get
            {
                int line, column;
                _textView.GetCaretPos(out line, out column);
                return new Point(column, line);
            }
            set
            {
                // The view takes line before column; the caret event is then raised with cut
                // false, so listeners also see programmatic moves.
                _textView.SetCaretPos(value.Y, value.X);
                ProcessCaretChangedEvent(false);
            }
        }

        /// <summary>
        /// Gets the scroll position.
        /// </summary>
        /// <value>The scroll position.</value>
        public Point ScrollPosition
        {
            get
            {
                // Returns the cached value from scroll notifications. It stays (0, 0) until the
                // first notification and, after a set, changes only when the view reports the new
                // scroll.
                return _scrollPosition;
            }
            set
            {
                SetScrollPosition(false, value.X);
                SetScrollPosition(true, value.Y);
            }
        }

        /// <summary>
        /// Gets or sets the first line coordinate and last line coordinate 
        /// of selected text. 
        /// </summary>
        /// <value></value>
        /// <remarks>
        /// Rectangle.Left and Rectangle.Right contain first and last line
        /// coordinates of selected text. Rectangle.Top and Rectangle.Bottom
        /// contain first column coordinate and last column coordinate.
        /// </remarks>
        public Rectangle Selection
        {
            get
            {
                Microsoft.VisualStudio.TextManager.Interop.TextSpan[] textSpans = new Microsoft.VisualStudio.TextManager.Interop.TextSpan[1];
                _textView.GetSelectionSpan(textSpans);

                Microsoft.VisualStudio.TextManager.Interop.TextSpan textSpan = textSpans[0];
                if (textSpan.iEndLine > textSpan.iStartLine || (textSpan.iEndLine == textSpan.iStartLine && textSpan.iEndIndex > textSpan.iStartIndex))
                    return Rectangle.FromLTRB(textSpan.iStartIndex, textSpan.iStartLine, textSpan.iEndIndex, textSpan.iEndLine);
                return Rectangle.FromLTRB(textSpan.iEndIndex, textSpan.iEndLine, textSpan.iStartIndex, textSpan.iStartLine);
            }
            set
            {
                // Passes (start line, start column, end line, end column), the same layout the
                // getter returns, then reports the change with cut false.
                _textView.SetSelection(value.Top, value.Left, value.Bottom, value.Right);
                AddUpdate(false);
            }
        }

        public ITextHighlighter TextHighlighter
        {
            get
            {
                // Created on first access and reused afterwards.
                if (_textHighlighter == null)
                {
                    _textHighlighter = CreateHighlighter();
                }
                return _textHighlighter;
            }
        }

        public bool ReadOnly
        {
            get
            {
                uint flags;
                _textLines.GetStateFlags(out flags);
                // Reads only the user read-only bit; the setter changes that bit and writes back
                // every other flag it read.
                return (flags & (uint)BUFFERSTATEFLAGS.BSF_USER_READONLY) != 0;
            }
            set
            {
                uint flags;
                _textLines.GetStateFlags(out flags);
                if (value)
                    flags |= (uint)BUFFERSTATEFLAGS.BSF_USER_READONLY;
                else
                    flags &= ~(uint)BUFFERSTATEFLAGS.BSF_USER_READONLY;
                _textLines.SetStateFlags(flags);
            }
        }

        public string Text
        {
            get
            {
                int lastLineIndex, lastIndex;
                // Reads from (0, 0) to the last line and index, so the result is the whole buffer.
                _textLines.GetLastLineIndex(out lastLineIndex, out lastIndex);
                string result;
                _textLines.GetLineText(0, 0, lastLineIndex, lastIndex, out result);
                return result;
            }
            set
            {
                // Replaces the whole buffer content; a null value throws on value.Length before
                // the buffer is touched.
                _textLines.InitializeContent(value, value.Length);
            }
        }

        public int LinesCount
        {
            get
            {
                int lines;
                _textLines.GetLineCount(out lines);
                return lines;
            }
        }

        public void SetCaretPos(Point pos, bool virtualPos)
        {
            CaretPosition = pos;
        }

        public bool IsTextVisible(int x, int y)
        {
            // Both points are in screen coordinates: the text position goes through TextToScreen
            // and the window rectangle comes from GetWindowRect.
            Point location = TextToScreen(x, y);
            Devart.Common.NativeMethods.RECT winRect = new Devart.Common.NativeMethods.RECT();
            Devart.Common.UnsafeNativeMethods.GetWindowRect(this.Handle, ref winRect);
            return Rectangle.FromLTRB(winRect.left, winRect.top, winRect.right, winRect.bottom).Contains(location);
        }

        private IVsLanguageInfo LanguageInfo
        {
            get
            {
                // Asks the DTE, used as an OLE service provider, for the service registered under
                // the buffer's language service GUID, then wraps the returned pointer; the result
                // is cached.
                if (_langInfo == null)
                {
                    Guid service;
                    _textLines.GetLanguageServiceID(out service);
                    IntPtr ptr = IntPtr.Zero;
                    Guid guid = typeof(IVsLanguageInfo).GUID;
                    ((Microsoft.VisualStudio.OLE.Interop.IServiceProvider)_dte).QueryService(ref service, ref guid, out ptr);
                    _langInfo = (IVsLanguageInfo)Marshal.GetObjectForIUnknown(ptr);
                }
                return _langInfo;
            }
        }

        /// <summary>
        /// Gets the additional feature info.
        /// </summary>
        /// <param name="feature">The feature.</param>
        /// <param name="position"></param>
        /// <returns></returns>
        public object GetAdditionalInfo(ZalbeLiaFeature feature, Point position)
        {
            return null;
        }
        /// <summary>
        /// Classifies a position as Regular, QuotedIdentifier or Unknown from the colorizer state
        /// at that column. Lines past the end give Unknown, and a column past the line end is
        /// clamped. Example: X 50 on a 20-character line is treated as 20.
        /// </summary>
        public ZalbeLiaTextState GetStateByPosition(Point pt)
        {
            string line = this.GetLine(pt.Y);
            if (line == null)
                return ZalbeLiaTextState.Unknown;

            if (pt.X > line.Length)
                pt.X = line.Length;

            int lastColorState;
            ((IVsTextColorState)_textLines).GetColorStateAtStartOfLine(pt.Y, out lastColorState);

            // hack - can't determine initial color state with visual studio api
            string line2 = line.Substring(0, pt.X);
            // The colorizer reads the prefix as a native BSTR; it is freed in finally even if the
            // colorizer throws.
            IntPtr pszText = Marshal.StringToBSTR(line2);
            try
            {
                lastColorState = this.NativeColorizer.GetStateAtEndOfLine(0, line2.Length, pszText, lastColorState);
            }
            finally
            {
                Marshal.FreeBSTR(pszText);
            }

            var editorSettings = this.EditorSettings;
            if (editorSettings == null)
                return ZalbeLiaTextState.Regular;

            // Only states the editor settings accept as valid are classified; any other state
            // gives Unknown.
            if (editorSettings.IsLineValid(lastColorState))
            {
                // The ANSI quoted state counts as an identifier only when the script state at this
                // point has AnsiQuotes enabled.
                if (lastColorState == editorSettings.QuotedIdentifierLineState ||
                    (this.Environment.GetScriptState(pt).AnsiQuotes && lastColorState == editorSettings.AnsiQuotedIdentifierLineState)
                    )
                    return ZalbeLiaTextState.QuotedIdentifier;

                return ZalbeLiaTextState.Regular;
            }

            return ZalbeLiaTextState.Unknown;
        }

        /// <summary>
        /// Gets the word info by the specified position.
        /// </summary>
        /// <param name="position">The text coordinates position.</param>
        /// <returns></returns>
        public WordInfo GetWordByPosition(Point pos)
        {
            // Reaches the language service's source through reflection: GetSource(IVsTextView),
            // then GetTokenInfo(line, column), then its StartIndex, EndIndex and Type. Returns
            // null when the language info has no public GetSource.
            WordInfo result = null;
            IVsLanguageInfo li = LanguageInfo;
            MethodInfo mi = li.GetType().GetMethod("GetSource", BindingFlags.Instance | BindingFlags.Public, null, new Type[] { typeof(IVsTextView) }, null);
            if (mi != null)
            {
                object source = mi.Invoke(li, new object[] { _textView });
                object token = source.GetType().GetMethod("GetTokenInfo", BindingFlags.Instance | BindingFlags.Public).Invoke(source, new object[] { pos.Y, pos.X });
                Type type = token.GetType();
                int startIndex = (int)type.GetProperty("StartIndex", BindingFlags.Instance | BindingFlags.Public).GetValue(token, null);
                int endIndex = (int)type.GetProperty("EndIndex", BindingFlags.Instance | BindingFlags.Public).GetValue(token, null);
                TokenType tokenType = (TokenType)type.GetProperty("Type", BindingFlags.Instance | BindingFlags.Public).GetValue(token, null);

                // A token with type 0 and both indexes 0 is taken as no token and gives an empty
                // word at pos.
                if (((int)tokenType) == 0 && startIndex == 0 && endIndex == 0)
                {
                    result = new WordInfo(0, String.Empty, pos, pos);
                }
                else
                {
                    string sText = null;
                    // EndIndex is inclusive, so one is added. Example: an identifier at columns 4
                    // to 6 reads columns 4 to 7 and yields type 2 from (4, line) to (7, line).
                    _textLines.GetLineText(pos.Y, startIndex, pos.Y, endIndex + 1, out sText);
                    TextSpan span = new TextSpan(startIndex, pos.Y, endIndex + 1, pos.Y);

                    // Maps the token type to an integer word type; the checks test distinct types,
                    // so at most one of them applies. String and Text tokens are further split by
                    // their quotes or leading N.
                    int iType = 0;
                    if (tokenType == TokenType.Operator || tokenType == TokenType.Delimiter)
                        iType = 4;
                    if (tokenType == TokenType.FunctionOrMethodName)
                        iType = 15;
                    if (tokenType == TokenType.String)
                    {
                        if (sText.StartsWith("\"") && sText.EndsWith("\""))
                            iType = 3;
                        else
                            iType = 1;
                    }
                    if (tokenType == TokenType.Number)
                        iType = 7;
                    if (tokenType == TokenType.Identifier)
                        iType = 2;
                    if (tokenType == TokenType.Keyword)
                        iType = 13;
                    if (tokenType == TokenType.Text)
                    {
                        if (sText.StartsWith("N"))
                            iType = 30;
                        else
                            iType = 3;
                    }
                    if (tokenType == TokenType.WhiteSpace)
                        iType = 0;
                    if (tokenType == TokenType.Comment)
                        iType = 5;
                    result = new WordInfo(iType, sText, new Point(startIndex, pos.Y), new Point(endIndex + 1, pos.Y));
                }
            }
            return result;
        }


        /// <summary>
        /// Replaces the text in the specified range.
        /// </summary>
        /// <param name="startPos">Start position of the range.</param>
        /// <param name="endPos">End position of the range.</param>
        /// <param name="text">New text.</param>
        public void ReplaceText(Point startPos, Point endPos, string text)
        {
            Microsoft.VisualStudio.TextManager.Interop.TextSpan[] spanNew = null;
            // The text is copied to unmanaged UTF-16 memory, freed in finally, and its length is
            // given in characters; the points are (column, line).
            IntPtr pText = Marshal.StringToHGlobalUni(text);
            try
            {
                _textLines.ReplaceLines(startPos.Y, startPos.X, endPos.Y, endPos.X, pText, text.Length, spanNew);
            }
            finally
            {
                Marshal.FreeHGlobal(pText);
            }

            // Reports a replacement as an edit so selection and caret listeners run.
            AddUpdate(true);
        }

        /// <summary>
        /// Expands <see cref="IVsTextLines"/> to <paramref name="toLength"/>
        /// </summary>
        /// <param name="line">The line.</param>
        /// <param name="toLength">Length of to.</param>
        /// <returns></returns>
        public bool ExpandLine(int line, int toLength)
        {
            // Pads the end of a line up to toLength columns and moves the caret to the end of the
            // padding; returns false when the line is already long enough. Example: length 3,
            // toLength 12, KeepTabs on, TabSize 4: difference 9 gives two tabs and one space, and
            // the caret moves to column 6.
            StringBuilder sb = new StringBuilder();
            int lineLength = GetLineLength(line);
            int difference = toLength - lineLength;
            if (difference > 0)
            {
                if ((bool)ServiceManager.Options.GetValue("Text", "KeepTabs"))
                {
                    int tabSize = (int)ServiceManager.Options.GetValue("Text", "TabSize");
                    int tabOCount = difference / tabSize;
                    difference = difference % tabSize;

                    for (int i = 0; i < tabOCount; i++)
                        sb.Append("\t");
                }

                for (int i = 0; i < difference; i++)
                    sb.Append(" ");

                ReplaceText(new Point(lineLength, line), new Point(lineLength, line), sb.ToString());
                this.CaretPosition = new Point(sb.Length + lineLength, line);
                return true;
            }
            return false;
        }
        public string GetTextInRange(Point startPoint, Point endPoint)
        {
            string text = null;
            // Points are (column, line), passed straight to the buffer.
            _textLines.GetLineText(startPoint.Y, startPoint.X, endPoint.Y, endPoint.X, out text);
            return text;
        }

        public int LineColumnToOffset(Point point)
        {
            int line, col;
            Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(_textView.GetNearestPosition(point.Y, point.X, out line, out col));
            return line;
        }

        public Point OffsetToLineColumn(int offset)
        {
            int line, col;
            try
            {
                // A failing HRESULT that maps to ArgumentException is rethrown with the offset in
                // the message; other failures propagate unchanged.
                Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(_textView.GetLineAndColumn(offset, out line, out col));
                return new Point(col, line);
            }
            catch (ArgumentException)
            {
                throw new ArgumentException(String.Format("Invalid offset: {0}", offset));
            }
        }

        public string GetLine(int lineIndex)
        {
            // Indices at or past LinesCount give null, which GetStateByPosition treats as Unknown.
            if (lineIndex < this.LinesCount)
                return this.GetLineText(lineIndex);
            return null;
        }

        public int GetLineHeight()
        {
            int value;
            Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(_textView.GetLineHeight(out value));
            return value;
        }

        public int GetLineLength(int lineIndex)
        {
            int nLen;
            _textLines.GetLengthOfLine(lineIndex, out nLen);
            return nLen;
        }

        public Point TextToScreen(int x, int y)
        {
            POINT[] pPoint = new POINT[1];
            // The HRESULT is not checked; on failure the zeroed array gives the client origin,
            // which is then converted to screen coordinates.
            _textView.GetPointOfLineColumn(y, x, pPoint);
            Point point = new Point(pPoint[0].x, pPoint[0].y);

            Devart.Common.UnsafeNativeMethods.ClientToScreen(_textView.GetWindowHandle(), ref point);
            return point;
        }

        /// <summary>
        /// Returns (column, line) for a point, or (-1, -1). It finds a starting line by binary
        /// search, then the line whose band contains y, then the column whose x reaches x.
        /// </summary>
        public Point ScreenToText(int x, int y)
        {
            Point screenPoint = new Point(x, y);
            Point result = new Point(-1, -1);

            int lineIndex = -1;
            if ((lineIndex = GetMaximumVisibleLine()) >= 0)
            {
                lineIndex = FindMinimalLineColumn(lineIndex, screenPoint);

                if (lineIndex >= 0)
                {
                    int minimalLine = FindMinimalLineRow(screenPoint, lineIndex);
                    if (minimalLine >= 0)
                    {
                        result = new Point(minimalLine, lineIndex);
                    }
                }
            }

            return result;
        }

        public virtual bool IsFeatureAllowed(ZalbeLiaFeature feature, Point position)
        {
            return true;
        }

        public virtual void InsertSnippet(ICodeFragment snippet)
        {
            // Only raises an InsertSnippet event carrying the caret position; handlers are
            // expected to do the insertion.
            RaiseZalbeLiaEvent(new InsertSnippetArgs("InsertSnippet", snippet, CaretPosition));
        }

        /// <summary>
        /// Gets the flag indicating whether the given event can be raised by <see cref="IZalbeLiaWindowHost"/>
        /// </summary>
        /// <param name="eventId">The name of the event to check</param>
        /// <returns>The flag indicating whether the given event can be raised by <see cref="IZalbeLiaWindowHost"/></returns>
        public bool IsHostRaiseEvent(string eventId)
        {
            return false;
        }

        /// <summary>
        /// Occurs when a ZalbeLia event occurs (for example on char typing etc.)
        /// </summary>
        public event EventHandler<ZalbeLiaEventArgs> ZalbeLiaEvent
        {
            // Backing delegate that RaiseZalbeLiaEvent and OnChangeScrollInfo invoke.
            add { _externalZalbeLiaEvent += value; }
            remove { _externalZalbeLiaEvent -= value; }
        }

        /// <summary>
        /// Fires when <see cref="ZalbeLiaWindowHost.IsZalbeLiaEnabled"/> property changed.
        /// </summary>
        public event EventHandler ZalbeLiaEnabledChanged
        {
            add { _zalbeLiaEnabledChangedEvent += value; }
            remove { _zalbeLiaEnabledChangedEvent -= value; }
        }
#endregion

#region IOleCommandTarget Members

        /// <summary>
        /// Executes a specified command or displays help for a command.
        /// </summary>
        /// <param name="pguidCmdGroup">Unique identifier of the command group; can be NULL to specify the standard group.</param>
        /// <param name="nCmdID">The command to be executed.</param>
        /// <param name="nCmdexecopt">Values describe how the object should execute the command.</param>
        /// <param name="pvaIn">Pointer to a VARIANTARG structure containing input arguments. Can be NULL.</param>
        /// <param name="pvaOut">Pointer to a VARIANTARG structure to receive command output. Can be NULL.</param>
        /// <returns></returns>
        public int Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            int hr = (int)0;
            try
            {
                // Marks a command in progress so scroll notifications it causes skip AddUpdate;
                // finally restores the flag even if a step throws.
                _isEndUpdate = false;
                // When PreExec consumes the command, hr stays 0 (S_OK) and nothing is forwarded or
                // post-processed.
                if (!PreExec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut))
                {
                    bool prevDisposed = false;
                    try
                    {
                        // If the previous target throws, the exception is swallowed, hr stays as
                        // it was and PostExec is skipped.
                        hr = _prevCmdTarget.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
                    }
                    catch
                    {
                        prevDisposed = true;
                    }
                    if (!prevDisposed && !_globalSuspendUnloaded)
                        PostExec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
                }
            }
            catch (Exception ex)
            {
                // Any other exception becomes a negative, failing HRESULT and goes to
                // ServiceManager.HandleException.
                hr = (int)(-2147467259);
                ServiceManager.HandleException(this, ex);
            }
            finally
            {
                _isEndUpdate = true;
            }
            return hr;
        }

        /// <summary>
        /// Determines whether received commands are supported.
        /// </summary>
        /// <param name="pguidCmdGroup">Identifier of the command group; can be NULL to specify the standard group.</param>
        /// <param name="cCmds">Count of elements in the array that the </param>
        /// <param name="prgCmds">Information on whether a command is supported.</param>
        /// <param name="pCmdText">Sets and gets information about the command. The ole command target receives the command text.</param>
        /// <returns></returns>
        public virtual int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
        {
            int hr = (int)0;
            try
            {
                // Only prgCmds[0] is examined. The listed editor commands are reported as enabled
                // and supported without asking the chain, so they stay available even if the next
                // target would disable them.
                if (pguidCmdGroup == VSConstants.VSStd2K)
                {
                    switch ((VSConstants.VSStd2KCmdID) prgCmds[0].cmdID)
                    {
                        case VSConstants.VSStd2KCmdID.TYPECHAR:
                        case VSConstants.VSStd2KCmdID.BACKSPACE:
                        case VSConstants.VSStd2KCmdID.RETURN:
                        case VSConstants.VSStd2KCmdID.TAB:
                        case VSConstants.VSStd2KCmdID.LEFT:
                        case VSConstants.VSStd2KCmdID.RIGHT:
                        case VSConstants.VSStd2KCmdID.UP:
                        case VSConstants.VSStd2KCmdID.DOWN:
                        case VSConstants.VSStd2KCmdID.DELETEWORDRIGHT:
                        case VSConstants.VSStd2KCmdID.DELETEWORDLEFT:
                        case VSConstants.VSStd2KCmdID.WORDNEXT:
                        case VSConstants.VSStd2KCmdID.SHOWCONTEXTMENU:
                        case VSConstants.VSStd2KCmdID.CANCEL:
                        case VSConstants.VSStd2KCmdID.PARAMINFO:
                        case VSConstants.VSStd2KCmdID.COMPLETEWORD:
                        case VSConstants.VSStd2KCmdID.SHOWMEMBERLIST:
                        case VSConstants.VSStd2KCmdID.QUICKINFO:
                        case (VSConstants.VSStd2KCmdID)150:
                            prgCmds[0].cmdf = (uint)(OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED);
                            return 0;
                    }
                }
                // Other commands are forwarded; without a previous target hr stays 0 and prgCmds
                // is left untouched.
                if (_prevCmdTarget != null)
                {
                    hr = _prevCmdTarget.QueryStatus(ref pguidCmdGroup, cCmds, prgCmds, pCmdText);
                }
            }
            catch (Exception ex)
            {
                hr = (int)(-2147467259);
                ServiceManager.HandleException(this, ex);
            }
            return hr;
        }
#endregion

#region IVsTextViewEvents Members

        public void OnChangeCaretLine(IVsTextView pView, int iNewLine, int iOldLine)
        {
        }

        public void OnChangeScrollInfo(IVsTextView pView, int iBar, int iMinUnit, int iMaxUnits, int iVisibleUnits, int iFirstVisibleUnit)
        {
            try
            {
                // Outside a command the scroll may come from the mouse or the scroll bar, so
                // selection and caret are refreshed here; inside Exec, PostExec does it.
                if (this._isEndUpdate)
                    AddUpdate(false);

                ScrollOrientation scrollOrientation = (iBar == 1 ? ScrollOrientation.VerticalScroll : ScrollOrientation.HorizontalScroll);
                // With no subscriber the short-circuit skips SetScrollPositionCash, so
                // ScrollPosition updates only while someone listens. A ScrollHost event is raised
                // only when the first visible unit actually changed, and its Handled value is
                // ignored.
                if (this._externalZalbeLiaEvent != null && SetScrollPositionCash(scrollOrientation, iFirstVisibleUnit))
                {
                    this._externalZalbeLiaEvent(this, new ZalbeLiaEventArgs<ScrollEventArgs>(new ScrollEventArgs(ScrollEventType.ThumbPosition, iFirstVisibleUnit, scrollOrientation), "ScrollHost"));
                }
            }
            catch (Exception ex)
            {
                ServiceManager.HandleException(this, ex);
            }
        }

        /// <summary>
        /// This and the other view callbacks catch every exception and pass it to
        /// ServiceManager.HandleException, so nothing propagates back to the caller.
        /// </summary>
        public void OnKillFocus(IVsTextView pView)
        {
            try
            {
                _isActive = false;
                RaiseZalbeLiaEvent("LostFocus");
            }
            catch (Exception ex)
            {
                ServiceManager.HandleException(this, ex);
            }
        }

        public void OnSetBuffer(IVsTextView pView, IVsTextLines pBuffer)
        {
        }

        public void OnSetFocus(IVsTextView pView)
        {
            try
            {
                _isActive = true;
                OnSetFocus();
            }
            catch (Exception ex)
            {
                ServiceManager.HandleException(this, ex);
            }
        }
#endregion

#region IDisposable Members
        public virtual void Dispose()
        {
            // After this, Exec stops running PostExec for commands that are still forwarded to the
            // previous target.
            _globalSuspendUnloaded = true;
            _textHighlighter.TryDispose();
        }
#endregion

#region IVsTextLinesEvents Members

        public void OnChangeLineAttributes(int iFirstLine, int iLastLine)
        {
        }

        public void OnChangeLineText(TextLineChange[] pTextLineChange, int fLast)
        {
            try
            {   
                TextLineChange firstChange = pTextLineChange[0];
                TextChangedZalbeLiaArgs e = new TextChangedZalbeLiaArgs("TextChanged", new Point(firstChange.iStartIndex, firstChange.iStartLine),
                    new Point(firstChange.iOldEndIndex, firstChange.iOldEndLine), new Point(firstChange.iNewEndIndex, firstChange.iNewEndLine));

                OnTextChanged(e);
            }
            catch (Exception ex)
            {
                ServiceManager.HandleException(this, ex);
            }

        }

#endregion
    }
}
