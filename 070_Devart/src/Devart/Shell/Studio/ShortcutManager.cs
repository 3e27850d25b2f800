/*
 * Maps keystrokes on the UI thread to shell commands through named shortcut schemes and nested
 * shortcut contexts, and supports two-key chords. SaveToCache discovers schemes and contexts from
 * MEF exports and writes them to a stream; LoadFromCache reads that stream back and ends by
 * calling Initialize, which installs a thread keyboard hook and picks the active scheme from the
 * options. Each hooked key goes through KeyboardHookResponse to ProcessKey, which resolves a
 * context and target from the focused window, looks the key up and invokes the command, or else
 * raises KeyDown/KeyUp. The fields waitingForSecondKey and firstKey carry a pending chord from one
 * keystroke to the next.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Devart.Shell.Common.Utils;
using Devart.Common;
using Devart.Shell.Common;
using DevExpress.XtraBars;
using System.Xml;
using System.ComponentModel.Composition.Hosting;
using System.Xml.XPath;
using System.Globalization;

namespace Devart.Shell.Studio
{
    internal class ShortcutManager : IShortcutManager, IService, ICacheable, IDisposable, IUserSettings, IKeyboardProcessor
    {
        /// <summary>
        /// Both collections get this manager as their owner. Subscribing to the shell's Unload
        /// makes Dispose run at shutdown even if the service Unload is never called.
        /// </summary>
        public ShortcutManager()
        {
            schemes = new ShortcutSchemeCollection(this);
            contexts = new ShortcutContextCollection(this);
            ServiceManager.Shell.Unload += shell_Unload;
        }

        private void shell_Unload(object sender, EventArgs e)
        {
            Dispose();
        }

        public void Dispose()
        {
            // shell_Unload and Unload both come here, so the flag makes a second call do nothing.
            if (!disposed)
            {
                // Releasing the hook handle ends keyboard hooking. The delegate field is cleared
                // only after that, because native code may call it until the hook is gone.
                keyboardHookHandle.Dispose(); keyboardHookHandle = null;
                keyboardHook = null;
                disposed = true;
            }
        }

        #region Serialization

        public static string SettingsFileVersion = "1.0";

        /// <summary>
        /// Must run after the context and scheme collections are filled, because it looks up
        /// "Global" by name and selects a scheme from them.
        /// </summary>
        public void Initialize()
        {
            globalContext = contexts["Global"] as ShortcutContext;
            
            // The delegate is stored in a field so the garbage collector cannot reclaim it while
            // the native hook still points to it.
            keyboardHook = new UnsafeNativeMethods.Hook(KeyboardHookResponse);
            // WH_KEYBOARD with the current thread id and no module handle hooks only keystrokes
            // posted to this UI thread.
            keyboardHookHandle = UnsafeNativeMethods.SetWindowsHookEx(
                WH_KEYBOARD,
                keyboardHook,
                IntPtr.Zero,
                UnsafeNativeMethods.GetCurrentThreadId());
            
            // Switching windows cancels a half-typed chord.
            ServiceManager.Windows.WindowActivated += Windows_WindowActivated;
            
            // Falls back to the first scheme when the stored name is missing or unknown. If there
            // are no schemes, ActiveScheme is set to null.
            IShortcutScheme scheme = (ShortcutScheme)schemes[(string)ServiceManager.Options.GetValue("Shell", "ActiveShortcutScheme")];
            if (scheme == null && schemes.Count > 0)
                scheme = schemes[0];
            ActiveScheme = scheme;
        }

        /// <summary>
        /// Writes the active scheme name first and then one block per scheme. Load(XmlReader)
        /// expects exactly that order, and activeScheme must not be null here.
        /// </summary>
        public void Save(XmlWriter writer)
        {
            writer.WriteElementString("ActiveKeyMapping", activeScheme.Name);

            foreach (IShortcutScheme scheme in schemes)
                ((ShortcutScheme)scheme).Save(writer);
        }

        public void Save()
        {
            foreach (IShortcutScheme scheme in schemes)
                ((ShortcutScheme)scheme).Save();
        }

        /// <summary>
        /// Reading is positional, not by name: the KeyMapping blocks go to the schemes in
        /// collection order. After the first scheme, reading stops as soon as the next element is
        /// not a KeyMapping. With three schemes and two blocks in the file, the third scheme is not
        /// read. The result defaults to schemes[0], so the collection must not be empty.
        /// </summary>
        public IShortcutScheme Load(XmlReader reader)
        {
            string activeShortcutSchemeName = null;
            if (reader.IsStartElement("ActiveKeyMapping"))
                activeShortcutSchemeName = reader.ReadElementString("ActiveKeyMapping");

            bool isStartKeyMapping = false;
            IShortcutScheme importedActiveScheme = schemes[0];
            
            foreach (ShortcutScheme scheme in schemes)
            {
                // The first scheme reads without this check, so it consumes whatever element comes
                // next.
                if (isStartKeyMapping && !reader.IsStartElement("KeyMapping"))
                    break; 
                
                scheme.Read(reader);
                if (!string.IsNullOrEmpty(activeShortcutSchemeName) && scheme.Name == activeShortcutSchemeName)
                    importedActiveScheme = scheme;
                
                isStartKeyMapping = true;
            }
            return importedActiveScheme;
        }

        /// <summary>
        /// Loads every scheme with Load(true). ResetSettings relies on this before it saves and
        /// switches schemes.
        /// </summary>
        public void LoadSchemes()
        {
            foreach (ShortcutScheme scheme in schemes)
                scheme.Load(true);
        }

        private void InitComponents()
        {
            // Global is added before any discovered context, so it is the first context
            // InitComponents adds and exists before others name it as a parent.
            globalContext = (ShortcutContext)contexts.ShellAdd("Global", ShellSR.Global, null);

            // A failing export is only traced, so Global and whatever was added before the failure
            // stay usable.
            try
            {
                InitShortcutContextComponents();
                InitShortcutSchemeComponents();
            }
            catch (Exception ex)
            {
                Tracer.WriteException(ex);
            }
        }

        /// <summary>
        /// Works in two passes. Exports that have a Name or a Resource become named schemes.
        /// Exports with neither become default schemes attached to the scheme whose Name equals
        /// their Id. The second pass runs after all named schemes exist, so export order does not
        /// matter. A default whose Id matches no scheme is dropped.
        /// </summary>
        private void InitShortcutSchemeComponents()
        {
            var svc = ServiceManager.GetService<IMefService>();
            var defs = svc.GetExports<IShortcutSchemeComponent>();
            var defaultSchemeDefinitions = new List<IExportDefinition>(5);
            
            foreach (IExportDefinition def in defs)
            {
                string id = def.GetProperty<string>("Name");
                string defResource = def.GetProperty<string>("Resource");
                if (String.IsNullOrEmpty(id) && defResource == null)
                {
                    defaultSchemeDefinitions.Add(def);
                    continue;
                }
                string idInner = def.GetProperty<string>("Id");
                int order = def.GetProperty<int>("Order");
                
                string value = StringResourceAttribute.GetValue(defResource, id);
                // The scheme's Name is the export's Id. The display text comes from the
                // Name/Resource string lookup.
                schemes.ShellAdd(idInner, value, def.Type, order);
            }

            foreach (IExportDefinition def in defaultSchemeDefinitions)
            {
                string parentId = def.GetProperty<string>("Id");
                ShortcutScheme scheme = null;
                foreach (ShortcutScheme shc in schemes)
                {
                    if (shc.Name == parentId)
                    {
                        scheme = shc;
                        break;
                    }
                }

                if (scheme != null)
                {
                    // Default schemes carry the parent's name, an empty display name and order -1.
                    // LoadFromCache rebuilds them the same way.
                    ShortcutScheme defaultScheme = new ShortcutScheme(
                        this, parentId,
                        string.Empty,
                        def.Type,
                        -1);

                    scheme.GetDefaultSchemes().Add(defaultScheme);
                }
            }
        }

        /// <summary>
        /// Adds one context per export. The display name is resolved from the resource, and an
        /// export whose display name comes out empty is skipped. The Inherits name is passed
        /// through as a string.
        /// </summary>
        private void InitShortcutContextComponents()
        {
            var svc = ServiceManager.GetService<IMefService>();
            var defs = svc.GetExports<IShortcutContextComponent>();

            foreach (IExportDefinition def in defs)
            {
                string id = def.GetProperty<string>("Id");
                string name = def.GetProperty<string>("Name");
                string defResource = def.GetProperty<string>("Resource");
                string parent = def.GetProperty<string>("Inherits");
                string displayName = StringResourceAttribute.GetValue(defResource, name);
                if(!String.IsNullOrEmpty(displayName))
                {
                    contexts.ShellAdd(id, displayName, parent);
                }
            }
        }

        #endregion

        #region IService Members

        public void Load()
        {
        }

        public void Unload()
        {
            Dispose();
        }

        /// <summary>
        /// Clears ActiveScheme first, so the setter unloads the current scheme and raises
        /// ActiveSchemeChanged while the collections are still filled.
        /// </summary>
        public void DiscardLoadedData()
        {
            ActiveScheme = null;
            schemes.Clear();
            contexts.Clear();
            globalContext = null;
        }
        #endregion

        #region ICacheable Members

        /// <summary>
        /// The stream layout must mirror SaveToCache: a context count, then name, display name and
        /// parent name for each context; then a scheme count, then name, display name, type name
        /// and order for each scheme, followed by a count of defaults and one type name per
        /// default.
        /// </summary>
        public void LoadFromCache(Stream stream)
        {
            schemes.Clear();
            contexts.Clear();

            int count = StreamHelper.ReadInt(stream);
            for (int i = 0; i < count; i++)
            {
                string name = StreamHelper.ReadString(stream);
                string displayName = StreamHelper.ReadString(stream);
                string inheritScheme = StreamHelper.ReadString(stream);

                contexts.ShellAdd(name, displayName, inheritScheme);
            }

            // Parents are resolved in a second pass, after all contexts exist, so a context may
            // name a parent stored after it.
            foreach (ShortcutContext context in contexts)
            {
                // A context naming itself (compared without regard to case) gets no parent link.
                if (!String.IsNullOrEmpty(context.GetInheritScheme()) && !context.GetInheritScheme().Equals(context.Name, StringComparison.CurrentCultureIgnoreCase))
                {
                    var parentContext = contexts[context.GetInheritScheme()];
                    // If the parent already inherits from this context, the link is cleared
                    // instead of set, so two contexts never point at each other. An unknown parent
                    // name also clears the link.
                    if (parentContext != null && parentContext.InheritedContext != context)
                        context.InheritedContext = parentContext;
                    else
                        context.SetInheritedContextInternal(null);
                }
            }

            count = StreamHelper.ReadInt(stream);
            for (int i = 0; i < count; i++)
            {
                string name = StreamHelper.ReadString(stream);
                string displayName = StreamHelper.ReadString(stream);
                string typeName = StreamHelper.ReadString(stream);
                int order = StreamHelper.ReadInt(stream);

                ShortcutScheme scheme = (ShortcutScheme)schemes.ShellAdd(name, displayName, typeName, order);

                int schemesCount = StreamHelper.ReadInt(stream);
                for (int j = 0; j < schemesCount; j++)
                {
                    typeName = StreamHelper.ReadString(stream);

                    ShortcutScheme defaultScheme = new ShortcutScheme(
                        this,
                        name,
                        string.Empty,
                        typeName,
                        -1);

                    scheme.GetDefaultSchemes().Add(defaultScheme);
                }
            }
            // Runs only after both collections are rebuilt, because Initialize looks up Global and
            // the active scheme by name.
            Initialize();
        }

        /// <summary>
        /// Runs discovery first, so the cache holds what the MEF exports define. Contexts are
        /// written before schemes, in the order LoadFromCache reads them.
        /// </summary>
        public void SaveToCache(Stream stream)
        {
            InitComponents();

            StreamHelper.WriteInt(stream, contexts.Count);

            foreach (ShortcutContext context in contexts)
            {
                StreamHelper.WriteString(stream, context.Name);
                StreamHelper.WriteString(stream, context.DisplayName);
                StreamHelper.WriteString(stream, context.GetInheritScheme());
            }
            
            StreamHelper.WriteInt(stream, schemes.Count);

            foreach (ShortcutScheme scheme in schemes)
            {
                StreamHelper.WriteString(stream, scheme.Name);
                StreamHelper.WriteString(stream, scheme.DisplayName);
                StreamHelper.WriteString(stream, scheme.GetTypeName());
                StreamHelper.WriteInt(stream, scheme.GetOrder());
                
                StreamHelper.WriteInt(stream, scheme.GetDefaultSchemes().Count);

                foreach (ShortcutScheme defaultScheme in scheme.GetDefaultSchemes())
                {
                    StreamHelper.WriteString(stream, defaultScheme.GetTypeName());
                }

                // Schemes that are already loaded get their commands and mappings reloaded after
                // their entry is written.
                if (scheme.IsLoaded())
                {
                    scheme.LoadCommands();
                    scheme.Load(true);
                }
            }
        }

        #endregion

        #region IUserSettings Members

        public void ExportSettings(string category, XmlTextWriter writer)
        {
            if (category == "Shortcuts")
                Save(writer);
        }

        /// <summary>
        /// Only the "Shortcuts" category is handled; any other category is ignored.
        /// </summary>
        public void ImportSettings(string category, XmlTextReader reader)
        {
            if (category == "Shortcuts")
            {
                IShortcutScheme importedActiveScheme = Load(reader);
                // Each scheme filled from the imported XML is persisted before the switch, so the
                // setter's reload picks up the imported mappings.
                Save();
                // Set after saving: the setter unloads the old scheme and reloads the new one from
                // its file.
                ActiveScheme = importedActiveScheme;
            }
        }

        /// <summary>
        /// Reloads every scheme with Load(true), saves them all, makes the first scheme active, and
        /// unloads the rest. Only the active scheme stays loaded. If schemes[0] was already active,
        /// the setter does nothing and that scheme keeps its reloaded state.
        /// </summary>
        public void ResetSettings(string category)
        {
            if (category == "Shortcuts")
            {
                LoadSchemes();
                Save();
                ActiveScheme = schemes[0];

                foreach (ShortcutScheme scheme in schemes)
                {
                    if (scheme != ActiveScheme)
                        scheme.Unload();
                }
            }
        }

        #endregion

        #region IShortcutManager Members

        public IShortcutScheme ActiveScheme
        {
            get { return activeScheme; }
            set
            {
                // Assigning the same scheme again is a no-op and raises no event.
                if (activeScheme != value)
				{
                    if (activeScheme != null)
                        ((ShortcutScheme)activeScheme).Unload();

                    activeScheme = value;

					// Setting null only unloads the old scheme. The stored option keeps its last
					// name, but ActiveSchemeChanged is still raised.
					if (activeScheme != null)
					{
						((ShortcutScheme)activeScheme).Load(false);

						// Contexts are told about the change after the new scheme has loaded, so
						// they see its mappings.
						foreach (ShortcutContext ctx in contexts)
							ctx.NotifyActiveSchemeChanged();
						ServiceManager.Options.SetValue("Shell", "ActiveShortcutScheme", activeScheme.Name);
					}

                    if (ActiveSchemeChanged != null)
                        ActiveSchemeChanged(this, EventArgs.Empty);
                }
            }
        }

        public IShortcutSchemeCollection Schemes { get { return schemes; } }

        public IShortcutContextCollection Contexts { get { return contexts; } }

        /// <summary>
        /// Resolved anew on every read from the focused window; the target found along the way is
        /// discarded.
        /// </summary>
        public IShortcutContext ActiveContext 
        {
            get
            {
                ICommandTarget target;
                return GetActiveContext(out target);                
            }
        }

        /// <summary>
        /// True only while ProcessKey is updating or invoking a command.
        /// </summary>
        public bool InCommandShortcutProcessing { get { return InExecute; } }

        /// <summary>
        /// The hook passes this as the preferred target, so when it is set its ShortcutContext
        /// takes precedence over the window-based lookup.
        /// </summary>
        public ICommandTarget ExternalTarget 
        {
            get 
            { 
                return externalTarget;
            }
            set
            {
                externalTarget = value;
            }
        }

        public event EventHandler ActiveSchemeChanged;
        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;
        #endregion

        #region KeyboardProcessor

        #region KeyboardHook
        
        /// <summary>
        /// Per the Win32 keyboard hook contract, wParam is the virtual-key code and lParam holds
        /// the keystroke flags. Returning nonzero stops the key from reaching the rest of the hook
        /// chain and the target window.
        /// </summary>
        protected int KeyboardHookResponse(int code, IntPtr wParam, IntPtr lParam)
        {
            int returnValue = 0;
            bool processKey = true;

            // callingNext blocks re-entry. If running a command pumps messages and the hook fires
            // again on this thread, the nested key goes straight to the next hook.
            if (code == HC_ACTION && ProcessingKeyboard && !callingNext && lParam != IntPtr.Zero)
            {
                try
                {
                    callingNext = true;

                    // On 64-bit, a lParam with bit 31 set (key release) is larger than
                    // int.MaxValue, so IntPtr.ToInt32 would throw. Truncating ToInt64 keeps the
                    // low 32 bits instead.
                    if (IntPtr.Size == 4)
                        processKey = !ProcessKey(wParam.ToInt32(), lParam.ToInt32(), ExternalTarget);
                    else
                        processKey = !ProcessKey((int)wParam.ToInt64(), (int)lParam.ToInt64(), ExternalTarget);
                }
                catch (Exception ex)
                {
                    // A failing command is reported, and the key still counts as consumed and is
                    // not passed on.
                    ServiceManager.HandleException(this, ex);
                    processKey = false;
                }
                finally
                {
                    callingNext = false;
                }
            }

            if (processKey)
                returnValue = UnsafeNativeMethods.CallNextHookEx(keyboardHookHandle, code, wParam, lParam);
            else
                returnValue = -1;

            // Applies only when F1 itself was consumed.
            if (!processKey && (int)wParam == (int)Keys.F1 && code == HC_ACTION)
            {
                // drop the pending WM_HELP messages once F1 has been handled

                NativeMethods.Message msg = new NativeMethods.Message();
                // Loops until PeekMessage finds nothing, removing every queued WM_HELP for any
                // window of this thread.
                while (UnsafeNativeMethods.PeekMessage(
                    ref msg, IntPtr.Zero, WM_HELP, WM_HELP, 
                    PM_REMOVE))
                    ;
            }

            return returnValue;
        }

        #endregion

        #region IKeyboardProcessor Members

        bool IKeyboardProcessor.ProcessKey(int wParam, int lParam, ICommandTarget preferredTarget)
        {
            return ProcessKey(wParam, lParam, preferredTarget);
        }

        /// <summary>
        /// Returns true when the key is consumed. Only key-down messages are matched against
        /// schemes; key-ups and unmatched keys go to the KeyDown/KeyUp events.
        /// </summary>
        private bool ProcessKey(int wParam, int lParam, ICommandTarget preferredTarget = null)
        {
            // Widening a negative int sign-extends it, so bit 31 survives. For lParam 0xC0000001,
            // keyData & KeyUpFlag is still nonzero.
            long keyData = lParam;
            bool result = false;

            bool doChekcingOfSchemes = (keyData & KeyUpFlag) == 0;
            Keys key = (Keys)wParam;
            // Pressing Shift, Ctrl or Alt alone turns into Keys.None plus modifier flags, so it
            // never reaches scheme lookup.
            bool isControlKey = key == Keys.ShiftKey || key == Keys.ControlKey || key == Keys.Menu;
            if (isControlKey)
                key = Keys.None;
                
            bool isShiftDown;
            bool isControlDown;
            bool isAltDown;
            WinUtils.GetControlKeys(out isShiftDown, out isControlDown, out isAltDown);

            // The modifiers come from the current key state, not from lParam. Ctrl+Shift+S becomes
            // Keys.S | Shift | Control, which equals Shortcut.CtrlShiftS.
            if (isShiftDown) key |= Keys.Shift;
            if (isControlDown) key |= Keys.Control;
            if (isAltDown) key |= Keys.Alt;

			if (doChekcingOfSchemes && key == Keys.Escape)
			{
				// Leave Escape to the customization mode if one is active.
				var bm = ServiceManager.CommandBars as BarManagerHelper;
				if (bm != null && bm.IsUserCustomizing())
					doChekcingOfSchemes = false;
			}

            if (doChekcingOfSchemes && !isControlKey)
            {
                // Starts as preferredTarget. When that is null, GetActiveContext supplies the
                // target along with the context.
                ICommandTarget tgt = preferredTarget;
                // Precedence:
                // 1) ShortcutContext from preferredTarget
                // 2) ActiveContext
                ShortcutContext context = preferredTarget == null ? (ShortcutContext)GetActiveContext(out tgt) : (ShortcutContext)GetContext(preferredTarget.ShortcutContext);
                if (context != null)
                {
                    ICommand command = null;
                    // This is the second key of a chord. It is looked up in the context and then
                    // in Global. A miss reports the bad combination and clears the wait, but
                    // result stays true, so the second key is swallowed either way.
                    if (waitingForSecondKey)
                    {
                        command = context.LookupExecutedCommand(firstKey, (Shortcut)key);
                        if (command == null && context != globalContext)
                            command = globalContext.LookupExecutedCommand(firstKey, (Shortcut)key);

                        if (command == null)
                        {
                            ServiceManager.StatusBar.SetText(
                                String.Format(CultureInfo.CurrentCulture,
                                ShellSR.ShortcutInvalidKeyCombination,
                                KeyTools.KeyToString((Keys)firstKey, true),
                                KeyTools.KeyToString(key, true)));
                            waitingForSecondKey = false;
                        }

                        result = true;
                    }
                    else
                    {
                        // LookupShortcut either returns a command or sets waitingForSecondKey when
                        // the key starts a chord. Global is tried only if the context gives
                        // neither.
                        firstKey = (Shortcut)key;

                        if (context != null)
                            command = context.LookupShortcut(firstKey, out waitingForSecondKey);

                        if (command == null && !waitingForSecondKey && context != globalContext)
                        {
                            context = globalContext;
                            command = context.LookupShortcut(firstKey, out waitingForSecondKey);
                        }

                        if (waitingForSecondKey)
                            ServiceManager.StatusBar.SetText(
                                String.Format(System.Globalization.CultureInfo.CurrentCulture,
                                ShellSR.ShortcutWaitingForSecondKey,
                                KeyTools.KeyToString((Keys)firstKey, true)));

                        // A chord prefix is consumed even though no command runs yet.
                        result = waitingForSecondKey || command != null;
                    }
                    if (result && command != null)
                    {
                        ((BarManagerHelper)ServiceManager.CommandBars).HidePopup();

                        // For a chord, waitingForSecondKey is still true here, so this also sets
                        // the status bar back to Ready.
                        ResetWaitingForKeys();

                        InExecute = true;
                        try
                        {
                            // UpdateCommand refreshes Enabled first. A disabled command is not
                            // invoked, and the status from the update decides the result.
                            CommandStatus status = tgt.UpdateCommand(command, null);
                            if (command.Enabled)
                                status = tgt.InvokeCommand(command, null);

                            result = status == CommandStatus.Ok;
                        }
                        finally
                        {
                            InExecute = false;
                        }
                        if (result)
                        {
                            // When the command is hidden or disabled, common editing keys (paste,
                            // cut, copy, select all, undo, Escape) are not consumed, so the
                            // focused control handles them natively. For example, Ctrl+C bound to
                            // a disabled Copy with status Ok gives false, and the hook passes the
                            // key on. Other keys stay consumed.
                            if (!command.Visible || !command.Enabled)
                            {
                                Shortcut sh = (Shortcut) key;
                                result = !(sh == Shortcut.CtrlV || sh == Shortcut.CtrlX || sh == Shortcut.CtrlC || sh == Shortcut.CtrlIns ||
                                         sh == Shortcut.ShiftIns || sh == Shortcut.ShiftDel || sh == Shortcut.CtrlA ||
                                         sh == Shortcut.CtrlZ || sh == Shortcut.CtrlShiftZ || sh == (Shortcut)Keys.Escape);
                            }
                        }
                    }
                }
            }

            if (!result)
            {
                // Subscribers can still consume the key by setting Handled. Bare modifier keys
                // arrive as Keys.None plus modifier flags.
                result = FireKeyMessageEvent((keyData & KeyUpFlag) != 0, key);
            }

            return result;
        }

        #endregion

        #region KeyboardProcessor

        /// <summary>
        /// Raises only the event that matches the key direction, and only if it has subscribers.
        /// Without subscribers the key is not consumed.
        /// </summary>
        private bool FireKeyMessageEvent(bool up, Keys key)
        {
            if ((up && KeyUp != null) || (!up && KeyDown != null))
            {
                KeyEventArgs args = new KeyEventArgs(key);
                if (up)
                    KeyUp(this, args);
                else
                    KeyDown(this, args);
                
                return args.Handled;
            }

            return false;
        }

        private void ResetWaitingForKeys()
        {
            // Restores the status text only if a chord prompt was showing.
            if (waitingForSecondKey)
                ServiceManager.StatusBar.SetText(GlossaryRes.Ready);

            this.waitingForSecondKey = false;
            this.firstKey = Shortcut.None;
        }

        private void Windows_WindowActivated(IWindow window)
        {
            if (waitingForSecondKey)
                ResetWaitingForKeys();
        }

        /// <summary>
        /// Get the active shortcut context.
        /// </summary>
        /// <param name="target">Returns the ICommandTarget to which will be applied the shortcut context.</param>
        private IShortcutContext GetActiveContext(out ICommandTarget target)
        {
			// Resolution order: no main form or bar customization in progress gives null. A dialog
			// owner other than the main window (or no active form) supplies both context and
			// target. If the main window is not in the foreground and is disabled or another
			// process owns the foreground, the foreground or focused control is used. Otherwise
			// the context comes from the active tool or document window, with the global command
			// service as the target.
			string ctx = null;
			target = null;
            IMainForm mainform = ServiceManager.GetService<IMainForm>();

            if (mainform == null)
                return null;

			BarManager formbm = BarManagerHelper.GetFormBarManager(mainform);
			if (formbm != null && formbm.IsCustomizing)
				return null;

			IWin32Window parient = ServiceManager.Windows.DialogOwner;
            IWin32Window frm = ServiceManager.MainWindow;

            IWindow wnd = parient as IWindow;
            // A docked shell window is dropped here so it goes through the active-window path
            // below; only standalone windows count as dialog owners.
            if (wnd != null && !(parient is IStandaloneWindow))
                parient = null;

            if (frm != null && parient != null && (frm.Handle != parient.Handle || Form.ActiveForm == null))
            {
                ICommandTarget ct = parient as ICommandTarget;
                if (ct == null)
                    return null;

                ctx = ct.ShortcutContext;
                target = ct;
                return GetContext(ctx);
            }

            // Standalone or ToolWindow
            IntPtr hwnd = UnsafeNativeMethods.GetForegroundWindow();
            int processId;
            UnsafeNativeMethods.GetWindowThreadProcessId(hwnd, out processId);

            // This branch applies only when the dialog owner was not an IWindow and the main
            // window is not in the foreground.
            if (wnd == null && frm != null && frm.Handle != hwnd)
            {
                // A process id of 0 means GetWindowThreadProcessId found no owner, and that case
                // is not counted as another process.
                if (!UnsafeNativeMethods.IsWindowEnabled(frm.Handle) || (processId > 0 && processId != Process.GetCurrentProcess().Id))
                {
                    ICommandTarget outTarget = Control.FromHandle(hwnd) as ICommandTarget;
                    if (outTarget == null)
                    {
                        Control c = Control.FromHandle(UnsafeNativeMethods.GetFocus());
                        outTarget = c as ICommandTarget;

                        if (outTarget == null)
                        {
							var sEdit = c as ICustomSyntaxEdit;
							if (sEdit != null)
							{
								outTarget = sEdit.ParentEditor;
								if (outTarget != null)
								{
									ctx = outTarget.ShortcutContext;
									// For a syntax editor, the context comes from its parent
									// editor while commands go through the global command service;
									// the check below keeps that context.
									outTarget = ServiceManager.Commands;
								}
							}
						}
                    }

                    if (outTarget == null)
                        return null;

                    if (outTarget != ServiceManager.Commands)
                        ctx = outTarget.ShortcutContext;
                    target = outTarget;
                    return GetContext(ctx);
                }
            }

            var windowService = ServiceManager.Windows;
            ICommandTarget cmdTarget = null;
            // A tool window's hosted control supplies the context name, but the target stays the
            // global command service.
            if (windowService.ActiveWindow is IToolWindow)
                cmdTarget = ((IToolWindow)(windowService.ActiveWindow)).HostedControl as ICommandTarget;
            
            IDocumentWindow doc = windowService.ActiveWindow as IDocumentWindow;
            // The document window's active view control comes first. If that control is not a
            // command target, the view's own context name is used. The document itself is tried
            // only when neither gives a name.
            if (doc != null)
            {
                if (doc.ActiveView != null)
                {
                    cmdTarget = doc.ActiveView.Control as ICommandTarget;

                    if (cmdTarget == null)
                        ctx = doc.ActiveView.ShortcutContext;
                }

                if (cmdTarget == null && String.IsNullOrEmpty(ctx))
                    cmdTarget = doc.Document as ICommandTarget;
            }

            // A found command target's context replaces any name taken from the view.
            if (cmdTarget != null)
                ctx = cmdTarget.ShortcutContext;

            target = ServiceManager.Commands;
            return GetContext(ctx);
        }

        /// <summary>
        /// An empty or unknown name falls back to the context at index 0. For example, an
        /// unregistered "Editor" yields GetContextAt(0), the first context added.
        /// </summary>
        private IShortcutContext GetContext(string ctx)
        {
            IShortcutContext shortcutContext = null;
            if (!String.IsNullOrEmpty(ctx))
                shortcutContext = contexts[ctx];
            
            if (shortcutContext == null)
                shortcutContext = contexts.GetContextAt(0);

            return shortcutContext;
        }

        #endregion

        #endregion

        #region fields

        private const int HC_ACTION = 0;
        private const int WH_KEYBOARD = 2;
        private const uint WM_HELP = 0x004D;
        private const uint PM_REMOVE = 0x0001;
        /// <summary>
        /// Bit 31 of the keystroke flags is the transition state, set when the key is being
        /// released.
        /// </summary>
        private const long KeyUpFlag = 0x80000000L;

        private ShortcutSchemeCollection schemes;
        private ShortcutContextCollection contexts;
        private IShortcutScheme activeScheme;
        private UnsafeNativeMethods.SafeHookHandle keyboardHookHandle;
        private bool ProcessingKeyboard = true;
        /// <summary>
        /// True only while the hook is inside ProcessKey; it keeps a nested hook call from
        /// processing the key again.
        /// </summary>
        private bool callingNext;
        private UnsafeNativeMethods.Hook keyboardHook;
        private bool disposed;
        /// <summary>
        /// Set when the first key of a chord matched. It is cleared by a completed or failed second
        /// key, or by window activation.
        /// </summary>
        private bool waitingForSecondKey;
        private ShortcutContext globalContext;
        /// <summary>
        /// The first key of the pending chord, kept for the second-key lookup and the status bar
        /// text.
        /// </summary>
        private Shortcut firstKey;
        private bool InExecute;
        private ICommandTarget externalTarget;

        #endregion
    }
}
