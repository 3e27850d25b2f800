/*
 * Routes keystrokes for the shell's own thread to keyboard shortcut commands. At startup the
 * schemes and contexts are read from the registry and written to a cache stream, and later read
 * back from it; reading the cache ends by calling Initialize. Initialize installs a thread
 * keyboard hook and picks the active scheme. Each hooked key goes through PreFilterMessage, which
 * finds the context of the focused window and asks it, then the Global context, for a one-key or
 * two-key command. It then runs that command on the matching command target. Key state between the
 * two presses of a chord is kept in fields, and any window activation clears it.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;

using Microsoft.Win32;

using Devart.Common;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Studio;

namespace Devart.Shell
{

	internal class ShortcutManager: IShortcutManager, IService, ICacheable, IDisposable, IUserSettings, IKeyboardProcessor {

	#region Constants
	
		public const string FolderShortcutSchemes = "ShortcutSchemes";

	#endregion

	#region Public constants
		
		/// <summary>
		/// Only the ActiveKeyMapping and KeyMapping tags are read or written here, and the Name
		/// attribute constant doubles as the registry value name that holds display names of
		/// schemes and contexts.
		/// </summary>
		public const string XmlTagKeyMapping = "KeyMapping";
		public const string XmlTagShortcut = "Shortcut";
		public const string XmlTagShortcutTable = "ShortcutTable";
		public const string XmlAttributeContextName = "ContextName";
		public const string XmlAttributeVersion = "Version";
		public const string XmlAttributeDefault = "Default";
		public const string XmlAttributeFirstKey = "FirstKey";
		public const string XmlAttributeGroup = "Group";
		public const string XmlAttributeName = "Name";
		public const string XmlAttributeSecondKey = "SecondKey";
		public const string XmlTagActiveKeyMapping = "ActiveKeyMapping";

	#endregion
	
	#region Private fields
		
		/// <summary>
		/// Schemes and contexts are created empty and filled either by LoadFromRegistry or by
		/// LoadFromCache.
		/// </summary>
		private ShortcutSchemeCollection schemes;
		private ShortcutContextCollection contexts;
		private IShortcutScheme activeScheme;
		/// <summary>
		/// Set by Initialize and released by Dispose; it is also passed to CallNextHookEx so other
		/// hooks in the chain still run.
		/// </summary>
		private IntPtr keyHookHandle = IntPtr.Zero;
		/// <summary>
		/// Guards against re-entry: a key that arrives while PreFilterMessage is still running is
		/// passed on unprocessed.
		/// </summary>
		private bool inKeyHook = false;
		private bool enabled = true;
		/// <summary>
		/// Holds the delegate given to SetWindowsHookEx so the garbage collector cannot free it
		/// while native code may still call it.
		/// </summary>
		private UnsafeNativeMethods.Hook keyHookProc;
		private bool disposed = false;
		/// <summary>
		/// Chord state: after a first key that starts a two-key shortcut this is true and lastKey
		/// holds that first key until the second key arrives or ClearWaitingState runs.
		/// </summary>
		private bool waitingForSecondKey = false;
		/// <summary>
		/// Fallback context searched when the current context has no binding for a key.
		/// </summary>
		private ShortcutContext globalContext = null;
		private Shortcut lastKey;
		/// <summary>
		/// True only while a shortcut command is being updated and invoked, so other code can tell
		/// a shortcut-driven invocation apart via InCommandShortcutProcessing.
		/// </summary>
		private bool inCommandShortcutProcessing = false;

	#endregion

	#region Constructors and destructors

		public ShortcutManager() {
			schemes = new ShortcutSchemeCollection(this);
			contexts = new ShortcutContextCollection(this);
		}

		/// <summary>
		/// Unhooks once; later calls do nothing because of the disposed flag.
		/// </summary>
		public void Dispose() {
			if (!this.disposed) {
				UnsafeNativeMethods.UnhookWindowsHookEx(keyHookHandle);
				keyHookHandle = IntPtr.Zero;
				keyHookProc = null;
				this.disposed = true;
			}
		}

	#endregion

	#region Public methods

		/// <summary>
		/// Must run after the contexts and schemes are filled, because it looks up Global and the
		/// stored scheme. The hook is thread-local (current thread id, no module handle), so only
		/// keys sent to this thread's windows are seen. The active scheme comes from the
		/// Shell/ActiveShortcutScheme option, or the first scheme if that name is not found.
		/// </summary>
		public void Initialize() {
			this.globalContext = contexts["Global"] as ShortcutContext;
			this.keyHookProc = new Devart.Common.UnsafeNativeMethods.Hook(KeyHookProc);
			this.keyHookHandle = UnsafeNativeMethods.SetWindowsHookEx(UnsafeNativeMethods.WH_KEYBOARD, this.keyHookProc, IntPtr.Zero, UnsafeNativeMethods.GetCurrentThreadId());
			ServiceManager.Windows.WindowActivated += new WindowEventHandler(Windows_WindowActivated);
			IShortcutScheme scheme = (ShortcutScheme)schemes[(string)ServiceManager.Options.GetValue("Shell", "ActiveShortcutScheme")];
			if (scheme == null && schemes.Count > 0) scheme = schemes[0];
			ActiveScheme = scheme;
		}
		
		/// <summary>
		/// Writes the active scheme name first, then every scheme in collection order; LoadFromXml
		/// expects exactly this order.
		/// </summary>
		public void SaveToXml(XmlWriter xmlOut) {
			xmlOut.WriteElementString(XmlTagActiveKeyMapping, activeScheme.Name);
			foreach (ShortcutScheme scheme in this.schemes) {
				scheme.SaveToXml(xmlOut);
			}
		}

		public void Save() {
			foreach (ShortcutScheme scheme in schemes) {
				scheme.Save();
			}
		}

        /// <summary>
        /// Reads the optional active scheme name, then hands the reader to each scheme in
        /// collection order. The first scheme always reads; each later one reads only while the
        /// next element is a KeyMapping tag. activeScheme is assigned directly here, defaulting to
        /// the first scheme, so the ActiveScheme setter (Load, index rebuild, option save, event)
        /// is not run.
        /// </summary>
        public void LoadFromXml(XmlReader xmlIn) {
            string activeSchemeName = null;
            if (xmlIn.IsStartElement(XmlTagActiveKeyMapping)) {
                activeSchemeName = xmlIn.ReadElementString(XmlTagActiveKeyMapping);
            }

            bool firstScheme = false;
            activeScheme = schemes[0];
            foreach (ShortcutScheme scheme in this.schemes) {
                if (firstScheme && !xmlIn.IsStartElement(XmlTagKeyMapping)) break; //наличие тегов задает импорт только первой схемы

                scheme.LoadFromXml(xmlIn);
                if (!string.IsNullOrEmpty(activeSchemeName) && scheme.Name == activeSchemeName) {
                    activeScheme = scheme;
                }
                firstScheme = true;
            }
        }
		
		/// <summary>
		/// Passes true to every scheme's Load, whereas activating a scheme passes false.
		/// </summary>
		public void LoadDefaults() {
			foreach (ShortcutScheme scheme in schemes) {
				scheme.Load(true);
			}
		}

	#endregion

	#region Private methods

		/// <summary>
		/// Opens the Shortcuts key read-only under the shell's HKLM registry root; the caller owns
		/// and closes the returned key.
		/// </summary>
		static RegistryKey ShortcutsKey {
			get { return Registry.LocalMachine.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.LocalMachine) + "Shortcuts", false); }
		}

		/// <summary>
		/// Global is added first so contexts read from the registry can name it in Inherits.
		/// Schemes must be read before addons, since addon loading finds parent schemes by name in
		/// the filled collection. Any exception is logged and loading stops, but the key is still
		/// closed.
		/// </summary>
		private void LoadFromRegistry()
		{
			globalContext = (ShortcutContext)contexts.Add("Global", ShellSR.Global, null);
			RegistryKey key = null;
			try
			{
				key = ShortcutsKey;
				LoadShortcutContexts(key);
				LoadShortcutSchemes(key);
				LoadShortcutAddons(key);
			}
			catch (Exception ex)
			{
				Tracer.WriteException(ex);
			}
			finally
			{
				if (key != null) key.Close();
			}
		}

		/// <summary>
		/// Each subkey of Addons is named by a module GUID. Names that do not parse as a GUID stay
		/// Guid.Empty and are skipped, as are modules not registered. Each open registry key is
		/// closed in a finally block.
		/// </summary>
		private void LoadShortcutAddons(RegistryKey key) {
			RegistryKey addonsKey = null;
			try {
				addonsKey = key.OpenSubKey("Addons", false);
			}
			catch (Exception ex) {
				Tracer.WriteException(ex);
			}
			if (addonsKey != null) {
				try {
					string[] moduleGuids = null;
					try {
						moduleGuids = addonsKey.GetSubKeyNames();
					}
					catch (Exception ex) {
						Tracer.WriteException(ex);
					}
					if (moduleGuids != null) {
						foreach (string moduleGuid in moduleGuids) {
							Guid moduleGuidValue = Guid.Empty;
							try {
								moduleGuidValue = new Guid(moduleGuid);
							}
							catch { }
							if (moduleGuidValue != Guid.Empty && ServiceManager.Modules.IsModuleRegistered(moduleGuidValue)) {
								RegistryKey moduleKey = null;
								try {
									moduleKey = addonsKey.OpenSubKey(moduleGuid, false);
								}
								catch (Exception ex) {
									Tracer.WriteException(ex);
								}
								if (moduleKey != null) {
									try {
										// Local table that shadows the schemes field: the key
										// string.Empty holds the module-wide scheme, and a parent
										// ShortcutScheme object as key holds that scheme's own
										// override.
										Hashtable schemes = new Hashtable();

										string schemeAssembly = moduleKey.GetValue("SchemeResourceAssembly", null) as string;
										string schemeResource = moduleKey.GetValue("SchemeResourceName", null) as string;
										if (!string.IsNullOrEmpty(schemeAssembly) && !string.IsNullOrEmpty(schemeResource)) {
											ShortcutScheme scheme = new ShortcutScheme(this, string.Empty, string.Empty, -1, moduleGuidValue);
											scheme.SetResource(schemeAssembly, schemeResource);
											schemes.Add(string.Empty, scheme);
										}

										string[] schemeNames = null;
										try {
											schemeNames = moduleKey.GetSubKeyNames();
										}
										catch (Exception ex) {
											Tracer.WriteException(ex);
										}
										if (schemeNames != null) {
											foreach (string schemeName in schemeNames) {
												// A subkey counts only if a scheme of that name was
												// already loaded from the Schemes key; others are
												// ignored.
												ShortcutScheme parentScheme = this.schemes[schemeName] as ShortcutScheme;
												if (parentScheme != null) {
													RegistryKey schemeKey = null;
													try {
														schemeKey = moduleKey.OpenSubKey(schemeName, false);
													}
													catch (Exception ex) {
														Tracer.WriteException(ex);
													}
													if (schemeKey != null) {
														try {
															schemeAssembly = schemeKey.GetValue("SchemeResourceAssembly", null) as string;
															schemeResource = schemeKey.GetValue("SchemeResourceName", null) as string;
															if (!string.IsNullOrEmpty(schemeAssembly) && !string.IsNullOrEmpty(schemeResource)) {
																ShortcutScheme scheme = new ShortcutScheme(this, schemeName, string.Empty, -1, moduleGuidValue);
																scheme.SetResource(schemeAssembly, schemeResource);
																schemes.Add(parentScheme, scheme);
															}
														}
														finally {
															schemeKey.Close();
														}
													}
												}
											}
										}

										// Every loaded scheme gets one attached scheme from this
										// module: its own override if present, else the
										// module-wide one. Example: a module with a default
										// resource and a subkey for scheme X gives X its override
										// and every other scheme the default; with no default,
										// only X gets one.
										foreach (ShortcutScheme parentScheme in this.schemes) {
											ShortcutScheme scheme = schemes[parentScheme] as ShortcutScheme;
											if (scheme == null) scheme = schemes[string.Empty] as ShortcutScheme;
											if (scheme != null) parentScheme.AttachedSchemes.Add(scheme);
										}
										schemes.Clear();
										schemes = null;
									}
									finally {
										moduleKey.Close();
									}
								}
							}
						}
					}
				}
				finally {
					addonsKey.Close();
				}
			}
		}

		/// <summary>
		/// A scheme is added only when it has a resource assembly, a resource name and a non-empty
		/// display name; errors in one scheme are logged and the loop goes on to the next.
		/// </summary>
		private void LoadShortcutSchemes(RegistryKey key) {
			RegistryKey schemesKey = null;
			try {
				schemesKey = key.OpenSubKey("Schemes", false);
			}
			catch (Exception ex) {
				Tracer.WriteException(ex);
			}
			if (schemesKey != null) {
				try {
					string[] schemeNames = null;
					try {
						schemeNames = schemesKey.GetSubKeyNames();
					}
					catch (Exception ex) {
						Tracer.WriteException(ex);
					}
					if (schemeNames != null) {
						foreach (string schemeName in schemeNames) {
							RegistryKey schemeKey = null;
							try {
								schemeKey = schemesKey.OpenSubKey(schemeName, false);
							}
							catch (Exception ex) {
								Tracer.WriteException(ex);
							}
							if (schemeKey != null) {
								try {
									string schemeAssembly = schemeKey.GetValue("SchemeResourceAssembly", null) as string;
									string schemeResource = schemeKey.GetValue("SchemeResourceName", null) as string;
									if (!string.IsNullOrEmpty(schemeAssembly) && !string.IsNullOrEmpty(schemeResource)) {
										string schemeDisplayName = MiscUtils.GetStringResource(schemeKey, XmlAttributeName, null);
										if (!string.IsNullOrEmpty(schemeDisplayName)) {
											// DisplayOrder is optional; if it is missing the
											// default -1 is returned, and if it is not an int the
											// cast throws and -1 is kept.
											int displayOrder = -1;
											try {
												displayOrder = (int)schemeKey.GetValue("DisplayOrder", displayOrder);
											}
											catch { }
											((ShortcutScheme)schemes.Add(schemeName, schemeDisplayName, displayOrder)).SetResource(schemeAssembly, schemeResource);
										}
									}
								}
								catch (Exception ex) {
									Tracer.WriteException(ex);
								}
								finally {
									schemeKey.Close();
								}
							}
						}
					}
				}
				finally {
					schemesKey.Close();
				}
			}
		}

		/// <summary>
		/// A context is added only when its display name resolves to a non-empty string; the
		/// Inherits value is optional and stored as a name, linked to the context later in
		/// LoadFromCache.
		/// </summary>
		private void LoadShortcutContexts(RegistryKey key) {
			RegistryKey contextsKey = null;
			try {
				contextsKey = key.OpenSubKey("Contexts", false);
			}
			catch (Exception ex) {
				Tracer.WriteException(ex);
			}
			if (contextsKey != null) {
				try {
					string[] contextNames = null;
					try {
						contextNames = contextsKey.GetSubKeyNames();
					}
					catch (Exception ex) {
						Tracer.WriteException(ex);
					}
					if (contextNames != null) {
						foreach (string contextName in contextNames) {
							RegistryKey contextKey = null;
							try {
								contextKey = contextsKey.OpenSubKey(contextName, false);
							}
							catch (Exception ex) {
								Tracer.WriteException(ex);
							}
							if (contextKey != null) {
								try {
									string contextDisplayName = MiscUtils.GetStringResource(contextKey, XmlAttributeName, null);
									if (!string.IsNullOrEmpty(contextDisplayName)) {
										string inheritsContextName = contextKey.GetValue("Inherits", null) as string;
										((ShortcutContextCollection)Contexts).Add(contextName, contextDisplayName, inheritsContextName);
									}
								}
								catch (Exception ex) {
									Tracer.WriteException(ex);
								}
								finally {
									contextKey.Close();
								}
							}
						}
					}
				}
				finally {
					contextsKey.Close();
				}
			}
		}
	#endregion
	
	#region Public members

		/// <summary>
		/// Unloads the previous scheme, loads the new one, rebuilds the key index of every context,
		/// stores the name in the same option Initialize reads, and raises ActiveSchemeChanged.
		/// Setting null unloads only and leaves the stored option unchanged; setting the current
		/// value does nothing, not even raise the event.
		/// </summary>
		public IShortcutScheme ActiveScheme {
			get { return activeScheme; }
			set {
				if (activeScheme != value) {
					if (activeScheme != null) ((ShortcutScheme)activeScheme).Unload();
					activeScheme = value;
					if (activeScheme != null) {
						((ShortcutScheme)activeScheme).Load(false);
						foreach (ShortcutContext context in contexts) {
							context.RebuildShortcutIndexes();
						}
						ServiceManager.Options.SetValue("Shell", "ActiveShortcutScheme", activeScheme.Name);
					}
					if (ActiveSchemeChanged != null) ActiveSchemeChanged(this, EventArgs.Empty);
				}
			}
		}

		public IShortcutSchemeCollection Schemes {
			get { return schemes; }
		}

		public IShortcutContextCollection Contexts {
			get { return contexts; }
		}

		/// <summary>
		/// Computed on each read from the focused window, so it can differ between calls; the
		/// command target found along the way is discarded.
		/// </summary>
		public IShortcutContext ActiveContext {
			get {
				ICommandTarget target;
				return GetCurrentContext(out target);
			}
		}

		public bool InCommandShortcutProcessing {
			get { return inCommandShortcutProcessing; }
		}

		public event EventHandler ActiveSchemeChanged;
		
		public event KeyEventHandler KeyDown;
		public event KeyEventHandler KeyUp;


	#endregion

	#region IService members
		
		public void Unload() {
			this.Dispose();
		}

		/// <summary>
		/// Clearing ActiveScheme first unloads the current scheme before the collections are
		/// emptied.
		/// </summary>
		public void DiscardLoadedData() {
			ActiveScheme = null;
			schemes.Clear();
			contexts.Clear();
			globalContext = null;
		}
		
	#endregion

	#region ICacheable members

		/// <summary>
		/// Reads what SaveToCache writes, in the same order: a context count and per context its
		/// name, display name and inherited name, then a scheme count and per scheme its fields
		/// plus attached module schemes. It ends with Initialize, so this is the path that installs
		/// the hook.
		/// </summary>
		public void LoadFromCache(Stream stream) {
			int count = StreamHelper.ReadInt(stream);
			for (int i = 0; i < count; i++) {
				string contextName = StreamHelper.ReadString(stream);
				string contextDisplayName = StreamHelper.ReadString(stream);
				string inheritsFrom = StreamHelper.ReadString(stream);
				this.contexts.Add(contextName, contextDisplayName, inheritsFrom);
			}
			// Links each context to its parent by name. Self-references (compared ignoring case)
			// and unknown names are left unlinked. For a two-context loop, e.g. A inherits B and B
			// inherits A, A is linked to B first; when B is reached its parent A already points
			// back to B, so B's inherited name is cleared instead.
			foreach (ShortcutContext context in contexts) {
				if (!string.IsNullOrEmpty(context.InheritedContextName) && !context.InheritedContextName.Equals(context.Name, StringComparison.CurrentCultureIgnoreCase) && contexts[context.InheritedContextName] != null) {
					if (contexts[context.InheritedContextName].InheritedContext != context) {
						context.InheritedContext = contexts[context.InheritedContextName];
					}
					else {
						context.InheritedContextName = null;
					}
				}
			}
			count = StreamHelper.ReadInt(stream);
			for (int i = 0; i < count; i++) {
				string schemeName = StreamHelper.ReadString(stream);
				string schemeDisplayName = StreamHelper.ReadString(stream);
				string schemeAssembly = StreamHelper.ReadString(stream);
				string schemeResource = StreamHelper.ReadString(stream);
				int displayOrder = StreamHelper.ReadInt(stream);
				ShortcutScheme scheme = (ShortcutScheme)this.schemes.Add(schemeName, schemeDisplayName, displayOrder);
				scheme.SetResource(schemeAssembly, schemeResource);
				int subCount = StreamHelper.ReadInt(stream);
				for (int j = 0; j < subCount; j++) {
					Guid moduleId = StreamHelper.ReadGuid(stream);
					schemeAssembly = StreamHelper.ReadString(stream);
					schemeResource = StreamHelper.ReadString(stream);
					//note addon-schemes with unexisting (older version) module will be lost after refreshing cache
					if (ServiceManager.Modules.IsModuleRegistered(moduleId)) {
						// Attached schemes take the parent scheme's name, matching the naming used
						// when they are read from the registry.
						ShortcutScheme attScheme = new ShortcutScheme(this, schemeName, string.Empty, -1, moduleId);
						attScheme.SetResource(schemeAssembly, schemeResource);
						scheme.AttachedSchemes.Add(attScheme);
					}
				}
			}
			Initialize();
		}

		/// <summary>
		/// Refills the collections from the registry before writing, so the cache mirrors the
		/// registry layout that LoadFromCache reads back.
		/// </summary>
		public void SaveToCache(Stream stream) {
			LoadFromRegistry();
			StreamHelper.WriteInt(stream, contexts.Count);
			foreach (ShortcutContext context in contexts) {
				StreamHelper.WriteString(stream, context.Name);
				StreamHelper.WriteString(stream, context.DisplayName);
				StreamHelper.WriteString(stream, context.InheritedContextName);
			}
			StreamHelper.WriteInt(stream, schemes.Count);
			foreach (ShortcutScheme scheme in schemes) {
				StreamHelper.WriteString(stream, scheme.Name);
				StreamHelper.WriteString(stream, scheme.DisplayName);
				StreamHelper.WriteString(stream, scheme.ResourceAssembly);
				StreamHelper.WriteString(stream, scheme.ResourceName);
				StreamHelper.WriteInt(stream, scheme.DisplayOrder);
				StreamHelper.WriteInt(stream, scheme.AttachedSchemes.Count);
				foreach (ShortcutScheme attScheme in scheme.AttachedSchemes) {
					StreamHelper.WriteGuid(stream, attScheme.ModuleId);
					StreamHelper.WriteString(stream, attScheme.ResourceAssembly);
					StreamHelper.WriteString(stream, attScheme.ResourceName);
				}
				// For schemes flagged as default scheme files, the file is deleted and the scheme
				// reloaded with Load(true) while the cache is rebuilt.
				if (scheme.IsDefaultSchemeFile) {
					scheme.DeleteFile();
					scheme.Load(true);
				}
			}
		}

	#endregion

	#region IUserSettings Members

		/// <summary>
		/// Only the Shortcuts category is handled; other categories are ignored by all three
		/// settings methods.
		/// </summary>
		public void ExportSettings(string category, XmlTextWriter writer) {
			if (category == "Shortcuts") {
				this.SaveToXml(writer);
			}
		}

		/// <summary>
		/// Imported mappings are written straight back with Save so they persist.
		/// </summary>
		public void ImportSettings(string category, XmlTextReader reader) {
			if (category == "Shortcuts") {
				this.LoadFromXml(reader);
				this.Save();
			}
		}

		/// <summary>
		/// After defaults are saved, the first scheme becomes active; the setter unloads only the
		/// previous scheme, so the loop unloads every other one.
		/// </summary>
		public void ResetSettings(string category) {
			if (category == "Shortcuts") {
				this.LoadDefaults();
				this.Save();
				ActiveScheme = schemes[0];
				foreach (ShortcutScheme scheme in schemes) {
					if (scheme != ActiveScheme) scheme.Unload();
				}
			}
		}

	#endregion

	#region IKeyboardProcessor Members

		/// <summary>
		/// Passing the target makes PreFilterMessage take the context from the target instead of
		/// from the focused window.
		/// </summary>
		bool IKeyboardProcessor.ProcessKey(int vkCode, int scanCode, ICommandTarget tagret) {
			return this.PreFilterMessage(vkCode, scanCode, tagret);
		}

	#endregion

		public static string Version = "1.0";

		/// <summary>
		/// WH_KEYBOARD hook: wParam is the virtual-key code and lParam the keystroke flags. When
		/// PreFilterMessage reports the key handled, -1 is returned and the next hook is not
		/// called, so the key is kept from the window. Otherwise CallNextHookEx passes it on. On an
		/// exception the key is passed on only for OperationCanceledException.
		/// </summary>
		protected int KeyHookProc(int ncode, IntPtr wParam, IntPtr lParam) {
			int res = 0;
			
			bool suppressKey = true;
			if (ncode == UnsafeNativeMethods.HC_ACTION && enabled && !inKeyHook && lParam != IntPtr.Zero) {
				try {
					inKeyHook = true;
					// On 64-bit the flags value with bit 31 set exceeds the int range, so a direct
					// IntPtr-to-int cast would throw; going through long truncates to the low 32
					// bits and keeps the key-up bit.
					if (IntPtr.Size == 4)
						suppressKey = !PreFilterMessage((int)wParam, (int)lParam);
					else
						suppressKey = !PreFilterMessage((int)(long)wParam, (int)(long)lParam);
				}
				catch (Exception ex) {
					ServiceManager.HandleException(this, ex);
					suppressKey = ex is OperationCanceledException;
				}
				finally {
					inKeyHook = false;
				}
			}
			if (suppressKey)
				res = UnsafeNativeMethods.CallNextHookEx(keyHookHandle, ncode, wParam, lParam);
			else
				res = -1;
			// Runs only when F1 was handled as a shortcut; the loop keeps calling PeekMessage
			// until it returns false.
			if (!suppressKey && (int)wParam == (int)Keys.F1 && ncode == UnsafeNativeMethods.HC_ACTION) {
				NativeMethods.Message msg = new NativeMethods.Message();
				//Removing pending WM_KEYF1 messages
				do {
				} while (UnsafeNativeMethods.PeekMessage(ref msg, 0, 77u, 77u, 1));
			}
			return res;
		}

		/// <summary>
		/// Returns true when the key is consumed. Shortcut lookup is done only on key down and
		/// never for a bare Shift, Ctrl or Alt key. Every key that the shortcut step leaves
		/// unconsumed, key-ups included, is offered to the KeyDown and KeyUp subscribers.
		/// </summary>
		private bool PreFilterMessage(int vkCode, int scanCode, ICommandTarget target = null) {
			bool shift, ctrl, alt;
			bool result = false;
			// Bit 31 of the keystroke flags is the transition state; clear means the key is being
			// pressed.
			bool keyDown = (scanCode & 0x80000000L) == 0;
			bool suppressHookMessage = keyDown;
			Keys keyData = (Keys)vkCode;
			// A bare modifier key becomes Keys.None, so only the modifier flags below remain, e.g.
			// pressing Ctrl alone gives Keys.Control.
			bool isShiftKey = keyData == Keys.ShiftKey || keyData == Keys.ControlKey || keyData == Keys.Menu;
			if (isShiftKey) {
				keyData = Keys.None;
			}

			WinUtils.GetControlKeys(out shift, out ctrl, out alt);

			if (shift)
				keyData |= Keys.Shift;
			if (ctrl)
				keyData |= Keys.Control;
			if (alt)
				keyData |= Keys.Alt;

			// Escape is left alone while a command bar control is active, so the bar can handle
			// it.
			if (suppressHookMessage && keyData == Keys.Escape) {
				CommandBarService barServiceImpl = ServiceManager.CommandBars as CommandBarService;
				if (barServiceImpl != null && barServiceImpl.IsBarControlActive()) {
					suppressHookMessage = false;
				}
			}

			if (suppressHookMessage && !isShiftKey) {
				ICommandTarget currentCommandTarget = target;
				ShortcutContext currentContext = target == null ? (ShortcutContext)GetCurrentContext(out currentCommandTarget) : (ShortcutContext)GetContextByName(target.ShortcutContext);
				if (currentContext != null) {
					ICommand command = null;
					// Second key of a chord: current context first, then Global. If neither binds
					// it, the invalid combination is shown and the chord ends; result is true
					// either way, so the second key never reaches the window.
					if (waitingForSecondKey) {
						command = currentContext.ProcesSecondKey(lastKey, (Shortcut)keyData);
						if (command == null && currentContext != globalContext) {
							command = globalContext.ProcesSecondKey(lastKey, (Shortcut)keyData);
						}
						if (command == null) {
							ServiceManager.StatusBar.SetText(string.Format(CultureInfo.CurrentCulture, ShellSR.ShortcutInvalidKeyCombination,
								ShortcutTableEntry.KeyToString((Keys)lastKey, true),
								ShortcutTableEntry.KeyToString(keyData, true)
							));
							waitingForSecondKey = false;
						}
						result = true;
					} else {
						// First key: the Global context is tried only when the current context
						// neither binds the key nor starts a chord with it. Example: Ctrl+K that
						// starts a chord sets waitingForSecondKey, shows the prompt and consumes
						// the key with no command yet.
						lastKey = (Shortcut)keyData;
						if (currentContext != null) {
							command = currentContext.ProcessFirstKey(lastKey, out waitingForSecondKey);
						}
						if (command == null && !waitingForSecondKey && currentContext != globalContext) {
							currentContext = globalContext;
							command = currentContext.ProcessFirstKey(lastKey, out waitingForSecondKey);
						}
						if (waitingForSecondKey) {
							ServiceManager.StatusBar.SetText(string.Format(CultureInfo.CurrentCulture, ShellSR.ShortcutWaitingForSecondKey,
								ShortcutTableEntry.KeyToString((Keys)lastKey, true)
							));
						}

						result = waitingForSecondKey || command != null;
					}
					// ClearWaitingState runs before invoking, so a command finished by the second
					// key also ends the chord. The command is updated first and invoked only if it
					// is then enabled; result ends up true only when the returned status is
					// SFE_COMMAND_BY_PASSED.
					if (result && command != null) {
						((CommandBarService)ServiceManager.CommandBars).HidePopup();
						ClearWaitingState();
						inCommandShortcutProcessing = true;
						try {
							CommandStatus cs = currentCommandTarget.UpdateCommand(command, null);
							if (command.Enabled) {
								cs = currentCommandTarget.InvokeCommand(command, null);
							}
							result = cs == CommandStatus.SFE_COMMAND_BY_PASSED;
						}
						finally {
							inCommandShortcutProcessing = false;
						}
						if (result) {
							// For an invisible or disabled command, the editing and clipboard keys
							// listed and Escape are released (result false) so the focused control
							// still gets them; any other key stays consumed.
							if (!command.Visible || !command.Enabled) {
								switch (((Shortcut)keyData)) {
									case Shortcut.CtrlV:
									case Shortcut.CtrlX:
									case Shortcut.CtrlC:
									case Shortcut.CtrlIns:
									case Shortcut.ShiftIns:
									case Shortcut.ShiftDel:
									case Shortcut.CtrlA:
									case Shortcut.CtrlZ:
									case Shortcut.CtrlShiftZ:
									case (Shortcut)Keys.Escape:
										result = false;
										break;
									default:
										result = true;
										break;
								}
							}

						}
					}
				}
			}
			if (!result)
				result = OnKeyEvent(!keyDown, keyData);
			return result;
		}

		/// <summary>
		/// Returns null, with no target, while the main form is absent or toolbars are being
		/// customized. A standalone dialog owner supplies both target and context. If the main
		/// window or a docked window is in front, the context comes from the active tool window,
		/// document view or document, and the target is the shell's command service. If the main
		/// window is disabled or another process owns the foreground window, the target comes from
		/// the foreground or focused control, or a syntax editor's parent editor.
		/// </summary>
		private IShortcutContext GetCurrentContext(out ICommandTarget commandTarget) {
			commandTarget = null;
            Devart.Shell.IMainForm mainForm = ServiceManager.GetService<Devart.Shell.IMainForm>();
			if (mainForm == null) {
				return null;
			}

			DevExpress.XtraBars.BarManager barManager = (DevExpress.XtraBars.BarManager)mainForm.BarManager;
			if (barManager != null && barManager.IsCustomizing) return null;

			string contextName = null;
			IWin32Window windows = ServiceManager.Windows.DialogOwner;
			IWin32Window mainWindow = ServiceManager.MainWindow;
			if (windows is IWindow && !(windows is IStandaloneWindow))
				windows = null;
			if (mainWindow != null && windows != null && ((mainWindow.Handle != windows.Handle) || Form.ActiveForm == null)) {
				ICommandTarget target = windows as ICommandTarget;
				if (target == null) return null;
				contextName = target.ShortcutContext;
				commandTarget = target;
			}
			else {
				int wndProcessId = 0;
				IntPtr foregroundWindow = UnsafeNativeMethods.GetForegroundWindow();
				UnsafeNativeMethods.GetWindowThreadProcessId(foregroundWindow, ref wndProcessId);
				if (windows is IWindow || (mainWindow != null && mainWindow.Handle == foregroundWindow)) {
					IWindowService windowService = ServiceManager.Windows;
					ICommandTarget target = null;
					IToolWindow toolWindow = windowService.ActiveWindow as IToolWindow;
					if (toolWindow != null)
						target = toolWindow.HostedControl as ICommandTarget;
					IDocumentWindow docWindow = windowService.ActiveWindow as IDocumentWindow;
					if (docWindow != null) {
						if (docWindow.ActiveView != null) {
							target = docWindow.ActiveView.Control as Devart.Shell.ICommandTarget;
							if (target == null)
								contextName = docWindow.ActiveView.ShortcutContext;
						}
						if (target == null && string.IsNullOrEmpty(contextName))
							target = docWindow.Document as ICommandTarget;
					}
					if (target != null)
						contextName = target.ShortcutContext;
					commandTarget = ServiceManager.Commands;
				}
				else if (mainWindow != null && mainWindow.Handle != foregroundWindow
					&& (!UnsafeNativeMethods.IsWindowEnabled(mainWindow.Handle) || wndProcessId > 0 && wndProcessId != Process.GetCurrentProcess().Id)) {
					ICommandTarget target = Control.FromHandle(foregroundWindow) as ICommandTarget;
					if (target == null) {
						Control focusedControl = Control.FromHandle(UnsafeNativeMethods.GetFocus());
						target = focusedControl as ICommandTarget;
						if (target == null) {
							ICustomSyntaxEdit editor = focusedControl as ICustomSyntaxEdit;
							if (editor != null) {
								target = editor.ParentEditor;
							}
						}
					}
					if (target == null) return null;
					if (target != ServiceManager.Commands)
						contextName = target.ShortcutContext;
					commandTarget = target;
				}
			}
			return GetContextByName(contextName);
		}

		/// <summary>
		/// Null, empty or unknown names fall back to the first context in the collection, so a
		/// result is null only when the collection is empty.
		/// </summary>
		private IShortcutContext GetContextByName(string contextName) {
			IShortcutContext context = null;
			if (!string.IsNullOrEmpty(contextName)) context = contexts[contextName];
			if (context == null) context = contexts[0];
			return context;
		}

		/// <summary>
		/// With no subscriber for the direction, the key is reported unhandled; otherwise the
		/// handler's Handled flag decides.
		/// </summary>
		private bool OnKeyEvent(bool keyUp, Keys keyData) {
			if (keyUp && KeyUp != null || !keyUp && KeyDown != null) {
				KeyEventArgs e = new KeyEventArgs(keyData);
				if (keyUp) KeyUp(this, e);
				else KeyDown(this, e);
				return e.Handled;
			}
			return false;
		}

		/// <summary>
		/// The status text is reset only if the chord prompt had been shown.
		/// </summary>
		private void ClearWaitingState() {
			if (waitingForSecondKey) {
				ServiceManager.StatusBar.SetText(GlossaryRes.Ready);
			}
			waitingForSecondKey = false;
			this.lastKey = Shortcut.None;
		}

		/// <summary>
		/// Switching windows cancels a pending chord so the second key is not matched against a
		/// context that has changed.
		/// </summary>
		private void Windows_WindowActivated(IWindow window) {
			if (waitingForSecondKey) {
				ClearWaitingState();
			}
		}
	}
}
