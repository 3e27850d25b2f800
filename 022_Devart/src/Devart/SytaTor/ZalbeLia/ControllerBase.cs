/*
 * Provides the shared base for pop-up editor assistants that show a layout window next to the
 * caret. Hosts route editor events here in two steps: PreviewEvent returns a priority number and
 * ProcessEvent dispatches the event by its id to a virtual OnXxx handler. Most base handlers hide
 * the window and return false. The constructor subscribes to the global options service and copies
 * the list-members trigger time into updateContextDelay, raising UpdateViewModelDelayChanged
 * whenever that value changes. Dispose hides the window, drops that subscription and disposes the
 * window; derived classes supply Window and Feature.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.LanguageService;
using Devart.Shell.Utils;
using Tracer = Devart.Shell.Common.Tracer;
using Devart.SytaTor.CodeDom;

namespace Devart.SytaTor.ZalbeLia
{
    public abstract class ControllerBase: IZalbeLiaController, IDisposable
    {
        protected readonly IZalbeLiaWindowHost host;
        protected readonly IZalbeLiaEnvironmentDescriptor environment;
        protected readonly IHostManager hostManager;
        protected readonly LayoutManager layoutManager;
        /// <summary>
        /// Mirror of Options.ListMembersTriggerTime, exposed as UpdateViewModelDelay; changed only
        /// through CheckDelayOption so that every change raises UpdateViewModelDelayChanged.
        /// </summary>
        protected int updateContextDelay;
        /// <summary>
        /// Set by OnEnterMenu and cleared by OnExitMenu; while set, ShowWindow does nothing.
        /// </summary>
        protected bool suppressWindowShown;

        private readonly IIocContainer container;
        private readonly ICodeFormatter formatter;
        private readonly ZalbeLiaOptionGroup options;
        
        protected abstract ILayoutWindow Window { get; }
        public abstract ZalbeLiaFeature Feature { get; }
        
        protected ControllerBase(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager, LayoutManager layoutManager)
        {
            this.container  = container;
            this.host = host;
            this.environment = environment;
            this.hostManager = hostManager;
            this.layoutManager = layoutManager;
            this.formatter = this.container.Resolve<ICodeFormatter> ();
            // The option group is fetched once by its id and kept; OptionsChanged later compares
            // event groups to this same reference.
            this.options = (ZalbeLiaOptionGroup) ServiceManager.Options.GetOptionGroup ("ZalbeLiaOptions");
            // The subscription is to the global options service, so Dispose must undo it.
            // CheckDelayOption runs here whatever GetDelayFromOptions returns: the field still
            // holds 0, so a trigger time of 300 is copied in and raises the event, while 0 leaves
            // it unchanged.
            SetDelaySubscription(true);
            CheckDelayOption ();
        }

        protected IIocContainer Container
        {
            get
            {
                return this.container;
            }
        }

        /// <summary>
        /// Only consulted by OptionsChanged; an override returning false stops later option edits
        /// from updating the delay, though the value read at construction stays.
        /// </summary>
        protected virtual bool GetDelayFromOptions
        {
            get
            {
                return true;
            }
        }

        protected ISchemaObjectNameConverter NameConverter
        {
            get
            {
                // Resolved from the container on every access, unlike the formatter, which is
                // resolved once in the constructor.
                return this.container.Resolve<ISchemaObjectNameConverter> ();
            }
        }

        protected ICodeFormatter Formatter
        {
            get
            {
                return this.formatter;
            }
        }

        protected ZalbeLiaOptionGroup Options
        {
            get
            {
                return this.options;
            }
        }

        protected bool FormatInProgress 
        {
            get
            {
                // Read from the parent event of the host's events chain with false as default,
                // while the setter writes on the current event, so the getter and setter address
                // different entries of the chain.
                return (bool) hostManager.EventsChain.GetParentEventProperty("FormatInProgress", false);
            }
            set
            {
                hostManager.EventsChain.SetCurrentEventProperty("FormatInProgress", value);
            }
        }

        private void SetDelaySubscription(bool isSubscribed)
        {
            if (isSubscribed)
            {
                ServiceManager.Options.OptionsChanged += OptionsChanged;
                return;
            }
            ServiceManager.Options.OptionsChanged -= OptionsChanged;
        }

        /// <summary>
        /// Trigger-time changes take priority: when the event carries this controller's group and
        /// GetDelayFromOptions is true, the Text check is skipped. Otherwise a group with id "Text"
        /// calls OnTextOptionsChanged.
        /// </summary>
        private void OptionsChanged(object sender, OptionsChangedEventArgs e)
        {
            if (e.OptionGroup == Options && GetDelayFromOptions)
            {
                CheckDelayOption();
                return;
            }
            if (e.OptionGroupId == "Text")
            {
                OnTextOptionsChanged();
            }
        }

        protected virtual void OnTextOptionsChanged()
        {
        }
        
        protected void CheckDelayOption()
        {
            // Raises the event only on a real change, so saving options without touching the
            // trigger time notifies nobody.
            if (Options.ListMembersTriggerTime != updateContextDelay)
            {
                updateContextDelay = Options.ListMembersTriggerTime;
                OnDelayChanged ();
            }
        }

        protected void OnDelayChanged()
        {
            // Copied to a local before the null check, so a handler removed between the check and
            // the call cannot cause a null invocation.
            var delayChanged = UpdateViewModelDelayChanged;
            if (delayChanged != null)
            {
                delayChanged.Invoke(this, EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// A zero-size rectangle at the caret; ShowWindow places the window against it and
        /// OnScrollHost tests whether its location is still visible.
        /// </summary>
        protected virtual Rectangle GetDisplayRect()
        {
            return new Rectangle(host.CaretPosition, Size.Empty);
        }

        protected void ShowWindow()
        {
            // No window is shown while the host is inactive or while a menu is open.
            if (this.host.IsActive && (!this.suppressWindowShown))
            {
                this.layoutManager.ShowWindow(this.Window, GetDisplayRect(), PositionType.TextRelative);
            }
        }

        protected virtual void HideWindow()
        {
            Tracer.WriteInfoLine("call ControllerBase.HideWindow IsVisible = {0}", this.Window != null && this.Window.Visible);
            if (this.Window == null || !this.Window.Visible)
            {
                return;
            }
            // Opacity is reset before hiding, so a window hidden while faded by TransparentOn is
            // opaque when next shown.
            SetWindowTransparency(this.Window, false);
            this.layoutManager.HideWindow(this.Window);
        }
        
        /// <summary>
        /// Replaces the range, then moves the caret to start plus offset, read in the text after
        /// the edit (the editor host maps offsets of its current text only). Example: start at offset 40 and offset 5 put the caret at offset
        /// 45.
        /// </summary>
        protected virtual void ReplaceText(Point start, Point end, string text, int offset, int buffer, bool keepScrollPos = false)
        {
            host.ReplaceText(start, end, text);
            // The start point is converted after the replacement, against the edited text.
            int newPosOffset = host.LineColumnToOffset(start) + offset;
            try
            {
                var newPos = host.OffsetToLineColumn(newPosOffset);
                // When the computed line does not exist, the caret stays where the replacement
                // left it.
                if (host.GetLine(newPos.Y) != null)
                {
                    var scrollPos = host.ScrollPosition;
                    try
                    {
                        if (host.CaretPosition != newPos)
                        {
                            host.CaretPosition = newPos;
                        }
                    }
                    finally
                    {
                        // Runs even when setting the caret throws, so with keepScrollPos the view
                        // is returned to its position before the caret move.
                        if (keepScrollPos)
                        {
                            host.ScrollPosition = scrollPos;
                        }
                    }
                }
            }
            catch (ArgumentException ex)
            {
                Tracer.WriteErrorLine(ex.Message);
                Tracer.WriteErrorLine(string.Format("Invalid offset: {0}", start));
            }
        }

        protected Point ReplaceText(Point start, Point end, string text)
        {
            // The offsets below are read in the text after the edit.
            int initialBufferVersion = host.BufferVersion;
            ReplaceText(start, end, text, 0, initialBufferVersion, false);
            int startOffset = host.LineColumnToOffset(start);
            // Returns the point just past the inserted text: start at offset 40 with a 7-character
            // text gives the point at offset 47.
            return host.OffsetToLineColumn(startOffset + text.Length);
        }

        protected ICodeToken GetPrevToken(Point position)
        {
            // The reverse tokens give the token at the position on their first NextToken (as 023 reads them).
            Devart.SytaTor.LanguageService.ISqlTokenSource tokens = ((IDbEditorSource)host.EditorSource).GetReverseTokens(position);
            return tokens.NextToken() ? tokens.CurrentToken : null;
        }

        public virtual bool SupportPlainText
        {
            get { return false; }
        }

        public int UpdateViewModelDelay
        {
            get
            {
                return updateContextDelay;
            }
        }

        protected virtual int InnerPreviewEvent(ZalbeLiaEventArgs eventArgs)
        {
            switch (eventArgs.EventId)
            {
                case "MouseButtonDown":
                case "LostFocus":
                case "PositionChanging":
                case "SelectionChanged":
                case "UserAction":
                case "ScrollHost":
                case "TransparentOn":
                case "TransparentOff":
                case "RefactorRename":
                case "Paste":
                case "Cut":
                    // These events matter to the controller only while its window is shown, so
                    // they rate 100 then and 0 otherwise.
                    return this.Window != null && this.Window.Visible ? 100 : 0;
                case "Escape":
                    // Escape ranks above every other event, and the layout manager's display index
                    // is added so each visible window gets its own Escape priority.
                    return this.Window != null && this.Window.Visible ? 200 + this.layoutManager.GetDisplayIndex((ILayoutWindow) this.Window) : 0;
                case "DatabaseChanged":
                case "EnterMenu":
                case "DeleteSymbols":
                case "Undo":
                case "Redo":
                case "CaretPositionChanged":
                case "ExitMenu":
                    // Rated 100 whether or not the window is visible, since these handlers also
                    // stop pending updates or reset the menu flag.
                    return 100;
                default:
                    return 0;
            }
        }

        protected virtual bool CheckModifierKey(ZalbeLiaEventArgs eventArgs)
        {
            if (eventArgs.EventId == "Tab")
            {
                // Tab counts only without Shift, Ctrl or Alt held; the base switch rates Tab 0 in
                // any case, so this applies to overrides that handle it.
                return Control.ModifierKeys == Keys.None;
            }
            return true;
        }

        public int PreviewEvent(ZalbeLiaEventArgs eventArgs)
        {
            // A zero priority from the modifier check skips InnerPreviewEvent altogether.
            if (!CheckModifierKey(eventArgs))
            {
                return 0;
            }
            return InnerPreviewEvent(eventArgs);
        }

        public virtual bool ProcessEvent(ZalbeLiaEventArgs eventArgs)
        {
            switch (eventArgs.EventId)
            {
                case "MouseButtonDown":
                    return OnMouseButtonDown(eventArgs);
                case "LostFocus":
                    return OnLostFocus(eventArgs);
                case "PositionChanging":
                    return OnPositionChanging(eventArgs);
                case "UserAction":
                    return OnUserAction(eventArgs);
                case "EnterMenu":
                    return OnEnterMenu(eventArgs);
                case "ExitMenu":
                    return OnExitMenu(eventArgs);
                case "TransparentOn":
                    return OnTransparent(eventArgs, true);
                case "TransparentOff":
                    return OnTransparent(eventArgs, false);
                case "Paste":
                    return OnPaste(eventArgs);
                case "Cut":
                    return OnCut(eventArgs);
                case "SelectionChanged":
                    return OnSelectionChanged(eventArgs);
                case "ScrollHost":
                    return OnScrollHost(eventArgs);
                case "Escape":
                    return OnEscape(eventArgs);
                case "Undo":
                    return OnUndo(eventArgs);
                case "Redo":
                    return OnRedo(eventArgs);
                case "CaretPositionChanged":
                    // The host is expected to send CaretPositionChanged only with
                    // CaretPosChangedZalbeLiaArgs; any other type throws here.
                    return OnCaretPositionChanged((CaretPosChangedZalbeLiaArgs)eventArgs);
                case "DeleteSymbols":
                    return OnDeleteSymbols(eventArgs);
                case "DatabaseChanged":
                    return OnDatabaseChanged(eventArgs);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Raised by OnDelayChanged when the trigger time copied into updateContextDelay changes.
        /// </summary>
        public event EventHandler UpdateViewModelDelayChanged;

        public virtual void FillSettings(ContextHelperCreationSettings settings)
        {
        }

        protected virtual bool OnMouseButtonDown(ZalbeLiaEventArgs eventArgs)
        {
            HideWindow();
            return false;
        }

        protected virtual bool OnLostFocus(ZalbeLiaEventArgs eventArgs)
        {
            HideWindow();
            return false;
        }

        protected virtual bool OnPositionChanging(ZalbeLiaEventArgs eventArgs)
        {
            HideWindow();
            return false;
        }

        protected virtual bool OnUserAction(ZalbeLiaEventArgs eventArgs)
        {
            HideWindow();
            return false;
        }

        protected virtual bool OnEnterMenu(ZalbeLiaEventArgs eventArgs)
        {
            HideWindow();
            // Hidden first, then locked, so the window stays down until ExitMenu clears the flag.
            suppressWindowShown = true;
            return false;
        }
        
        protected virtual bool OnExitMenu(ZalbeLiaEventArgs eventArgs)
        {
            suppressWindowShown = false;
            return false;
        }
        
        protected virtual bool OnEscape(ZalbeLiaEventArgs eventArgs)
        {
            if (Window.Visible)
            {
                // Handled is set and true returned only when the window was showing; otherwise
                // Escape is left to others.
                HideWindow();
                eventArgs.Handled = true;
                return true;
            }
            return false;
        }

        protected virtual bool OnCaretPositionChanged(CaretPosChangedZalbeLiaArgs args)
        {
            // A caret move that did not edit text while no window shows cancels any pending
            // view-model update for this controller.
            if (!args.TextModified)
            {
                if (Window == null || !Window.Visible)
                {
                    hostManager.StopUpdateViewModel(this);
                }
            }
            return false;
        }

        protected virtual bool OnDeleteSymbols(ZalbeLiaEventArgs eventArgs)
        {
            // Unlike the caret case, symbol deletion cancels a pending update whenever the window
            // is not shown, whatever the text change.
            if (Window == null || !Window.Visible)
            {
                hostManager.StopUpdateViewModel(this);
            }
            return false;
        }

        protected virtual bool OnTransparent(ZalbeLiaEventArgs eventArgs, bool on)
        {
            SetWindowTransparency(Window, on);
            return false;
        }

        protected virtual bool OnPaste(ZalbeLiaEventArgs eventArgs)
        {
            HideWindow();
            return false;
        }

        protected virtual bool OnCut(ZalbeLiaEventArgs eventArgs)
        {
            HideWindow();
            return false;
        }

        private void CloseWindow()
        {
            // Checked here as well, so an overridden HideWindow is only called while the window is
            // actually shown.
            if (Window != null && Window.Visible)
            {
                HideWindow();
            }
        }

        protected virtual bool OnUndo(ZalbeLiaEventArgs eventArgs)
        {
            CloseWindow();
            return false;
        }

        protected virtual bool OnRedo(ZalbeLiaEventArgs eventArgs)
        {
            CloseWindow();
            return false;
        }

        protected virtual bool OnSelectionChanged(ZalbeLiaEventArgs eventArgs)
        {
            CloseWindow();
            return false;
        }

        protected virtual bool OnDatabaseChanged(ZalbeLiaEventArgs eventArgs)
        {
            CloseWindow();
            // The event is marked handled, yet false is still returned to the host.
            eventArgs.Handled = true;
            return false;
        }

        protected virtual bool OnScrollHost(ZalbeLiaEventArgs eventArgs)
        {
            if (this.Window.Visible)
            {
                Point position = this.GetDisplayRect().Location;
                // Hides the window once its anchor point is scrolled out of the visible text.
                if (!this.host.IsTextVisible(position.X, position.Y))
                {
                    HideWindow();
                }
            }
            return false;
        }

        protected virtual void StartUpdateViewModel(Point position)
        {
            hostManager.StartUpdateViewModel(this, position);
        }
        
        public virtual void Dispose()
        {
            HideWindow();

            // Without this, the global options service would keep calling OptionsChanged on the
            // disposed controller and keep it reachable.
            SetDelaySubscription(false);
            var window = Window;
            if (window != null)
            {
                window.TryDispose();
            }
        }
        
        protected static void SetWindowTransparency(ILayoutWindow window, bool transparent)
        {
            // Only forms whose handle already exists get the new opacity; other window types are
            // left as they are.
            if (window is Form form && form.IsHandleCreated)
            {
                // 0.2 leaves the window faint so the text beneath shows through; 1.0 restores it
                // fully.
                form.Opacity = transparent ? 0.2 : 1.0;
            }
        }
    }
}
