/*
 * Provides shell-side helpers for the code-completion feature: an accessibility object that
 * announces when its form is shown or hidden, an auto-sizing button, option-page keys with their
 * help keywords, event arguments, a priority comparer and a gradient-painted info window. Most of
 * the code routes input to the focused text editor through thread-local Windows hooks.
 * HostHookManager forwards attach (nqw) and detach (pqH) calls to one hook per host type.
 * TextEditorHostHook records editors by window handle and tracks the focused one as currentEmitter
 * through WM_SETFOCUS and WM_KILLFOCUS. The keyboard, mouse and message hooks turn raw messages
 * into named events on that emitter, and a handled event makes the hook return 1 so the message is
 * swallowed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel.Design;
using Devart.Common;
using System.Linq;
using Devart.Shell;
using Devart.Shell.Common;

namespace gp
{
	internal class NonAccessibleFormAccessibleObject : AccessibleObject
	{
		/// <summary>
		/// Subscribes to the form's VisibleChanged in the constructor, so every show or hide of the
		/// form publishes NonAccessibleFormShown or NonAccessibleFormClosed through the shared
		/// event aggregator, with this object as sender.
		/// </summary>
		public NonAccessibleFormAccessibleObject(Form a)
		{
			form = a;
			OwnerForm.VisibleChanged += OnFormVisibleChanged;
		}
		void OnFormVisibleChanged(object a, EventArgs c)
		{
			if (OwnerForm.Visible)
			{
				((IEventAggregator)ServiceManager.Events).GetEvent<NonAccessibleFormShown>()
					.Publish(this, new NonAccessibleFormVisibilityChangedEventArgs(OwnerForm, this));
			}
			else
			{
				((IEventAggregator)ServiceManager.Events).GetEvent<NonAccessibleFormClosed>()
					.Publish(this, new NonAccessibleFormVisibilityChangedEventArgs(OwnerForm, this));
			}
		}
		public Form OwnerForm => form;
		public override string Name {
			// The getter always reports the owning form's Name; the setter stores the value in the
			// base object instead.
			get => OwnerForm.Name;
			set => base.Name = value;
		}

		public override Rectangle Bounds => OwnerForm.Bounds;

		public override AccessibleRole Role => AccessibleRole.Window;

		readonly Form form;
	}
	internal class AutoSizeButton : DevExpress.XtraEditors.SimpleButton
	{
		/// <summary>
		/// Fits the measured text plus padding but never shrinks below the current size; for
		/// example, text measuring 60x13 gives 68x22, and a button already 75x23 keeps 75x23.
		/// </summary>
		public override Size GetPreferredSize(Size proposedSize)
		{
			Size size = TextRenderer.MeasureText(base.Text, base.Font);
			size.Width += 8;
			size.Height += 9;
			if (base.Size.Width > size.Width) {
				size.Width = base.Size.Width;
			}
			if (base.Size.Height > size.Height) {
				size.Height = base.Size.Height;
			}
			return size;
		}
	}
	internal sealed class ZalbeLiaOptionPages
	{
		/// <summary>
		/// The private constructor keeps the class from being instantiated; it only holds
		/// option-page keys.
		/// </summary>
		private ZalbeLiaOptionPages()
		{
		}

		#region attr and links

		public static readonly String General = "Devart.SytaTor.Options.TextEditor.ZalbeLia.General"; //560

		public static readonly String Advanced = "Devart.SytaTor.Options.TextEditor.ZalbeLia.Advanced"; //581

		public static readonly String ListMembers = "Devart.SytaTor.Options.TextEditor.ZalbeLia.ListMembers"; //559

		public static readonly String Alias = "Devart.SytaTor.Options.TextEditor.ZalbeLia.Alias"; //580

		public static readonly String Caption = "Devart.SytaTor.Options.TextEditor.ZalbeLia.Caption";

		public static readonly String QueryResultGrid = "Devart.SytaTor.Options.TextEditor.ZalbeLia.QueryResultGrid";

		public static readonly String TabsColor = "Devart.SytaTor.Options.TextEditor.ZalbeLia.TabsColor";

		public static readonly String Notifications = "Devart.SytaTor.Options.TextEditor.ZalbeLia.Notifications";
		#endregion
	}

	internal static class HelpKeywords
	{
		/// <summary>
		/// Maps four option pages to numeric help ids; RegisterWebKeywords then adds web topic
		/// names for six pages, while QueryResultGrid and Notifications are registered in neither
		/// table.
		/// </summary>
		internal static void Register()
		{
			CommonHelpKeywords.AddKeywordTable(new System.Collections.Hashtable
			{
				{ ZalbeLiaOptionPages.General, 560 },
				{ ZalbeLiaOptionPages.Advanced, 581 },
				{ ZalbeLiaOptionPages.ListMembers, 559 },
				{ ZalbeLiaOptionPages.Alias, 580 }
			});
			RegisterWebKeywords();
		}
		private static void RegisterWebKeywords()
		{
			CommonHelpKeywords.AddWebKeywordTable(new Dictionary<string, string>
			{
				{ ZalbeLiaOptionPages.Caption,"ssms_caption"},
				{ ZalbeLiaOptionPages.TabsColor, "tabs_color"},
				{ ZalbeLiaOptionPages.General, "General_Code_Completion_Text_Editor_Options_Dialog_Box"},
				{ ZalbeLiaOptionPages.Advanced, "Advanced_Code_Completion_Text_Editor_Options"},
				{ ZalbeLiaOptionPages.ListMembers, "List_Members_Code_Completion_Text_Editor_Options"},
				{ ZalbeLiaOptionPages.Alias, "Alias_Code_Completion_Text_Editor_Options_Dialog_Box"}
			});	
		}
	}

	internal sealed class ViewModelUpdatedEventArgs : Devart.SytaTor.ZalbeLiaEventArgs
	{
		private readonly List<object> viewModels;
		/// <summary>
		/// Keeps the given list as passed; GetViewModel returns its first item of type T, or
		/// default(T) when none matches.
		/// </summary>
		public ViewModelUpdatedEventArgs(List<object> a) : base("ViewModelUpdated")
		{
			viewModels = a;
		}
		public T GetViewModel<T>()
		{
			return viewModels.OfType<T>().FirstOrDefault<T>();
		}
	}
	internal class PriorityDescendingComparer : IComparer<Wintellect.PowerCollections.Pair<int, Devart.SytaTor.ZalbeLia.IZalbeLiaController>>
	{
		public int Compare(Wintellect.PowerCollections.Pair<int, Devart.SytaTor.ZalbeLia.IZalbeLiaController> a, Wintellect.PowerCollections.Pair<int, Devart.SytaTor.ZalbeLia.IZalbeLiaController> c)
		{
			// Subtracts the first priority from the second, so higher priorities sort first; for
			// example, priorities 5 and 2 give 2 - 5 = -3, placing 5 before 2.
			return c.First - a.First;
		}
	}
	internal class InfoWindow : dUM
	{
		protected Devart.SytaTor.IZalbeLiaWindowHost host;
		Color borderColor;
		Color gradientEndColor;
		Color gradientStartColor;
		public InfoWindow(Devart.Shell.IIocContainer a, Devart.SytaTor.IZalbeLiaWindowHost c) : base(a)
		{
			host = c;
			Name = "InfoWindow";
		}

		protected Color BorderColor {
			get => borderColor;
			set => borderColor = value;
		}

		protected Color GradientEndColor {
			get => gradientEndColor;
			set => gradientEndColor = value;
		}

		protected Color GradientStartColor {
			get => gradientStartColor;
			set => gradientStartColor = value;
		}

		/// <summary>
		/// Caps the label's width at a fraction of the screen that holds the editor; widthRatio 0.5
		/// on a 1920x1080 screen gives a maximum size of 960x1080.
		/// </summary>
		protected void SetLabelText(DevExpress.XtraEditors.LabelControl label, string text, double widthRatio)
		{
			System.Drawing.Size f = Screen.FromHandle(host.EditorHandle).Bounds.Size;
			Size @size = new Size((int)(widthRatio * (double)f.Width), f.Height);
			label.MaximumSize = @size;
			label.Text = text;
		}

		/// <summary>
		/// With a style service both gradient ends use the same InnerWindow color, so the
		/// background is a flat fill; without one, fixed colors produce a light vertical gradient.
		/// </summary>
		protected override void SetupVisualStyle(Devart.Shell.IVisualStyleService a)
		{
			base.SetupVisualStyle(a);
			if (a != null) {
				GradientStartColor = a.GetColor(Devart.Shell.SkinColors.InnerWindow);
				GradientEndColor = a.GetColor(Devart.Shell.SkinColors.InnerWindow);
				BorderColor = a.GetColor(Devart.Shell.SkinColors.RowSeparator);
				ForeColor = a.GetColor(Devart.Shell.SkinColors.BodyLooks);
				return;
			}
			GradientStartColor = Color.FromArgb(254, 254, 254);
			GradientEndColor = Color.FromArgb(227, 228, 239);
			BorderColor = Color.FromArgb(118, 118, 118);
			ForeColor = Color.FromArgb(60, 60, 60);
		}

		/// <summary>
		/// Fills the client area with a top-to-bottom gradient, then draws a one-pixel solid border
		/// in BorderColor on top of it.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs a)
		{
			base.OnPaintBackground(a);
			using (Brush brush = new System.Drawing.Drawing2D.LinearGradientBrush(ClientRectangle,
				GradientStartColor, GradientEndColor, System.Drawing.Drawing2D.LinearGradientMode.Vertical)) {
				a.Graphics.FillRectangle(brush, ClientRectangle);
			}
			ControlPaint.DrawBorder(a.Graphics, ClientRectangle, BorderColor, ButtonBorderStyle.Solid);
		}
	}
	internal class HostHookManager : Xcj, System.IDisposable
	{
		/// <summary>
		/// Holds one hook per host type; nqw and pqH index it directly, so any host type other than
		/// TextEditor or Grid throws KeyNotFoundException.
		/// </summary>
		private readonly Dictionary<Devart.SytaTor.ZalbeLiaHostType, Xcj> hooks = new Dictionary<Devart.SytaTor.ZalbeLiaHostType, Xcj>();
		public HostHookManager()
		{
			hooks.Add(Devart.SytaTor.ZalbeLiaHostType.TextEditor, new TextEditorHostHook());
			hooks.Add(Devart.SytaTor.ZalbeLiaHostType.Grid, new p4C());
		}
		public void nqw(Devart.SytaTor.IZalbeLiaWindowHost a, Devart.SytaTor.ZalbeLia.IHostEventEmitter c)
		{
			Devart.SytaTor.ZalbeLiaHostType @zalbeLiaHostType;
			@zalbeLiaHostType = a.HostType;
			hooks[@zalbeLiaHostType].nqw(a, c);
		}
		public void pqH(Devart.SytaTor.IZalbeLiaWindowHost a)
		{
			Devart.SytaTor.ZalbeLiaHostType @zalbeLiaHostType;
			@zalbeLiaHostType = a.HostType;
			hooks[@zalbeLiaHostType].pqH(a);
		}
		/// <summary>
		/// Disposes every hook, which removes its Windows hooks, then empties the map.
		/// </summary>
		public void Dispose()
		{
			foreach (Xcj @hook in hooks.Values) {
				@hook.Dispose();
			}
			hooks.Clear();
		}
	}
	internal abstract class HostHookBase : Xcj, System.IDisposable
	{
		/// <summary>
		/// Set once SetHooks(true) has run; SetHooks(false) in this class only releases the
		/// keyboard hook and timer while this is true.
		/// </summary>
		private bool hooksInstalled;
		/// <summary>
		/// The hook delegates are kept in fields so the garbage collector cannot collect them while
		/// native code still calls them.
		/// </summary>
		private Devart.Common.UnsafeNativeMethods.Hook keyboardHook;
		private Devart.Common.UnsafeNativeMethods.SafeHookHandle keyboardHookHandle;
		private System.Windows.Forms.Timer transparencyTimer;
		private bool isTransparent;
		protected HostHookBase.HostEventEmitter currentEmitter;

		/// <summary>
		/// Pairs the editor window handle with the outer emitter; events are forwarded unchanged to
		/// the inner emitter.
		/// </summary>
		protected class HostEventEmitter : Devart.SytaTor.ZalbeLia.IHostEventEmitter
		{
			public HostEventEmitter(IntPtr a, Devart.SytaTor.ZalbeLia.IHostEventEmitter c)
			{
				handle = a;
				inner = c;
			}
			public IntPtr Handle => handle;
			public string Moniker => inner.Moniker;
			public void DoEvent(Devart.SytaTor.ZalbeLiaEventArgs a)
			{
				inner.DoEvent(a);
			}
			private readonly IntPtr handle;
			private readonly Devart.SytaTor.ZalbeLia.IHostEventEmitter inner;
		}

		public abstract void pqH(Devart.SytaTor.IZalbeLiaWindowHost host);
		protected void EnsureHooksInstalled()
		{
			// Installs the hooks only once, and only on the UI thread, because they are
			// thread-local (GetCurrentThreadId); a call from another thread installs nothing and
			// leaves a later call to try again.
			if (!hooksInstalled && !((System.ComponentModel.ISynchronizeInvoke)ServiceManager.SyncInvoke).InvokeRequired) {
				SetHooks(true);
				hooksInstalled = true;
			}
		}
		protected virtual void SetHooks(bool install)
		{
			if (install) {
				keyboardHook = new Devart.Common.UnsafeNativeMethods.Hook(KeyboardHookProc);
				// Hook id 2 is WH_KEYBOARD, scoped to the current thread.
				keyboardHookHandle = UnsafeNativeMethods.SetWindowsHookEx(2, keyboardHook, IntPtr.Zero, UnsafeNativeMethods.GetCurrentThreadId());
				// No interval is set, so the Windows Forms default of 100 ms is the delay before
				// Ctrl alone turns transparency on.
				transparencyTimer = new System.Windows.Forms.Timer();
				transparencyTimer.Tick += OnTransparencyTimerTick;
				return;
			}
			if (hooksInstalled) {
				keyboardHookHandle.Dispose();
				transparencyTimer.Tick -= OnTransparencyTimerTick;
				transparencyTimer.Dispose();
			}
		}
		/// <summary>
		/// Returns whether a subscriber set Handled; the hook procedures use this to decide whether
		/// to swallow the message.
		/// </summary>
		protected bool RaiseEvent(HostHookBase.HostEventEmitter a, Devart.SytaTor.ZalbeLiaEventArgs c)
		{
			a.DoEvent(c);
			return c.Handled;
		}
		protected bool Raise(HostHookBase.HostEventEmitter a, string c)
		{
			return RaiseEvent(a, new Devart.SytaTor.ZalbeLiaEventArgs(c));
		}
		protected bool Raise<T>(HostHookBase.HostEventEmitter a, T value, string c)
		{
			return RaiseEvent(a, new Devart.SytaTor.ZalbeLiaEventArgs<T>(value, c));
		}
		/// <summary>
		/// Exceptions are passed to ServiceManager.HandleException, so a failing handler never
		/// escapes into the native hook callback.
		/// </summary>
		protected void InvokeSafely(System.Action a)
		{
			try {
				if (a != null) {
					a();
				}
			} catch (Exception ex) {
				ServiceManager.HandleException(this, ex);
			}
		}
		private void OnTransparencyTimerTick(object a, EventArgs c)
		{
			InvokeSafely(EnableTransparency);
		}
		private bool IsControlKey(Keys a)
		{
			return a == Keys.Control || a == Keys.ControlKey;
		}
		private void ResetTransparency(HostHookBase.HostEventEmitter a)
		{
			transparencyTimer.Stop();
			if (isTransparent) {
				isTransparent = false;
				Raise(a, "TransparentOff");
			}
		}
		/// <summary>
		/// Returns true only when Ctrl is pressed with no other key; a repeated Ctrl press before
		/// the timer fires restarts the delay, and any other key cancels transparency.
		/// </summary>
		private bool ProcessControlKey(HostHookBase.HostEventEmitter a, Keys c, Keys e)
		{
			if (IsControlKey(c) && IsControlKey(e)) {
				if (!isTransparent) {
					ResetTransparency(a);
					transparencyTimer.Start();
				}
				return true;
			}
			ResetTransparency(a);
			return false;
		}
		private bool ProcessKeyDown(Keys a, Keys c)
		{
			// Starts as true for any key other than Ctrl alone and is then replaced by the handled
			// result of the raised event; Ctrl alone returns false, so the key is passed on.
			bool e = !ProcessControlKey(currentEmitter, a, c);
			if (e) {
				bool f;
				switch (a) {
					case Keys.Escape:
						f = Raise(currentEmitter, "Escape");
						break;
					case Keys.Return:
						f = Raise<char>(currentEmitter, '\n', "Enter");
						break;
					case Keys.Tab:
						f = Raise<char>(currentEmitter, '\t', "Tab");
						break;
					case Keys.Space:
						f = Raise(currentEmitter, "Space");
						break;
					case Keys.Insert:
						f = Raise(currentEmitter, "Insert");
						break;
					case Keys.Up:
						f = Raise(currentEmitter, "UpArrow");
						break;
					case Keys.Down:
						f = Raise(currentEmitter, "DownArrow");
						break;
					case Keys.Left:
						f = Raise(currentEmitter, "LeftArrow");
						break;
					case Keys.Right:
						f = Raise(currentEmitter, "RightArrow");
						break;
					case Keys.Prior:
						f = Raise(currentEmitter, "PageUp");
						break;
					case Keys.Next:
						f = Raise(currentEmitter, "PageDown");
						break;
					default:
						f = false;
						break;
				}
				e = f;
			}
			return e;
		}
		private bool ProcessKeyUp(Keys a, Keys c)
		{
			bool result;
			// Releasing Ctrl with no other modifier held turns transparency off; key-up messages
			// are never reported as handled.
			if (IsControlKey(a) && c == Keys.None) {
				ResetTransparency(currentEmitter);
			}
			result = false;
			return result;
		}
		private int KeyboardHookProc(int a, IntPtr c, IntPtr e)
		{
			bool handled = false;
			InvokeSafely(() =>
			{
				if (a == 0 && currentEmitter != null) {
					// Bit 31 of lParam is the key transition state, 0 when the key is pressed;
					// wParam carries the virtual-key code.
					bool keyDown = (e.ToInt64() & 2147483648L) == 0L;
					Keys key = (Keys)(int)c;
					Keys modifiers = Control.ModifierKeys;
					handled = keyDown ? ProcessKeyDown(key, modifiers) : ProcessKeyUp(key, modifiers);
				}
			});
			if (handled) {
				// Returning nonzero swallows the key, so the editor never sees a key that a
				// completion event handled.
				return 1;
			}
			return keyboardHookHandle.CallNextHook(a, c, e);
		}
		public virtual void nqw(Devart.SytaTor.IZalbeLiaWindowHost a, Devart.SytaTor.ZalbeLia.IHostEventEmitter c)
		{
			EnsureHooksInstalled();
		}
		public virtual void Dispose()
		{
			SetHooks(false);
		}

		private void EnableTransparency()
		{
			if (currentEmitter != null) {
				isTransparent = true;
				transparencyTimer.Stop();
				Raise(currentEmitter, "TransparentOn");
			}
		}
	}
	internal class TextEditorHostHook : HostHookBase
	{
		private Devart.Common.UnsafeNativeMethods.Hook callWndProcHook;
		private Devart.Common.UnsafeNativeMethods.SafeHookHandle callWndProcHookHandle;
		private Devart.Common.UnsafeNativeMethods.Hook mouseHook;
		private Devart.Common.UnsafeNativeMethods.SafeHookHandle mouseHookHandle;
		private Devart.Common.UnsafeNativeMethods.Hook getMessageHook;
		private Devart.Common.UnsafeNativeMethods.SafeHookHandle getMessageHookHandle;
		private NativeMethods.MOUSEHOOKSTRUCTEX lastMouseData;
		private readonly Dictionary<IntPtr, TextEditorEmitter> editors = new Dictionary<IntPtr, TextEditorEmitter>();
		private readonly System.Windows.Forms.Timer mouseMoveTimer = new System.Windows.Forms.Timer();

		public TextEditorHostHook()
		{
		}

		private TextEditorEmitter CurrentEditor => (TextEditorEmitter)currentEmitter;

		protected override void SetHooks(bool install)
		{
			if (install) {
				callWndProcHook = new Devart.Common.UnsafeNativeMethods.Hook(CallWndProcHookProc);
				// Hook ids 4, 7 and 3 are WH_CALLWNDPROC, WH_MOUSE and WH_GETMESSAGE, each limited
				// to the current thread.
				callWndProcHookHandle = UnsafeNativeMethods.SetWindowsHookEx(4, callWndProcHook, IntPtr.Zero, UnsafeNativeMethods.GetCurrentThreadId());
				mouseHook = new Devart.Common.UnsafeNativeMethods.Hook(MouseHookProc);
				mouseHookHandle = UnsafeNativeMethods.SetWindowsHookEx(7, mouseHook, IntPtr.Zero, UnsafeNativeMethods.GetCurrentThreadId());
				getMessageHook = new Devart.Common.UnsafeNativeMethods.Hook(GetMessageHookProc);
				getMessageHookHandle = UnsafeNativeMethods.SetWindowsHookEx(3, getMessageHook, IntPtr.Zero, UnsafeNativeMethods.GetCurrentThreadId());
				mouseMoveTimer.Tick += OnMouseMoveTimerTick;
				// Mouse moves are batched: the latest move within each 25 ms window is stored, and
				// one "MouseMove" is raised when the timer fires.
				mouseMoveTimer.Interval = 25;
			}
			else {
				callWndProcHookHandle?.Dispose();
				mouseHookHandle?.Dispose();
				getMessageHookHandle?.Dispose();
				mouseMoveTimer.Tick -= OnMouseMoveTimerTick;
				mouseMoveTimer.Dispose();
			}
			base.SetHooks(install);
		}
		private bool BelongsToEditor(IntPtr a, TextEditorEmitter c)
		{
			// Matches the editor itself or any of its ancestor windows recorded in ParentLevels.
			return a == c.Handle || c.ParentLevels.ContainsKey(a);
		}
		/// <summary>
		/// Walks up the GetParent chain, then numbers the ancestors from the top down; for editor E
		/// under P under top-level T, the list is [P, T], so T gets level 0 and P gets level 1.
		/// </summary>
		private void UpdateParentLevels(TextEditorEmitter a)
		{
			a.ParentLevels.Clear();
			List<IntPtr> c = new List<IntPtr>();
			IntPtr e = a.Handle;
			while (e != IntPtr.Zero) {
				e = UnsafeNativeMethods.GetParent(e);
				if (e != IntPtr.Zero) {
					c.Add(e);
				}
			}
			for (int f = c.Count - 1; f >= 0; f--) {
				IntPtr g = c[f];
				int i = c.Count - 1 - f;
				a.ParentLevels.Add(g, i);
			}
		}
		private void ProcessWindowMessage(NativeMethods.CWPSTRUCT a)
		{
			// Message 8 is WM_KILLFOCUS; focus leaving the editor or any ancestor raises
			// LostFocus. Messages 529 and 530 are WM_ENTERMENULOOP and WM_EXITMENULOOP.
			if (BelongsToEditor(a.hWnd, CurrentEditor) && a.message == 8) {
				CurrentEditor.IsMouseTracked = false;
				Raise(currentEmitter, "LostFocus");
			}
			if (a.message == 529) {
				Raise(currentEmitter, "EnterMenu");
				return;
			}
			if (a.message == 530) {
				Raise(currentEmitter, "ExitMenu");
			}
		}
		private int CallWndProcHookProc(int a, IntPtr c, IntPtr e)
		{
			InvokeSafely(() =>
			{
				if (a == 0) {
					NativeMethods.CWPSTRUCT message = (NativeMethods.CWPSTRUCT)System.Runtime.InteropServices.Marshal.PtrToStructure(e, typeof(NativeMethods.CWPSTRUCT));
					if (currentEmitter != null) {
						// Runs before focus tracking below, so LostFocus still reaches the emitter
						// that is about to be cleared.
						ProcessWindowMessage(message);
					}
					// WM_SETFOCUS on a registered editor makes it current; WM_KILLFOCUS on the
					// current editor clears it. The return only leaves the lambda, so the next
					// hook is still called.
					if (message.message == 7) {
						TextEditorEmitter editor;
						if (editors.TryGetValue(message.hWnd, out editor)) {
							UpdateParentLevels(editor);
							currentEmitter = editor;
							return;
						}
					}
					else if (message.message == 8 && currentEmitter != null && currentEmitter.Handle == message.hWnd) {
						currentEmitter = null;
					}
				}
			});
			return UnsafeNativeMethods.CallNextHookEx(callWndProcHookHandle, a, c, e);
		}
		private void TrackMouseLeave(HostHookBase.HostEventEmitter a)
		{
			NativeMethods.TRACKMOUSEEVENT c = new NativeMethods.TRACKMOUSEEVENT();
			// Flag 2 is TME_LEAVE, which asks Windows to post WM_MOUSELEAVE when the pointer
			// leaves the editor; the request is one-shot and must be renewed.
			c.dwFlags = 2u;
			c.hwndTrack = a.Handle;
			c.cbSize = System.Runtime.InteropServices.Marshal.SizeOf(c);
			UnsafeNativeMethods.TrackMouseEvent(ref c);
		}
		/// <summary>
		/// Converts a screen point to coordinates relative to the window rectangle, less one more
		/// pixel; point (110, 210) in a window at (100, 200) gives (9, 9).
		/// </summary>
		private void ToWindowCoordinates(NativeMethods.POINT a, IntPtr c, out int e, out int f)
		{
			NativeMethods.RECT g = new NativeMethods.RECT();
			UnsafeNativeMethods.GetWindowRect(c, ref g);
			e = a.x - g.left - 1;
			f = a.y - g.top - 1;
		}
		private MouseEventArgs CreateMouseMoveArgs(NativeMethods.MOUSEHOOKSTRUCTEX a)
		{
			MouseButtons f = Control.MouseButtons;
			int c, e;
			ToWindowCoordinates(a.mouseHookStruct.pt, a.mouseHookStruct.hwnd, out c, out e);
			return new MouseEventArgs(f, 0, c, e, 0);
		}
		/// <summary>
		/// Wheel coordinates stay in screen space, and the delta is the high word of mouseData.
		/// </summary>
		private MouseEventArgs CreateMouseWheelArgs(NativeMethods.MOUSEHOOKSTRUCTEX a)
		{
			MouseButtons g = Control.MouseButtons;
			int c = (int)a.mouseHookStruct.pt.x;
			int e = (int)a.mouseHookStruct.pt.y;
			int f = UnsafeNativeMethods.HiWord((int)a.mouseData);
			return new MouseEventArgs(g, 0, c, e, f);
		}
		private bool ProcessMouseMessage(long a, NativeMethods.MOUSEHOOKSTRUCTEX c)
		{
			// Message 522 is WM_MOUSEWHEEL and is raised wherever the pointer is, as long as an
			// editor has focus; button and move messages count only over the editor window itself.
			if (a == 522L) {
				return Raise<MouseEventArgs>(currentEmitter, CreateMouseWheelArgs(c), "MouseWheel");
			}
			if (c.mouseHookStruct.hwnd == currentEmitter.Handle) {
				// Messages 513 and 516 are WM_LBUTTONDOWN and WM_RBUTTONDOWN; 512 is WM_MOUSEMOVE,
				// which arms leave tracking once and is never reported as handled.
				if (a == 513L || a == 516L) {
					return Raise(currentEmitter, "MouseButtonDown");
				}
				if (a == 512L) {
					if (!CurrentEditor.IsMouseTracked) {
						TrackMouseLeave(currentEmitter);
						CurrentEditor.IsMouseTracked = true;
					}
					lastMouseData = c;
					if (!mouseMoveTimer.Enabled) {
						mouseMoveTimer.Start();
					}
				}
			}
			return false;
		}
		private void OnMouseMoveTimerTick(object a, System.EventArgs c)
		{
			// While a popup menu is open the timer keeps running, so the pending move is raised
			// only after the menu closes.
			if (((IPopupService)ServiceManager.CommandBars).PopupMenuVisible) {
				return;
			}
			mouseMoveTimer.Stop();
			if (currentEmitter != null) {
				Raise<MouseEventArgs>(currentEmitter, CreateMouseMoveArgs(lastMouseData), "MouseMove");
			}
		}
		private int MouseHookProc(int a, IntPtr c, IntPtr e)
		{
			bool handled = false;
			InvokeSafely(() =>
			{
				if (a == 0 && currentEmitter != null) {
					NativeMethods.MOUSEHOOKSTRUCTEX data = (NativeMethods.MOUSEHOOKSTRUCTEX)System.Runtime.InteropServices.Marshal.PtrToStructure(e, typeof(NativeMethods.MOUSEHOOKSTRUCTEX));
					handled = ProcessMouseMessage(c.ToInt64(), data);
				}
			});
			if (handled) {
				return 1;
			}
			return UnsafeNativeMethods.CallNextHookEx(mouseHookHandle, a, c, e);
		}
		private int GetMessageHookProc(int a, IntPtr c, IntPtr e)
		{
			InvokeSafely(() =>
			{
				if (a == 0 && currentEmitter != null) {
					NativeMethods.Message message = (NativeMethods.Message)System.Runtime.InteropServices.Marshal.PtrToStructure(e, typeof(NativeMethods.Message));
					// Message 675 is WM_MOUSELEAVE; the pending batched move is dropped and
					// tracking must be requested again on the next move.
					if (message.message == 675 && message.hwnd == currentEmitter.Handle) {
						CurrentEditor.IsMouseTracked = false;
						mouseMoveTimer.Stop();
						Raise(currentEmitter, "MouseLeave");
					}
				}
			});
			return UnsafeNativeMethods.CallNextHookEx(getMessageHookHandle, a, c, e);
		}
		public override void nqw(Devart.SytaTor.IZalbeLiaWindowHost a, Devart.SytaTor.ZalbeLia.IHostEventEmitter c)
		{
			IntPtr @intPtr = a.EditorHandle;
			TextEditorEmitter f = new TextEditorEmitter(@intPtr, c);
			// Dictionary.Add throws on a handle that is already registered. An editor that already
			// has focus becomes current here, since no WM_SETFOCUS will arrive for it.
			editors.Add(@intPtr, f);
			if (UnsafeNativeMethods.GetFocus() == @intPtr) {
				UpdateParentLevels(f);
				currentEmitter = f;
			}
			base.nqw(a, c);
		}

		/// <summary>
		/// Clears the current emitter first if it belongs to this editor, so no hook raises events
		/// to a detached editor; the hooks themselves stay installed.
		/// </summary>
		public override void pqH(Devart.SytaTor.IZalbeLiaWindowHost a)
		{
			if (currentEmitter != null && currentEmitter.Handle == a.EditorHandle) {
				currentEmitter = null;
			}
			editors.Remove(a.EditorHandle);
		}

		private class TextEditorEmitter : HostHookBase.HostEventEmitter
		{
			bool isMouseTracked;
			/// <summary>
			/// Maps each ancestor window handle to its depth from the top-level window, as filled
			/// by UpdateParentLevels.
			/// </summary>
			System.Collections.Generic.Dictionary<IntPtr, int> parentLevels;
			public TextEditorEmitter(IntPtr a, Devart.SytaTor.ZalbeLia.IHostEventEmitter c) : base(a, c)
			{
				ParentLevels = new System.Collections.Generic.Dictionary<IntPtr, int>();
			}
			public bool IsMouseTracked {
				get => isMouseTracked;
				set => isMouseTracked = value;
			}
			public System.Collections.Generic.Dictionary<IntPtr, int> ParentLevels {
				get => parentLevels;
				set => parentLevels = value;
			}
		}
	}
}
