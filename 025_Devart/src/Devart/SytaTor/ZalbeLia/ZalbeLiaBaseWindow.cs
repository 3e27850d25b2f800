/*
 * Base for popup windows created as child windows that do not activate. ShowWindow places them at
 * a given point, and they re-style whenever the shell's visual style changes. ShowWindow and
 * HideWindow maintain needShowWindow. The message hook hides any window that is visible after a
 * position change without ShowWindow having requested it. Subclasses can intercept messages
 * through WndProcInternal.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Environment;
using Devart.Common;

namespace Devart.SytaTor.ZalbeLia {
	internal abstract class ZalbeLiaBaseWindow : Form, ILayoutWindow {
		private const int WM_WINDOWPOSCHANGED = 0x0047;
		private const int WM_CHANGEUISTATE = 0x0127;
		private const int WS_CHILD = 0x40000000;
		private const int WS_EX_NOACTIVATE = 0x08000000;

		/// <summary>
		/// True only between ShowWindow and HideWindow. While it is false, a visible window is
		/// hidden on its next position change.
		/// </summary>
		private bool needShowWindow;

		/// <summary>
		/// Replaces the whole style with WS_CHILD. It also clears the app-window bit and adds
		/// no-activate, so showing or clicking the popup does not activate it.
		/// </summary>
		protected override CreateParams CreateParams {
			get {
				CreateParams cp = base.CreateParams;
				cp.Style = WS_CHILD;
				cp.ExStyle &= ~(int)ExtendedWindowStyle.WS_EX_APPWINDOW;
				cp.ExStyle |= WS_EX_NOACTIVATE;
				cp.X = Location.X;
				cp.Y = Location.Y;
				return cp;
			}
		}

		/// <summary>
		/// WM_CHANGEUISTATE is answered with 1 and reaches neither WndProcInternal nor the base.
		/// Other messages reach the base only when WndProcInternal returns false.
		/// </summary>
		protected sealed override void WndProc(ref Message m) {
			if(m.Msg == WM_CHANGEUISTATE) {
				m.Result = new IntPtr(1);
			} else if(!WndProcInternal(ref m)) {
				base.WndProc(ref m);
			}
		}

		protected virtual bool WndProcInternal(ref Message m) {
			if(m.Msg == WM_WINDOWPOSCHANGED) {
				// Visibility is checked through both the Visible property and the native window
				// state.
				if(!needShowWindow && (Visible || UnsafeNativeMethods.IsWindowVisible(Handle) != 0)) {
					HideWindow();
				}
			}

			return false;
		}

		/// <summary>
		/// Applies the style once on load, passing null if no service exists. It then subscribes
		/// for later changes, and Dispose unsubscribes.
		/// </summary>
		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);

			IVisualStyleService visualStyle = ServiceManager.TryGetService<IVisualStyleService>();
			SetupVisualStyle(visualStyle);

			if(visualStyle != null) {
				visualStyle.StyleChanged += new EventHandler(VisualStyleChanged);
			}
		}

		private void VisualStyleChanged(object sender, EventArgs e) {
			SetupVisualStyle(ServiceManager.VisualStyle);
		}

		protected virtual void SetupVisualStyle(IVisualStyleService visualStyle) {
		}

		#region ILayoutWindow Members
		event EventHandler ILayoutWindow.Shown {
			add {
				Shown += value;
			}
			remove {
				Shown -= value;
			}
		}

		event EventHandler ILayoutWindow.Resize {
			add {
				Resize += value;
			}
			remove {
				Resize -= value;
			}
		}

		bool ILayoutWindow.Visible {
			get { return Visible; }
		}

		bool ILayoutWindow.TopMost {
			get {
				return TopMost;
			}
			set {
				TopMost = value;
			}
		}

		Point ILayoutWindow.Location {
			get {
				return Location;
			}
			set {
				Location = value;
			}
		}

		Size ILayoutWindow.Size {
			get {
				return Size;
			}
			set {
				Size = value;
			}
		}
		#endregion ILayoutWindow Members

		public WindowShowMode ShowMode {
			get;
			set;
		}

		public virtual int HorizontalOffset {
			get { return 0; }
		}

		/// <summary>
		/// An already visible window is only moved. needShowWindow is set before Show, so position
		/// changes while showing do not hide the window.
		/// </summary>
		public void ShowWindow(IWin32Window owner, Point location) {
			Tracer.WriteInfoLine("call Window.ShowWindow(...) IsVisible={0}, {1}", Visible, this.GetHashCode());

			Location = location;

			if(!Visible) {
				needShowWindow = true;
				Show(owner);
			}
		}

		public void HideWindow() {
			Hide();
			needShowWindow = false;
		}

		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);

			IVisualStyleService visualStyle = ServiceManager.TryGetService<IVisualStyleService>();
			if(visualStyle != null) {
				visualStyle.StyleChanged -= new EventHandler(VisualStyleChanged);
			}
		}
	}
}
