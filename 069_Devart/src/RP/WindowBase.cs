/*
 * Serves as the shared base for shell windows: the constructor takes the window service and gets
 * the document and dock managers from it, which subclasses reach through protected properties.
 * Show and ShowNoActivate run InternalShow through the shell's synchronizing invoker, and
 * overrides must call the base InternalShow so Shown is raised. Close raises Closed only when
 * OnClosing returns true.
 */
using System;
using System.Collections.Generic;
using Devart.Shell;
using Devart.Common;

namespace RP
{
	internal abstract class WindowBase : Devart.Shell.IWindow, IDisposable, Devart.Shell.IUIContextProvider
	{
		private string caption;

		public WindowBase(IShellWindowService windows)
		{
			Windows = windows;
			DocumentManager = windows.BDI();
			DockManager = windows.iDe();
		}

		public event EventHandler Shown;

		public event EventHandler Closed;

		public event EventHandler CaptionChanged;

		protected bool IsDisposed { get; private set; }

		protected WindowDockManager DockManager { get; private set; }

		protected DevExpress.XtraBars.Docking2010.DocumentManager DocumentManager { get; private set; }

		public virtual bool Close()
		{
			bool flag = this.OnClosing();
			if (flag)
			{
				this.OnClosed();
			}
			return flag;
		}

		public virtual void Dispose()
		{
			Windows = null;

			this.DocumentManager = null;
			this.DockManager = null;

			// Subclasses read IsDisposed after disposal, when Windows and both managers are
			// already null.
			this.IsDisposed = true;
		}

		public abstract bool Visible { get; set; }

		public void Show()
		{
			Devart.Shell.ServiceManager.SyncInvoke.InvokeIfRequired(delegate () 
			{ 
				InternalShow(); 
			}, true);
		}

		public void ShowNoActivate()
		{
			Windows.bDa();
			try
			{
				Devart.Shell.ServiceManager.SyncInvoke.InvokeIfRequired(
						() =>
						{
							// Records the focused handle before showing so focus returns there
							// afterwards; a zero handle is not restored.
							var hwnd = UnsafeNativeMethods.GetFocus();
							InternalShow();
							if (!hwnd.Equals(IntPtr.Zero))
								UnsafeNativeMethods.SetFocus(hwnd);
						}
				, true);
			}
			finally
			{
				// Sits in finally so it pairs with bDa even when showing throws.
				Windows.VDs();
			}
		}

		protected virtual bool OnClosing()
		{
			return true;
		}

		protected virtual void OnClosed()
		{
			this.Closed?.Invoke(this, EventArgs.Empty);
		}

		protected virtual void InternalShow()
		{
			this.Shown?.Invoke(this, EventArgs.Empty);
		}

		public virtual string Caption
		{
			get
			{
				return this.caption;
			}
			set
			{
				this.caption = value;
				this.CaptionChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public Devart.Shell.IHelpContext HelpContext { get; set; }

		public abstract IEnumerable<string> Contexts { get; }

		protected IShellWindowService Windows
		{
			private set;
			get;
		}
	}
}
