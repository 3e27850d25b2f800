/*
 * Turns keystrokes into shell commands through a thread-local Windows keyboard hook. The hook
 * hands each key to ProcessKeyCore, which picks a shortcut context from the focused window or an
 * explicit target. It then looks the key up in that context and in the global context, and can
 * wait for a second key of a two-key chord. Schemes and contexts come from MEF exports or from a
 * binary cache, and SwKq must run after they are filled so that the hook is installed and a scheme
 * is activated. The active scheme name is kept in the shell options, and schemes can be imported,
 * exported or reset as the "Shortcuts" settings category.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Devart.Common;
using static Devart.Common.UnsafeNativeMethods;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.UI;
using Devart.Shell.UI.XtraBars;
using DevExpress.XtraBars;
using Shortcut = System.Windows.Forms.Shortcut;

namespace UXlZ
{
	internal class ShortcutManager : IShortcutManager, IService, ICacheable, IDisposable, IUserSettings, IKeyboardProcessor
	{
		private readonly Fwpq schemes;

		private readonly UwKl contexts;

		private IShortcutScheme activeScheme;

		/// <summary>
		/// Native hook handle from SwKq; Dispose releases it, and CallNextHookEx passes it along
		/// the hook chain.
		/// </summary>
		private SafeHookHandle keyHookHandle;

		/// <summary>
		/// Set while the hook callback runs ProcessKeyCore, so that a key arriving during command
		/// execution passes straight through instead of re-entering.
		/// </summary>
		private bool processingKey;

		/// <summary>
		/// Holds the callback delegate for as long as the hook is installed, so the garbage
		/// collector cannot reclaim it while native code still calls it.
		/// </summary>
		private Hook keyHookProc;

		public static string Uwpp = "1.0";

		private bool disposed;

		private readonly bool hookEnabled = true;

		/// <summary>
		/// Chord state: true after a first key that only starts a two-key shortcut, and
		/// firstShortcut then holds that key until the second arrives or ResetChord clears it.
		/// </summary>
		private bool waitingForSecondKey;

		private TwKw globalContext;

		private Shortcut firstShortcut;

		private bool inCommandShortcutProcessing;

		private ICommandTarget externalTarget;

		public IShortcutScheme ActiveScheme
		{
			get
			{
				return activeScheme;
			}
			set
			{
				// Assigning the same scheme again does nothing, so no reload happens and no event
				// is raised.
				if (activeScheme != value)
				{
					if (activeScheme != null)
					{
						((HwpL)activeScheme).Unload();
					}
					activeScheme = value;
					// Setting null only unloads the old scheme and raises the event; the stored
					// option keeps the previous name.
					if (activeScheme != null)
					{
						((HwpL)activeScheme).Load(false);
						// Every context is notified after the new scheme is loaded, so each one
						// can pick up that scheme's bindings.
						foreach (object context in contexts)
						{
							((TwKw)context).gwKe();
						}
						ServiceManager.Options.SetValue("Shell", "ActiveShortcutScheme", activeScheme.Name);
					}
					ActiveSchemeChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		public IShortcutSchemeCollection Schemes => schemes;

		public IShortcutContextCollection Contexts => contexts;

		public IShortcutContext ActiveContext
		{
			get
			{
				ICommandTarget target;
				// The command target that is found along with the context is discarded here.
				return GetActiveContext(out target);
			}
		}

		public bool InCommandShortcutProcessing
		{
			get
			{
				return inCommandShortcutProcessing;
			}
			private set
			{
				inCommandShortcutProcessing = value;
			}
		}

		/// <summary>
		/// When set, keys from the hook are resolved against this target's own context instead of
		/// the active window's.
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

		public ShortcutManager()
		{
			schemes = new Fwpq(this);
			contexts = new UwKl(this);
			// The hook is released when the shell unloads, even if Unload is never called on this
			// service.
			ServiceManager.Shell.Unload += Shell_Unload;
		}

		private void Shell_Unload(object sender, EventArgs e)
		{
			Dispose();
		}

		/// <summary>
		/// Idempotent: the flag lets Shell_Unload and Unload both call this without a second
		/// release.
		/// </summary>
		public void Dispose()
		{
			if (!disposed)
			{
				keyHookHandle?.Dispose();
				keyHookHandle = null;
				// The delegate is dropped only after the handle is disposed, so the callback stays
				// alive while the hook can still fire.
				keyHookProc = null;
				disposed = true;
			}
		}

		public void SwKq()
		{
			globalContext = Contexts["Global"] as TwKw;
			keyHookProc = KeyboardHookProc;
			// Hook type 2 on the current thread only, so just keystrokes for this UI thread pass
			// through KeyboardHookProc.
			keyHookHandle = UnsafeNativeMethods.SetWindowsHookEx(2, keyHookProc, IntPtr.Zero, UnsafeNativeMethods.GetCurrentThreadId());
			if (keyHookHandle == null)
			{
				Win32Exception innerException = new Win32Exception();
				throw new Win32Exception(string.Format("keyHookProc == null: {0}, CurrentThreadId: {1}", keyHookProc == null, UnsafeNativeMethods.GetCurrentThreadId()), innerException);
			}
			ServiceManager.Windows.WindowActivated += Windows_WindowActivated;
			IShortcutScheme scheme = schemes[(string)ServiceManager.Options.GetValue("Shell", "ActiveShortcutScheme")];
			// An unknown or missing stored name falls back to the first scheme; with no schemes,
			// the active scheme stays null.
			if (scheme == null && schemes.Count > 0)
			{
				scheme = schemes[0];
			}
			ActiveScheme = scheme;
		}

		public void mwKC(XmlWriter writer)
		{
			writer.WriteElementString("ActiveKeyMapping", activeScheme.Name);
			foreach (HwpL scheme in schemes)
			{
				scheme.zwp5(writer);
			}
		}

		/// <summary>
		/// Schemes with no shortcut tables are not written.
		/// </summary>
		public void Save()
		{
			foreach (HwpL scheme in schemes)
			{
				if (((System.Collections.ICollection)scheme.ShortcutTables).Count > 0)
				{
					scheme.Save();
				}
			}
		}

		public void XwKJ(XmlReader reader)
		{
			string activeName = null;
			if (reader.IsStartElement("ActiveKeyMapping"))
			{
				activeName = reader.ReadElementString("ActiveKeyMapping");
			}
			bool loaded = false;
			IShortcutScheme scheme = schemes[activeName];
			// Only the first KeyMapping element that Qwp8 accepts for the named scheme is applied.
			// For example, with three KeyMapping elements where the first is accepted, the other
			// two are skipped, and they are all skipped when the name matches no scheme.
			while (reader.IsStartElement("KeyMapping"))
			{
				if (!loaded && scheme != null)
				{
					loaded = ((HwpL)scheme).Qwp8(reader);
				}
				else
				{
					reader.Skip();
				}
			}
			if (scheme != null)
			{
				ActiveScheme = scheme;
			}
		}

		public void awKc()
		{
			foreach (HwpL scheme in schemes)
			{
				scheme.Load(true);
			}
		}

		private void LoadComponents()
		{
			// Global is created first so that contexts loaded afterwards can inherit from it, and
			// it exists even if the loading below fails.
			globalContext = (TwKw)contexts.FwK9("Global", ShellSR.Global, null);
			try
			{
				LoadContexts();
				LoadSchemes();
			}
			catch (Exception ex)
			{
				// Failures are only traced, so a cache save continues with whatever was registered
				// before the exception.
				Tracer.WriteException(ex);
			}
		}

		private void LoadSchemes()
		{
			IEnumerable<IExportDefinition> exports = ServiceManager.GetService<IMefService>().GetExports<IShortcutSchemeComponent>();
			List<IExportDefinition> list = new List<IExportDefinition>(5);
			foreach (IExportDefinition item in exports)
			{
				string property = item.GetProperty<string>("Name");
				string property2 = item.GetProperty<string>("Resource");
				// An export with no name and no resource is not a scheme of its own; it is kept
				// for the second pass as an addition to an existing scheme.
				if (string.IsNullOrEmpty(property) && property2 == null)
				{
					list.Add(item);
					continue;
				}
				string property3 = item.GetProperty<string>("Id");
				int property4 = item.GetProperty<int>("Order");
				string value = StringResourceAttribute.GetValue(property2, property);
				schemes.ywpC(property3, value, item.Type, property4);
			}
			// Additions are attached only after all named schemes are registered, so the order of
			// exports does not matter. An addition whose Id matches no scheme's Name is dropped.
			foreach (IExportDefinition item2 in list)
			{
				string property5 = item2.GetProperty<string>("Id");
				HwpL hwpL = null;
				foreach (HwpL item3 in schemes)
				{
					if (item3.Name == property5)
					{
						hwpL = item3;
						break;
					}
				}
				if (hwpL != null)
				{
					HwpL hwpL2 = new HwpL(this, property5, string.Empty, item2.Type, -1);
					hwpL.qwpF().Add((object)hwpL2);
				}
			}
		}

		private void LoadContexts()
		{
			foreach (IExportDefinition export in ServiceManager.GetService<IMefService>().GetExports<IShortcutContextComponent>())
			{
				string property = export.GetProperty<string>("Id");
				string property2 = export.GetProperty<string>("Name");
				string property3 = export.GetProperty<string>("Resource");
				string property4 = export.GetProperty<string>("Inherits");
				string value = StringResourceAttribute.GetValue(property3, property2);
				// Contexts whose resolved display text is empty are not registered.
				if (!string.IsNullOrEmpty(value))
				{
					((UwKl)Contexts).FwK9(property, value, property4);
				}
			}
		}

		/// <summary>
		/// Lets callers feed keys directly, with an explicit target, without passing through the
		/// hook or its re-entry guard.
		/// </summary>
		bool IKeyboardProcessor.ProcessKey(int keyCode, int keyData, ICommandTarget target)
		{
			return ProcessKeyCore(keyCode, keyData, target);
		}

		protected int KeyboardHookProc(int nCode, IntPtr wParam, IntPtr lParam)
		{
			bool flag = true;
			// Only nCode 0 is handled; other codes, and nested calls while processingKey is set,
			// go straight to the next hook.
			if (nCode == 0 && hookEnabled && !processingKey && lParam != IntPtr.Zero)
			{
				try
				{
					processingKey = true;
					// On 64-bit, a direct IntPtr-to-int cast throws when lParam has bit 31 set, so
					// the value is narrowed through long instead. For example, 0xC0000001 becomes
					// the negative int -1073741823, whose set high bit ProcessKeyCore reads as a
					// release.
					flag = IntPtr.Size == 4 ? (!ProcessKeyCore((int)wParam, (int)lParam, ExternalTarget)) : (!ProcessKeyCore((int)(long)wParam, (int)(long)lParam, ExternalTarget));
				}
				catch (Exception ex)
				{
					ServiceManager.HandleException(this, ex);
					// An exception marks the key as consumed, so a failing command does not also
					// pass its key to the window.
					flag = false;
				}
				finally
				{
					processingKey = false;
				}
			}
			int result;
			if (flag)
			{
				result = UnsafeNativeMethods.CallNextHookEx(keyHookHandle, nCode, wParam, lParam);
			}
			else
			{
				// A nonzero return keeps a consumed key from reaching the window procedure.
				result = -1;
			}
			// When a consumed press carries this key code, any queued messages of this one type
			// are removed without being dispatched.
			if (!flag && (int)wParam == 112 && nCode == 0)
			{
				NativeMethods.Message lpMsg = default(NativeMethods.Message);
				while (UnsafeNativeMethods.PeekMessage(ref lpMsg, 0, 77u, 77u, 1u))
				{
				}
			}
			return result;
		}

		private bool ProcessKeyCore(int keyCode, int keyData, ICommandTarget target = null)
		{
			// Keys pass through untouched while a popup menu is visible or IwHk.cwH7 reports true.
			if (DPopupMenu.IsVisible || IwHk.cwH7())
			{
				return false;
			}
			bool flag = false;
			// A clear high bit marks a press and a set high bit a release; only presses are looked
			// up as shortcuts.
			bool flag2 = (keyData & 0x80000000L) == 0;
			bool flag3 = flag2;
			Keys keys = (Keys)keyCode;
			// A bare Shift, Ctrl or Alt press becomes Keys.None plus modifiers, so it is never
			// matched as a shortcut and only reaches the key events.
			bool flag4 = keys == Keys.ShiftKey || keys == Keys.ControlKey || keys == Keys.Menu;
			if (flag4)
			{
				keys = Keys.None;
			}
			bool keyDown;
			bool keyDown2;
			bool keyDown3;
			WinUtils.GetControlKeys(out keyDown, out keyDown2, out keyDown3);
			if (keyDown)
			{
				keys |= Keys.Shift;
			}
			if (keyDown2)
			{
				keys |= Keys.Control;
			}
			if (keyDown3)
			{
				keys |= Keys.Alt;
			}
			if (flag3 && keys == Keys.Escape)
			{
				TwPN twPN = ServiceManager.CommandBars as TwPN;
				// Escape is left for the command bars whenever gwPV reports true.
				if (twPN != null && twPN.gwPV())
				{
					flag3 = false;
				}
			}
			if (flag3 && !flag4)
			{
				ICommandTarget commandTarget = target;
				TwKw twKw = null;
				if (target == null)
				{
					twKw = (TwKw)GetActiveContext(out commandTarget);
				}
				else
				{
					IShortcutContextProvider shortcutContextProvider = target as IShortcutContextProvider;
					if (shortcutContextProvider != null)
					{
						twKw = (TwKw)FindContext(shortcutContextProvider.ShortcutContext);
					}
				}
				if (twKw != null)
				{
					ICommand command = null;
					// Second key of a chord: the chord is tried in the found context first, then
					// in the global context. An unknown pair shows a status message and ends the
					// chord, but the key is still consumed.
					if (waitingForSecondKey)
					{
						command = twKw.AwK7(firstShortcut, (Shortcut)keys);
						if (command == null && twKw != globalContext)
						{
							command = globalContext.AwK7(firstShortcut, (Shortcut)keys);
						}
						if (command == null)
						{
							ServiceManager.StatusBar.SetText(string.Format(CultureInfo.CurrentCulture, ShellSR.ShortcutInvalidKeyCombination, RwAh.AwA1((Keys)firstShortcut, true), RwAh.AwA1(keys, true)));
							waitingForSecondKey = false;
						}
						flag = true;
					}
					else
					{
						// First key: the context either returns a command or reports that a second
						// key is expected. The global context is tried only when the first context
						// gives neither.
						firstShortcut = (Shortcut)keys;
						if (twKw != null)
						{
							command = twKw.awK8(firstShortcut, out waitingForSecondKey);
						}
						if (command == null && !waitingForSecondKey && twKw != globalContext)
						{
							twKw = globalContext;
							command = twKw.awK8(firstShortcut, out waitingForSecondKey);
						}
						if (waitingForSecondKey)
						{
							ServiceManager.StatusBar.SetText(string.Format(CultureInfo.CurrentCulture, ShellSR.ShortcutWaitingForSecondKey, RwAh.AwA1((Keys)firstShortcut, true)));
						}
						flag = (waitingForSecondKey || command != null);
					}
					// ResetChord runs before the command so that a command that opens windows or
					// reads keys sees no pending chord.
					if (flag && command != null)
					{
						ResetChord();
						InCommandShortcutProcessing = true;
						try
						{
							// UpdateCommand refreshes the command's Enabled state before it is
							// checked; a disabled command keeps the status from the update.
							CommandStatus commandStatus = commandTarget.UpdateCommand(command, null);
							if (command.Enabled)
							{
								commandStatus = commandTarget.InvokeCommand(command, null);
							}
							flag = (commandStatus == CommandStatus.Handled);
						}
						finally
						{
							InCommandShortcutProcessing = false;
						}
						// A handled command that is hidden or disabled still releases clipboard,
						// select-all and undo keys, and Escape, to the focused control; any other
						// key stays consumed.
						if (flag && (!command.Visible || !command.Enabled))
						{
							Shortcut shortcut = (Shortcut)keys;
							switch (shortcut)
							{
							case Shortcut.CtrlV:
							case Shortcut.CtrlX:
							case Shortcut.CtrlC:
							case Shortcut.CtrlIns:
							case Shortcut.ShiftIns:
							case Shortcut.ShiftDel:
							case Shortcut.CtrlA:
							case Shortcut.CtrlZ:
							case Shortcut.CtrlShiftZ:
								flag = false;
								break;
							default:
								flag = keys != Keys.Escape;
								break;
							}
						}
					}
				}
			}
			// Keys that were not consumed, including releases and bare modifiers, go to KeyDown or
			// KeyUp subscribers, who can still consume them.
			if (!flag)
			{
				flag = RaiseKeyEvent(!flag2, keys);
			}
			return flag;
		}

		private IShortcutContext GetActiveContext(out ICommandTarget target)
		{
			target = null;
			nwBN service = ServiceManager.GetService<nwBN>();
			if (service == null)
			{
				return null;
			}
			BarManager barManager = Fw5R.Fw57(service);
			// No context while the bar manager is customizing, so shortcuts do not fire in that
			// mode.
			if (barManager != null && barManager.IsCustomizing)
			{
				return null;
			}
			string text = null;
			IWin32Window win32Window = ServiceManager.Windows.DialogOwner;
			IWin32Window mainWindow = ServiceManager.MainWindow;
			IWindow window = win32Window as IWindow;
			// A dialog owner that is a shell IWindow counts only when it is standalone; docked
			// shell windows are resolved through the active-window branch below.
			if (window != null && !(win32Window is IStandaloneWindow))
			{
				win32Window = null;
			}
			Form activeForm = Form.ActiveForm;
			// A dialog owner that is not the active form is used as the target. If it is not an
			// ICommandTarget, there is no context at all.
			if (mainWindow != null && win32Window != null && (activeForm == null || activeForm.Handle != win32Window.Handle))
			{
				ICommandTarget commandTarget = win32Window as ICommandTarget;
				if (commandTarget == null)
				{
					return null;
				}
				text = GetShortcutContextName(commandTarget);
				target = commandTarget;
			}
			else
			{
				int lpdwProcessId = 0;
				IntPtr foregroundWindow = UnsafeNativeMethods.GetForegroundWindow();
				UnsafeNativeMethods.GetWindowThreadProcessId(foregroundWindow, out lpdwProcessId);
				// The main window is not in front and is either disabled or behind another
				// process's window, so the foreground or focused control is used.
				if (window == null && mainWindow != null && mainWindow.Handle != foregroundWindow && (!UnsafeNativeMethods.IsWindowEnabled(mainWindow.Handle) || (lpdwProcessId > 0 && lpdwProcessId != Process.GetCurrentProcess().Id)))
				{
					ICommandTarget commandTarget = Control.FromHandle(foregroundWindow) as ICommandTarget;
					if (commandTarget == null)
					{
						Control control = Control.FromHandle(UnsafeNativeMethods.GetFocus());
						commandTarget = (control as ICommandTarget);
						if (commandTarget == null)
						{
							ICustomSyntaxEdit customSyntaxEdit = control as ICustomSyntaxEdit;
							if (customSyntaxEdit != null)
							{
								// A syntax editor is resolved through its parent editor for the
								// context name, while the command is sent to the shell command
								// service.
								commandTarget = customSyntaxEdit.ParentEditor;
								if (commandTarget != null)
								{
									text = GetShortcutContextName(commandTarget);
									commandTarget = ServiceManager.Commands;
								}
							}
						}
					}
					if (commandTarget == null)
					{
						return null;
					}
					if (commandTarget != ServiceManager.Commands)
					{
						text = GetShortcutContextName(commandTarget);
					}
					target = commandTarget;
				}
				else
				{
					IWindowService windows = ServiceManager.Windows;
					ICommandTarget obj = null;
					// In the normal case, the active tool or document window only supplies the
					// context name; commands always go to ServiceManager.Commands.
					IToolWindow toolWindow = windows.ActiveWindow as IToolWindow;
					if (toolWindow != null)
					{
						obj = (toolWindow.HostedControl as ICommandTarget);
					}
					IDocumentWindow documentWindow = windows.ActiveWindow as IDocumentWindow;
					if (documentWindow != null)
					{
						if (documentWindow.ActiveView != null)
						{
							obj = (documentWindow.ActiveView.Control as ICommandTarget);
							if (obj == null)
							{
								// A view that is not a command target can still name its context
								// directly, and the document is then not consulted.
								text = documentWindow.ActiveView.ShortcutContext;
							}
						}
						if (obj == null && string.IsNullOrEmpty(text))
						{
							obj = (documentWindow.Document as ICommandTarget);
						}
					}
					if (obj != null)
					{
						text = GetShortcutContextName(obj);
					}
					target = ServiceManager.Commands;
				}
			}
			return FindContext(text);
		}

		private string GetShortcutContextName(ICommandTarget target)
		{
			IShortcutContextProvider shortcutContextProvider = target as IShortcutContextProvider;
			if (shortcutContextProvider == null)
			{
				return string.Empty;
			}
			return shortcutContextProvider.ShortcutContext;
		}

		private IShortcutContext FindContext(string name)
		{
			IShortcutContext context = null;
			// Null, empty or unknown names fall back to the context that WwKf returns for index 0.
			if (!string.IsNullOrEmpty(name))
			{
				context = contexts[name];
			}
			if (context == null)
			{
				context = contexts.WwKf(0);
			}
			return context;
		}

		private bool RaiseKeyEvent(bool keyUp, Keys keys)
		{
			if ((keyUp && KeyUp != null) || (!keyUp && KeyDown != null))
			{
				KeyEventArgs keyEventArgs = new KeyEventArgs(keys);
				if (keyUp)
				{
					KeyUp(this, keyEventArgs);
				}
				else
				{
					KeyDown(this, keyEventArgs);
				}
				// Returns false when no one is subscribed, so the key passes on.
				return keyEventArgs.Handled;
			}
			return false;
		}

		private void ResetChord()
		{
			// The status text is restored only when a chord was pending, so other status messages
			// are not overwritten.
			if (waitingForSecondKey)
			{
				ServiceManager.StatusBar.SetText(GlossaryRes.Ready);
			}
			waitingForSecondKey = false;
			firstShortcut = Shortcut.None;
		}

		/// <summary>
		/// Switching windows drops a half-typed chord, so the second key cannot fire in a different
		/// window.
		/// </summary>
		private void Windows_WindowActivated(IWindow window)
		{
			if (waitingForSecondKey)
			{
				ResetChord();
			}
		}

		public void Load()
		{
		}

		public void Unload()
		{
			Dispose();
		}

		public void DiscardLoadedData()
		{
			// The active scheme is cleared first so that it is unloaded before the collections are
			// emptied.
			ActiveScheme = null;
			schemes.Clear();
			contexts.Clear();
			globalContext = null;
		}

		public void LoadFromCache(Stream a)
		{
			schemes.Clear();
			contexts.Clear();
			// The layout read here must match what SaveToCache writes: a context count with name,
			// display name and parent per context, then a scheme count with name, display name,
			// type, order and a list of addition types.
			int num = StreamHelper.ReadInt(a);
			int i;
			for (i = 0; i < num; i++)
			{
				string key = StreamHelper.ReadString(a);
				string value = StreamHelper.ReadString(a);
				string value2 = StreamHelper.ReadString(a);
				contexts.FwK9(key, value, value2);
			}
			foreach (TwKw context in contexts)
			{
				// Parents are linked only after all contexts exist. Self-references, unknown
				// parents and direct two-way cycles clear the link through fwKM(null).
				if (!string.IsNullOrEmpty(context.BwKH()) && !context.BwKH().Equals(context.Name, StringComparison.CurrentCultureIgnoreCase))
				{
					IShortcutContext shortcutContext = contexts[context.BwKH()];
					if (shortcutContext != null && shortcutContext.InheritedContext != context)
					{
						context.InheritedContext = contexts[context.BwKH()];
					}
					else
					{
						context.fwKM(null);
					}
				}
			}
			num = StreamHelper.ReadInt(a);
			for (i = 0; i < num; i++)
			{
				string text = StreamHelper.ReadString(a);
				string text2 = StreamHelper.ReadString(a);
				string text3 = StreamHelper.ReadString(a);
				int num2 = StreamHelper.ReadInt(a);
				HwpL hwpL = (HwpL)schemes.ywpC(text, text2, text3, num2);
				int num3 = StreamHelper.ReadInt(a);
				for (int j = 0; j < num3; j++)
				{
					text3 = StreamHelper.ReadString(a);
					HwpL item = new HwpL(this, text, string.Empty, text3, -1);
					hwpL.qwpF().Add((object)item);
				}
			}
			// Loading from the cache ends by installing the hook and activating the stored scheme.
			SwKq();
		}

		public void SaveToCache(Stream a)
		{
			// Components are gathered from the MEF exports before writing, so the cache reflects
			// the current exports.
			LoadComponents();
			StreamHelper.WriteInt(a, contexts.Count);
			foreach (TwKw item in contexts)
			{
				StreamHelper.WriteString(a, item.Name);
				StreamHelper.WriteString(a, item.DisplayName);
				StreamHelper.WriteString(a, item.BwKH());
			}
			StreamHelper.WriteInt(a, schemes.Count);
			foreach (HwpL item2 in schemes)
			{
				StreamHelper.WriteString(a, item2.Name);
				StreamHelper.WriteString(a, item2.DisplayName);
				StreamHelper.WriteString(a, item2.Xwpa());
				StreamHelper.WriteInt(a, item2.fwpH());
				StreamHelper.WriteInt(a, item2.qwpF().Count);
				foreach (HwpL item3 in item2.qwpF())
				{
					StreamHelper.WriteString(a, item3.Xwpa());
				}
				// Schemes for which xwpI is true get cwpX and a full reload after their entry is
				// written.
				if (item2.xwpI())
				{
					item2.cwpX();
					item2.Load(true);
				}
			}
		}

		public void ExportSettings(string category, XmlTextWriter writer)
		{
			if (category == "Shortcuts")
			{
				mwKC(writer);
			}
		}

		public void ImportSettings(string category, XmlTextReader reader)
		{
			if (category == "Shortcuts")
			{
				XwKJ(reader);
				// Imported mappings are saved right away.
				Save();
			}
		}

		public void ResetSettings(string category)
		{
			if (category == "Shortcuts")
			{
				// Every scheme is reloaded and saved, and then the option's default scheme becomes
				// active, while all other schemes are unloaded.
				awKc();
				Save();
				ActiveScheme = Schemes[(string)ServiceManager.Options.GetDefaultValue("Shell", "ActiveShortcutScheme")];
				foreach (HwpL scheme in schemes)
				{
					if (scheme != ActiveScheme)
					{
						scheme.Unload();
					}
				}
			}
		}
	}
}
