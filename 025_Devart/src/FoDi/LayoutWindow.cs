/*
 * Base form for popup windows created as non-activating child windows and exposed through
 * ILayoutWindow by forwarding members to the Form. ShowWindow sets a flag before showing; a
 * position change while visible without that flag hides the window again. It also follows the
 * visual style service, applying the style on load and on each style change until disposed.
 */
using System;
using System.Windows.Forms;
using Devart.Common;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.Common;

namespace FoDi
{
	internal abstract class LayoutWindow : Form, ILayoutWindow
	{
		event EventHandler ILayoutWindow.Shown
		{
			add
			{
				this.Shown += value;
			}
			remove
			{
				this.Shown -= value;
			}
		}

		event EventHandler ILayoutWindow.Resize
		{
			add
			{
				this.Resize += value;
			}
			remove
			{
				this.Resize -= value;
			}
		}

		bool ILayoutWindow.Visible
		{
			get
			{
				return Visible;
			}
		}

		bool ILayoutWindow.TopMost
		{
			get
			{
				return TopMost;
			}
			set
			{
				TopMost = value;
			}
		}

		System.Drawing.Point ILayoutWindow.Location
		{
			get
			{
				return Location;
			}
			set
			{
				Location = value;
			}
		}

		System.Drawing.Size ILayoutWindow.Size
		{
			get
			{
				return Size;
			}
			set
			{
				Size = value;
			}
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				// Assigning rather than OR-ing replaces every default form style with the child
				// style alone.
				cp.Style = 0x40000000;//WS_CHILD;
				cp.ExStyle &= ~0x00040000;//-WS_EX_APPWINDOW;
				cp.ExStyle |= 0x08000000;//WS_EX_NOACTIVATE;
				// The initial native position comes from the current Location.
				cp.X = Location.X;
				cp.Y = Location.Y;
				return cp;
			}
		}

		protected sealed override void WndProc(ref Message m)
		{
			const int WM_CHANGEUISTATE = 0x0127;

			// The UI-state change message is answered with 1 and never reaches base.WndProc.
			if (m.Msg == WM_CHANGEUISTATE)
			{
				m.Result = (IntPtr)1;
				return;
			}

			// Derived classes return true from WndProcInternal to consume a message and skip
			// default handling.
			if (!this.WndProcInternal(ref m))
				base.WndProc(ref m);
		}

		protected virtual bool WndProcInternal(ref Message m)
		{
			const int WM_WINDOWPOSCHANGED = 0x0047;
			// A window made visible by any path other than ShowWindow is hidden again on its next
			// position change.
			if(m.Msg == WM_WINDOWPOSCHANGED && !m_setVisible && this.IsVisible)
			{
				this.HideWindow();
			}
			return false;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			IVisualStyleService visualStyleService = ServiceManager.TryGetService<IVisualStyleService>();
			SetupVisualStyle(visualStyleService);
			if (visualStyleService != null)
				visualStyleService.StyleChanged += StyleChanged;
		}

		private void StyleChanged(object sender, EventArgs e)
		{
			// Reads the style from ServiceManager rather than from the sender.
			SetupVisualStyle(ServiceManager.VisualStyle);
		}

		protected virtual void SetupVisualStyle(IVisualStyleService visualStyleService)
		{
		}

		#region Properties

		public bool IsVisible
		{
			get
			{
				// Also checks the native window state when a handle exists.
				return this.Visible || (this.IsHandleCreated && UnsafeNativeMethods.IsWindowVisible(this.Handle));
			}
		}

		public WindowShowMode ShowMode { get; set; }

		public virtual int HorizontalOffset { get { return 0; } }

		#endregion
		
		public void ShowWindow(System.Windows.Forms.IWin32Window owner,System.Drawing.Point location)
		{
			Tracer.WriteInfoLine("call Window.ShowWindow(...) IsVisible={0}, {1}", Visible, GetHashCode());
			this.Location = location;
			// For an already visible window only Location changes; Show is skipped.
			if(!this.Visible)
			{
				// Set before Show, so the position-change message raised while showing does not
				// hide the window.
				m_setVisible = true;
				this.Show(owner);
			}
		}

		public void HideWindow()
		{
			this.Hide();
			m_setVisible = false;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			// Unsubscribes through the same service lookup used in OnLoad, so the service no
			// longer references this form.
			IVisualStyleService visualStyleService = ServiceManager.TryGetService<IVisualStyleService>();
			if(visualStyleService != null)
				visualStyleService.StyleChanged -= StyleChanged;
		}

		#region Fields

		bool m_setVisible;

		#endregion
	}
}
