/*
 * Connects WPF elements to the FjY host-message base by turning the WPF focus, mouse, size and
 * window-location events of each registered element into named notifications. Fd3 registers an
 * element by wrapping it in a WpfHost, which is stored in the hosts dictionary and subscribed to
 * events, and Qdg undoes both steps. Receiving keyboard focus makes that host the current one in
 * base.cBV, and the handlers then send every later notification to that host through GB9 until
 * focus is lost. Mouse data is rebuilt as Windows Forms MouseEventArgs in device pixels.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell.Utils;
using WindowsMouseEventArgs = System.Windows.Forms.MouseEventArgs;

namespace yj
{
	internal class QjG : FjY
	{
		/// <summary>
		/// Pairs the Qv3 handle and manager with the WPF element and its window. Handlers use the
		/// element to convert coordinates, and Subscribe uses the window to attach window events.
		/// </summary>
		private class WpfHost : Qv3
		{
			private FrameworkElement element;

			private Window window;

			public WpfHost(IntPtr handle, IHostManager manager, FrameworkElement hostElement, Window hostWindow)
				: base(handle, manager)
			{
				SetElement(hostElement);
				SetWindow(hostWindow);
			}

			public FrameworkElement GetElement()
			{
				return element;
			}

			private void SetElement(FrameworkElement value)
			{
				element = value;
			}

			public Window GetWindow()
			{
				return window;
			}

			private void SetWindow(Window value)
			{
				window = value;
			}
		}

		/// <summary>
		/// Keyed by the hosted element, so each element has at most one host. Focus handling looks
		/// the sender up here.
		/// </summary>
		private Dictionary<FrameworkElement, WpfHost> hosts = new Dictionary<FrameworkElement, WpfHost>();

		public QjG()
		{
			lH6();
		}

		/// <summary>
		/// Null when no host is current or cBV holds a host of a different type.
		/// </summary>
		private WpfHost CurrentHost()
		{
			return base.cBV as WpfHost;
		}

		private Window FindHostWindow(FrameworkElement element)
		{
			// Falls back to the main window while the element is not yet inside a window. The
			// result can still be null, and Subscribe allows for that.
			return Window.GetWindow(element) ?? Application.Current.MainWindow;
		}

		private WindowsMouseEventArgs ToFormsMouseEventArgs(MouseEventArgs e)
		{
			// The button state comes from the global Forms mouse state rather than from the WPF
			// event, and the click count is always 0.
			System.Windows.Forms.MouseButtons buttons = System.Windows.Forms.Control.MouseButtons;
			Point position = GetDevicePosition(e, (IInputElement)CurrentHost().GetElement().Parent);
			int delta = 0;
			MouseWheelEventArgs mouseWheelEventArgs = e as MouseWheelEventArgs;
			if (mouseWheelEventArgs != null)
			{
				delta = mouseWheelEventArgs.Delta;
			}
			// Coordinates are truncated to whole pixels, and the delta stays 0 for events other
			// than wheel events.
			return new WindowsMouseEventArgs(buttons, 0, (int)position.X, (int)position.Y, delta);
		}

		private Point GetDevicePosition(MouseEventArgs e, IInputElement relativeTo)
		{
			Point position = e.GetPosition(relativeTo);
			// WPF reports positions in device-independent units. At 144 DPI, M11 is 1.5, so an X
			// of 100 becomes 150. If the element has no PresentationSource, the position is
			// returned unscaled.
			PresentationSource source = PresentationSource.FromVisual((Visual)relativeTo);
			if (source != null)
			{
				position.X *= source.CompositionTarget.TransformToDevice.M11;
				position.Y *= source.CompositionTarget.TransformToDevice.M22;
			}
			return position;
		}

		/// <summary>
		/// The attach and detach branches must name the same handlers, or removal would leave the
		/// element holding references to this provider. OnSizeChanged serves both the element's and
		/// the window's SizeChanged events.
		/// </summary>
		private void Subscribe(WpfHost host, bool subscribe)
		{
			if (subscribe)
			{
				host.GetElement().GotKeyboardFocus += OnGotKeyboardFocus;
				host.GetElement().LostKeyboardFocus += OnLostKeyboardFocus;
				host.GetElement().MouseLeave += OnMouseLeave;
				host.GetElement().PreviewMouseMove += OnPreviewMouseMove;
				host.GetElement().PreviewMouseDown += OnPreviewMouseDown;
				host.GetElement().PreviewMouseWheel += OnPreviewMouseWheel;
				host.GetElement().SizeChanged += OnSizeChanged;
				if (host.GetWindow() != null)
				{
					host.GetWindow().LocationChanged += OnLocationChanged;
					host.GetWindow().SizeChanged += OnSizeChanged;
				}
				return;
			}
			host.GetElement().GotKeyboardFocus -= OnGotKeyboardFocus;
			host.GetElement().LostKeyboardFocus -= OnLostKeyboardFocus;
			host.GetElement().PreviewMouseMove -= OnPreviewMouseMove;
			host.GetElement().MouseLeave -= OnMouseLeave;
			host.GetElement().PreviewMouseDown -= OnPreviewMouseDown;
			host.GetElement().PreviewMouseWheel -= OnPreviewMouseWheel;
			host.GetElement().SizeChanged -= OnSizeChanged;
			if (host.GetWindow() != null)
			{
				host.GetWindow().LocationChanged -= OnLocationChanged;
				host.GetWindow().SizeChanged -= OnSizeChanged;
			}
		}

		private void OnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			WpfHost result;
			FrameworkElement element = sender as FrameworkElement;
			// Focus on an element that is not registered leaves the current host unchanged.
			if (element != null && hosts.TryGetValue(element, out result))
			{
				base.cBV = result;
			}
		}

		private void OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			GB9(RaiseLostFocus);
		}

		private void OnPreviewMouseMove(object sender, MouseEventArgs e)
		{
			if (CurrentHost() != null)
			{
				GB9(delegate
				{
					// The host is checked again inside the delegate, so a host cleared before the
					// delegate runs is not used.
					if (CurrentHost() == null)
					{
						return;
					}
					WindowsMouseEventArgs args = ToFormsMouseEventArgs(e);
					gBl(base.cBV, args, "MouseMove");
				});
			}
		}

		private void OnMouseLeave(object sender, MouseEventArgs e)
		{
			GB9(RaiseMouseLeave);
		}

		private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			GB9(RaiseMouseButtonDown);
		}

		private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			if (CurrentHost() != null)
			{
				GB9(delegate
				{
					WindowsMouseEventArgs args = ToFormsMouseEventArgs(e);
					// The WPF wheel event stops routing when gBl reports that it handled the
					// message.
					e.Handled = gBl(base.cBV, args, "MouseWheel");
				});
			}
		}

		private void OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			GB9(RaiseSizeChanged);
		}

		private void OnLocationChanged(object sender, EventArgs e)
		{
			GB9(RaiseLocationChanged);
		}

		/// <summary>
		/// Throws if the host control is not a FrameworkElement, and the cast below fails if the
		/// host is not an IWin32Window.
		/// </summary>
		public override void Fd3(IHostManager manager)
		{
			FrameworkElement element = manager.Host.Control as FrameworkElement;
			Guard.ArgumentNotNull((object)element, "element");
			Window window = FindHostWindow(element);
			IntPtr handle = ((System.Windows.Forms.IWin32Window)manager.Host).Handle;
			WpfHost host = new WpfHost(handle, manager, element, window);
			Tracer.WriteInfoLine("WpfMessagesProvider.AddHost: handle - {0}, wnd name - {1}, title - {2}, element name - {3}, host hash - {4}, control hash - {5}", handle, window?.Name, window?.Title, element.Name, manager.Host.GetHashCode(), element.GetHashCode());
			try
			{
				// Add runs before Subscribe, so a duplicate element throws before any handlers are
				// attached. The exception is then rethrown with identifying details.
				hosts.Add(element, host);
				Subscribe(host, true);
			}
			catch (ArgumentException ex)
			{
				throw new ArgumentException($"Host already registered:\r\n  Host Handle - {handle}\r\n  Window Name - {window?.Name}\r\n  Window Title - {window?.Title}\r\n  Element Name - {element.Name}", ex);
			}
		}

		/// <summary>
		/// Elements that were never registered are ignored without error. Handlers are detached
		/// before the dictionary entry is removed.
		/// </summary>
		public override void Qdg(IHostManager manager)
		{
			FrameworkElement element = manager.Host.Control as FrameworkElement;
			WpfHost host;
			if (element != null && hosts.TryGetValue(element, out host))
			{
				Subscribe(host, false);
				hosts.Remove(element);
				// The window is looked up only for the trace message.
				Window window = FindHostWindow(element);
				IntPtr handle = ((System.Windows.Forms.IWin32Window)manager.Host).Handle;
				if (window != null)
				{
					Tracer.WriteInfoLine("WpfMessagesProvider.RemoveHost: handle - {0}, wnd name - {1}, title - {2}, element name - {3}, host hash - {4}, control hash - {5}", handle, window.Name, window.Title, element.Name, manager.Host.GetHashCode(), element.GetHashCode());
				}
				else
				{
					Tracer.WriteInfoLine("WpfMessagesProvider.RemoveHost: handle - {0}, element name - {1}, host hash - {2}, control hash - {3}, window - NULL", handle, element.Name, manager.Host.GetHashCode(), element.GetHashCode());
				}
			}
		}

		private void RaiseLostFocus()
		{
			// Clearing cBV stops the mouse handlers from forwarding anything until another
			// registered element gains focus.
			if (base.cBV != null)
			{
				mBo(base.cBV, "LostFocus");
				base.cBV = null;
			}
		}

		private void RaiseMouseLeave()
		{
			if (base.cBV != null)
			{
				mBo(base.cBV, "MouseLeave");
			}
		}

		private void RaiseMouseButtonDown()
		{
			if (base.cBV != null)
			{
				mBo(base.cBV, "MouseButtonDown");
			}
		}

		private void RaiseSizeChanged()
		{
			if (base.cBV != null)
			{
				// Size changes and window moves (RaiseLocationChanged below) are reported under
				// the same "PositionChanging" name.
				mBo(base.cBV, "PositionChanging");
			}
		}

		private void RaiseLocationChanged()
		{
			if (base.cBV != null)
			{
				mBo(base.cBV, "PositionChanging");
			}
		}
	}
}
