/*
 * Base for popup windows placed by layout code. ShowWindow positions the window, shows it with an
 * owner and sets hideInternal. While hideInternal is false, a WM_WINDOWPOSCHANGED on a visible
 * window makes it hide itself, so only ShowWindow can keep it on screen. WndProc answers
 * WM_CHANGEUISTATE itself and discards exceptions from message handling. The window follows visual
 * style changes from load until dispose.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
	internal abstract class ZalbeLiaWindowBase : System.Windows.Forms.Form, ILayoutWindow
	{
		#region Fields
		
		private const int WM_CHANGEUISTATE = 0x0127;
		private const int WM_WINDOWPOSCHANGED = 0x0047;

		private bool hideInternal;
		/// <summary>
		/// Created on first access to Value; ShowWindow touches it only in UI autotest mode.
		/// </summary>
		private readonly Lazy<ZalbeLiaWindowAccessibleObject> windowAccessibleObject;
		private readonly IIocContainer iocContainer;

		#endregion Fields

		#region Initialization.

		protected ZalbeLiaWindowBase(IIocContainer iocContainer)
        {
			this.iocContainer = iocContainer;
			this.windowAccessibleObject = new Lazy<ZalbeLiaWindowAccessibleObject>(CreateNewWindowAccessibleObject);
		}

		/// <summary>
		/// Also checks the native window, so a window that Windows shows but WinForms has not
		/// marked Visible still counts as shown.
		/// </summary>
		public bool VisibleWindow =>
			Visible || (IsHandleCreated && Devart.Common.UnsafeNativeMethods.IsWindowVisible(Handle) != 0);

		#endregion Initialization.

		#region Properties

		protected IIocContainer IOCContainer { get { return iocContainer; } }


		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams @params = base.CreateParams;
				// Plain assignment replaces every style bit inherited from the base rather than
				// adding one.
				@params.Style = unchecked(1 << 30);
				@params.ExStyle = (int)(@params.ExStyle & ~0x00040000L);
				@params.ExStyle = (int)(@params.ExStyle | 0x08000000);
				// Uses the current Location as the initial native position.
				@params.X = Location.X;
				@params.Y = Location.Y;
				return @params;
			}
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Called every message.
		/// </summary>
		/// <param name="message">MSG</param>
		protected sealed override void WndProc(ref System.Windows.Forms.Message message)
		{
			try
			{
				if (message.Msg == WM_CHANGEUISTATE)
				{
					// Returns 1 and skips base processing for this message.
					message.Result = new IntPtr(1);
				}
				else if (!WndProcInternal(ref message))
				{
					base.WndProc(ref message);
				}
			}
			catch (Exception)
			{
				// ignore exceptions
			}
		}

		// called from base WndProc method, should't call 'base.WndProc' method
		protected virtual bool WndProcInternal(ref System.Windows.Forms.Message message)
		{
			if (message.Msg == WM_WINDOWPOSCHANGED && !hideInternal && VisibleWindow)
			{
				HideWindow();
			}
			// Returning false lets WndProc also run base.WndProc; overrides return true only to
			// suppress that.
			return false;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			var visualStyleService = ServiceManager.TryGetService<IVisualStyleService>();
			// Called even when the service is missing, so overrides must accept null.
			this.SetupVisualStyle(visualStyleService);

			if (visualStyleService != null)
				visualStyleService.StyleChanged += this.OnStyleChanged;
		}

		private void OnStyleChanged(object sender, EventArgs e)
		{
			// Reads the style from ServiceManager rather than from the sender.
			SetupVisualStyle(ServiceManager.VisualStyle);
		}

		protected virtual void SetupVisualStyle(IVisualStyleService styles)
        {
        }

		protected virtual ZalbeLiaWindowAccessibleObject CreateZalbeLiaWindowAccessibleObject()
		{
			return new ZalbeLiaWindowAccessibleObject(this);
		}

		#endregion Methods

		#region ILayoutWindow Members

		public WindowShowMode ShowMode { get; set; }

		public virtual int HorizontalOffset => 0;

		private ZalbeLiaWindowAccessibleObject CreateNewWindowAccessibleObject()
		{
			return this.CreateZalbeLiaWindowAccessibleObject();
		}

		public void ShowWindow(System.Windows.Forms.IWin32Window owner, Point location)
		{
			Tracer.WriteInfoLine("call Window.ShowWindow(...) IsVisible={0}, {1}", Visible, GetHashCode());
			// Location is updated even when the window is already visible, moving it.
			Location = location;

			if (!Visible)
			{
				// Set before Show so the position-change messages Show raises do not immediately
				// hide the window.
				hideInternal = true;

				if (AccessibilitySettings.IsInUIAutotestMode())
				{
					// Reading Value forces the lazy accessible object to be created before
					// showing.
					var obj = windowAccessibleObject.Value;
				}
				Show(owner);
				BringToFront();
			}
		}

		public void HideWindow()
		{
			Hide();
			// Cleared only after Hide, so the position change raised by hiding does not call
			// HideWindow again.
			hideInternal = false;			
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			// Unsubscribes from the service fetched now, which matches the OnLoad subscription
			// only if the service is unchanged.
			var visualStyleService = ServiceManager.TryGetService<IVisualStyleService>();
			if (visualStyleService != null)
				visualStyleService.StyleChanged -= this.OnStyleChanged;
		}

		/// <summary>
		/// The explicit ILayoutWindow members forward straight to the Form's own events and
		/// properties.
		/// </summary>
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

		bool ILayoutWindow.Visible => Visible;

		bool ILayoutWindow.TopMost
		{
			get => TopMost;
			set => TopMost = value;
		}

		Point ILayoutWindow.Location
		{
			get => Location;
			set => Location = value;
		}

		Size ILayoutWindow.Size
		{
			get => Size;
			set => Size = value;
		}
		#endregion
	}
}
