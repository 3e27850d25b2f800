/*
 * Raises the same named host events from WPF element and window events instead of native hooks.
 * Each registered host pairs a FrameworkElement with its window or the application's main window.
 * l9Fy subscribes to the element's focus and mouse events and to the window's move and size
 * events, and u9Fd removes those handlers. Keyboard focus decides which host n9ba holds, and a
 * newly registered host becomes active when none is. Moves and wheel turns are converted to
 * WinForms MouseEventArgs in device pixels for G9bF, while the other events pass only a name to
 * W9bA.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;

namespace FoDi
{
	using MouseEventArgs = System.Windows.Forms.MouseEventArgs;
	using MouseButtons = System.Windows.Forms.MouseButtons;
	using Control = System.Windows.Forms.Control;

	/// <summary>
	/// WPF messages provider
	/// </summary>
	internal class WpfMessagesProvider : r9bZ
	{
		/// <summary>
		/// ToString gives the multi-line description that appears in the duplicate-registration
		/// error.
		/// </summary>
		private class WpfHost : L9bX
		{
			private FrameworkElement hostElement;
			private Window window;

			public WpfHost(IntPtr handle, IHostManager hostManager, FrameworkElement element, Window window)
				: base(handle, hostManager)
			{
				this.SetElement(element);
				this.SetWindow(window);
			}

			public FrameworkElement GetElement()
			{
				return this.hostElement;
			}

			private void SetElement(FrameworkElement value)
			{
				this.hostElement = value;
			}

			public Window GetWindow()
			{
				return this.window;
			}

			private void SetWindow(Window value)
			{
				this.window = value;
			}

			public override String ToString()
			{
				return String.Format(@"
Moniker:      {0},
Element Name: {1},
Element Hash: {2},
Window Title: {3},
Host Handle:  {4}
",
					this.GetMoniker(),
					this.GetElement().Name,
					this.GetElement().GetHashCode(),
					this.GetWindow()?.Title,
					this.a9b7()
					);
			}

			/// <summary>
			/// Falls back step by step. It returns the document moniker when the manager is a
			/// HostManager whose Environment is an IDocument. Otherwise it returns the full type
			/// name of that Environment, or of the manager when it is not a HostManager.
			/// </summary>
			private String GetMoniker()
			{
				HostManager hostManager = this.b9bW() as HostManager;

				if (hostManager == null)
				{
					return this.b9bW().GetType().FullName;
				}

				IDocument document = hostManager.Environment as IDocument;

				if (document == null)
				{
					return hostManager.Environment.GetType().FullName;
				}

				return document.Moniker;
			}
		}

		/// <summary>
		/// Keyed by element rather than handle, so one element can be registered only once.
		/// </summary>
		private Dictionary<FrameworkElement, WpfHost> hosts = new Dictionary<FrameworkElement, WpfHost>();

		private WpfHost GetActiveHost()
		{
			return this.n9ba as WpfHost;
		}

		public WpfMessagesProvider()
		{
			this.W9bP();
		}

		/// <summary>
		/// Uses the main window when the element is not inside a window; the result can still be
		/// null, which the subscription code checks.
		/// </summary>
		private Window GetHostWindow(FrameworkElement element)
		{
			return Window.GetWindow(element) ?? Application.Current.MainWindow;
		}

		/// <summary>
		/// The position is taken relative to the parent of the active host element, not the
		/// element, and scaled to device pixels. Delta is set only for wheel events. Callers check
		/// for an active host first.
		/// </summary>
		private MouseEventArgs ConvertMouseEventArgs(System.Windows.Input.MouseEventArgs e)
		{
			MouseButtons buttons = Control.MouseButtons;
			Point position = this.GetDevicePosition(e, (IInputElement)this.GetActiveHost().GetElement().Parent);
			int x = (int)position.X;
			int y = (int)position.Y;
			int delta = 0;

			System.Windows.Input.MouseWheelEventArgs wheelArgs = e as System.Windows.Input.MouseWheelEventArgs;

			if (wheelArgs != null)
			{
				delta = wheelArgs.Delta;
			}

			return new MouseEventArgs(buttons, 0, x, y, delta);
		}

		/// <summary>
		/// Multiplies WPF units by the device transform. For example, at 144 DPI M11 is 1.5, so X
		/// 100 becomes 150. Without a presentation source, the units are returned unscaled.
		/// </summary>
		private Point GetDevicePosition(System.Windows.Input.MouseEventArgs e, IInputElement relativeTo)
		{
			Point position = e.GetPosition(relativeTo);
			PresentationSource source = PresentationSource.FromVisual((Visual)relativeTo);

			if (source != null)
			{
				position.X = position.X * source.CompositionTarget.TransformToDevice.M11;
				position.Y = position.Y * source.CompositionTarget.TransformToDevice.M22;
			}
			return position;
		}

		/// <summary>
		/// Removal mirrors addition handler for handler, which works because delegate removal
		/// matches by target and method; window events are skipped when the host has no window.
		/// </summary>
		private void SubscribeHostEvents(WpfHost host, bool subscribe)
		{
			if (subscribe)
			{
				host.GetElement().GotKeyboardFocus += new KeyboardFocusChangedEventHandler(this.OnGotKeyboardFocus);
				host.GetElement().LostKeyboardFocus += new KeyboardFocusChangedEventHandler(this.OnLostKeyboardFocus);
				host.GetElement().MouseLeave += new System.Windows.Input.MouseEventHandler(this.OnMouseLeave);
				host.GetElement().PreviewMouseMove += new System.Windows.Input.MouseEventHandler(this.OnPreviewMouseMove);
				host.GetElement().PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(this.OnPreviewMouseDown);
				host.GetElement().PreviewMouseWheel += new System.Windows.Input.MouseWheelEventHandler(this.OnPreviewMouseWheel);
				if (host.GetWindow() != null)
				{
					host.GetWindow().LocationChanged += new EventHandler(this.OnWindowLocationChanged);
					host.GetWindow().SizeChanged += new SizeChangedEventHandler(this.OnWindowSizeChanged);
				}
			}
			else
			{
				host.GetElement().GotKeyboardFocus -= new KeyboardFocusChangedEventHandler(this.OnGotKeyboardFocus);
				host.GetElement().LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(this.OnLostKeyboardFocus);
				host.GetElement().PreviewMouseMove -= new System.Windows.Input.MouseEventHandler(this.OnPreviewMouseMove);
				host.GetElement().MouseLeave -= new System.Windows.Input.MouseEventHandler(this.OnMouseLeave);
				host.GetElement().PreviewMouseDown -= new System.Windows.Input.MouseButtonEventHandler(this.OnPreviewMouseDown);
				host.GetElement().PreviewMouseWheel -= new System.Windows.Input.MouseWheelEventHandler(this.OnPreviewMouseWheel);
				if (host.GetWindow() != null)
				{
					host.GetWindow().LocationChanged -= new EventHandler(this.OnWindowLocationChanged);
					host.GetWindow().SizeChanged -= new SizeChangedEventHandler(this.OnWindowSizeChanged);
				}
			}
		}

		/// <summary>
		/// sender is the element the handler was attached to, so focus entering any descendant
		/// activates that host.
		/// </summary>
		private void OnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			WpfHost host;

			if (sender is FrameworkElement)
			{
				FrameworkElement element = (FrameworkElement)sender;

				if (this.hosts.TryGetValue(element, out host))
				{
					this.n9ba = host;
				}
			}
		}

		/// <summary>
		/// Raises LostFocus for whichever host is active, then clears n9ba. Because the event
		/// bubbles, focus moving between two descendants raises LostFocus and then reactivates the
		/// host through OnGotKeyboardFocus.
		/// </summary>
		private void OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			this.O9bC(() =>
			{
				if (this.n9ba != null)
				{
					this.W9bA(this.n9ba, "LostFocus");
					this.n9ba = null;
				}
			});
		}

		private void OnPreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
		{
			// The check comes first because ConvertMouseEventArgs reads the active host's element;
			// unlike the hook provider, every move is reported with no timer.
			if (this.GetActiveHost() == null)
			{
				return;
			}

			this.O9bC(() =>
			{
				MouseEventArgs args = this.ConvertMouseEventArgs(e);
				this.G9bF<MouseEventArgs>(this.n9ba, args, "MouseMove");
			});
		}

		/// <summary>
		/// Reports to the active host, which need not be the sender.
		/// </summary>
		private void OnMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
		{
			this.O9bC(() =>
			{
				if (this.n9ba != null)
				{
					this.W9bA(this.n9ba, "MouseLeave");
				}
			});
		}

		private void OnPreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			this.O9bC(() =>
			{
				if (this.n9ba != null)
				{
					this.W9bA(this.n9ba, "MouseButtonDown");
				}
			});
		}

		/// <summary>
		/// Handled is set from G9bF's result, so a consumed wheel turn marks the preview event
		/// handled before it reaches the element.
		/// </summary>
		private void OnPreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
		{
			if (this.GetActiveHost() == null)
			{
				return;
			}

			this.O9bC(() =>
			{
				MouseEventArgs args = this.ConvertMouseEventArgs(e);
				e.Handled = this.G9bF<MouseEventArgs>(this.n9ba, args, "MouseWheel");
			});
		}

		/// <summary>
		/// Size and location changes both raise PositionChanging for the active host, whichever
		/// window sent them.
		/// </summary>
		private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
		{
			this.O9bC(() =>
			{
				if (this.n9ba != null)
				{
					this.W9bA(this.n9ba, "PositionChanging");
				}
			});
		}

		private void OnWindowLocationChanged(object sender, EventArgs e)
		{
			this.O9bC(() =>
			{
				if (this.n9ba != null)
				{
					this.W9bA(this.n9ba, "PositionChanging");
				}
			});
		}

		/// <summary>
		/// A second registration of the same element is rethrown with the new host's description
		/// first. Subscription happens only after a successful Add, so a rejected duplicate leaves
		/// no handlers.
		/// </summary>
		public override void l9Fy(IHostManager hostManager)
		{
			FrameworkElement element = (hostManager.Host as Devart.SytaTor.IWpfHost).HostElement;

			Window window = this.GetHostWindow(element);
			WpfHost host = new WpfHost(hostManager.Host.Handle, hostManager, element, window);

			try
			{
				this.hosts.Add(element, host);
			}
			catch (ArgumentException exception)
			{
				throw new ArgumentException(String.Format("Host {0} has been already registered {1}", host, this.hosts[element]), exception);
			}

			// A new host becomes active only when none is; otherwise the current one stays until
			// focus changes.
			this.n9ba = this.n9ba ?? host;

			this.SubscribeHostEvents(host, true);
		}

		/// <summary>
		/// Null or unregistered elements are ignored. The window is looked up again only to choose
		/// between the two trace formats.
		/// </summary>
		public override void u9Fd(IHostManager hostManager)
		{
			FrameworkElement element = (hostManager.Host as Devart.SytaTor.IWpfHost).HostElement;
			WpfHost host;

			if (element != null && this.hosts.TryGetValue(element, out host))
			{
				this.SubscribeHostEvents(host, false);
				this.hosts.Remove(element);

				if (this.n9ba != null)
				{
					if (this.n9ba.b9bW() == hostManager)
					{
						this.n9ba = null;
					}
				}
				Window window = this.GetHostWindow(element);
				IntPtr handle = hostManager.Host.Handle;

				if (window != null)
				{
					Devart.Shell.Common.Tracer.WriteInfoLine("WpfMessagesProvider.RemoveHost: handle - {0}, wnd name - {1}, title - {2}, element name - {3}, host hash - {4}, control hash - {5}", handle, window.Name, window.Title, element.Name, hostManager.Host.GetHashCode(), element.GetHashCode());
				}
				else
				{
					Devart.Shell.Common.Tracer.WriteInfoLine("WpfMessagesProvider.RemoveHost: handle - {0}, element name - {1}, host hash - {2}, control hash - {3}, window - NULL", handle, element.Name, hostManager.Host.GetHashCode(), element.GetHashCode());
				}
			}
		}
	}
}
