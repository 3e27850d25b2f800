/*
 * Connects WPF host elements to the MessagesProvider base. AddHost stores each element in
 * hostTable and subscribes to its focus, mouse and size events and to its parent window's move and
 * size events. Keyboard focus on a registered element makes it the shared activeHost. The other
 * handlers pass LostFocus, MouseMove, MouseLeave, MouseButtonDown, MouseWheel and PositionChanging
 * to RiseEvent through DoAction while a host is active. Mouse positions are turned into WinForms
 * arguments in device pixels. RemoveHost unsubscribes the element, removes it from the table, and
 * clears activeHost if it belonged to that manager.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using SWF = System.Windows.Forms;
using System.Windows.Forms;
using System.Drawing;
using System.Windows.Input;
using System.Windows.Media;

namespace Devart.SytaTor.ZalbeLia
{
	internal class WpfMessagesProvider : MessagesProvider
	{
		/// <summary>
		/// Adds the WPF element and its parent window to the handle and host manager that the base
		/// class keeps.
		/// </summary>
		private class WpfHostInfo : MessagesProvider.HostInfo
		{
			public WpfHostInfo(IntPtr handle, IHostManager manager, FrameworkElement element, Window window)
				: base(handle, manager)
			{
				Element = element;
				Window = window;
			}

			public FrameworkElement Element { get; private set; }
			public Window Window { get; private set; }
		}

		/// <summary>
		/// One entry per host element. Adding an element twice throws in AddHost.
		/// </summary>
		private Dictionary<FrameworkElement, WpfHostInfo> hostTable = new Dictionary<FrameworkElement, WpfHostInfo>();

		public WpfMessagesProvider()
		{
			InstallHooks();
		}

		// -- Private Methods

		private WpfHostInfo ActiveWpfHost
		{
			get { return activeHost as WpfHostInfo; }
		}

		private Window GetParentWindow(FrameworkElement element)
		{
			// Falls back to the application's main window when the element has no window of its
			// own.
			return Window.GetWindow(element) ?? System.Windows.Application.Current.MainWindow;
		}

		private SWF.MouseEventArgs GetWinFormsMouseArgs(System.Windows.Input.MouseEventArgs args)
		{
			MouseButtons buttons = SWF.Control.MouseButtons;
			// The position is measured against the active element's parent. Both callers check
			// ActiveWpfHost first, because this dereferences it. Buttons come from the current
			// WinForms state, and clicks is 0.
			System.Windows.Point position = this.GetMousePosition(args, (IInputElement)ActiveWpfHost.Element.Parent);
			int delta = 0;
			MouseWheelEventArgs wheelArgs = args as MouseWheelEventArgs;
			if (wheelArgs != null)
				delta = wheelArgs.Delta;
			return new SWF.MouseEventArgs(buttons, 0, (int)position.X, (int)position.Y, delta);
		}

		private System.Windows.Point GetMousePosition(System.Windows.Input.MouseEventArgs args, IInputElement parent)
		{
			System.Windows.Point position = args.GetPosition(parent);
			PresentationSource source = PresentationSource.FromVisual(parent as Visual);
			if (source != null)
			{
				// Scales device-independent units to device pixels. At 144 DPI, M11 is 1.5, so an
				// X of 100 becomes 150. Without a presentation source the point is left unscaled.
				position.X *= source.CompositionTarget.TransformToDevice.M11;
				position.Y *= source.CompositionTarget.TransformToDevice.M22;
			}
			return position;
		}

		/// <summary>
		/// Unsubscribing with new delegates for the same target and method removes the handlers
		/// added earlier. Element and window size changes share one handler.
		/// </summary>
		private void SubscribeHostEvents(WpfHostInfo hostInfo, bool subscribe)
		{
			if (subscribe)
			{
				hostInfo.Element.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(GotKeyboardFocusHandler);
				hostInfo.Element.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(LostKeyboardFocusHandler);
				hostInfo.Element.MouseLeave += new System.Windows.Input.MouseEventHandler(MouseLeaveHandler);
				hostInfo.Element.PreviewMouseMove += new System.Windows.Input.MouseEventHandler(PreviewMouseMoveHandler);
				hostInfo.Element.PreviewMouseDown += new MouseButtonEventHandler(PreviewMouseDownHandler);
				hostInfo.Element.PreviewMouseWheel += new MouseWheelEventHandler(PreviewMouseWheelHandler);
				hostInfo.Element.SizeChanged += new SizeChangedEventHandler(SizeChangedHandler);
				if (hostInfo.Window != null)
				{
					hostInfo.Window.LocationChanged += new EventHandler(WindowLocationChangedHandler);
					hostInfo.Window.SizeChanged += new SizeChangedEventHandler(SizeChangedHandler);
				}
			}
			else
			{
				hostInfo.Element.GotKeyboardFocus -= new KeyboardFocusChangedEventHandler(GotKeyboardFocusHandler);
				hostInfo.Element.LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(LostKeyboardFocusHandler);
				hostInfo.Element.PreviewMouseMove -= new System.Windows.Input.MouseEventHandler(PreviewMouseMoveHandler);
				hostInfo.Element.MouseLeave -= new System.Windows.Input.MouseEventHandler(MouseLeaveHandler);
				hostInfo.Element.PreviewMouseDown -= new MouseButtonEventHandler(PreviewMouseDownHandler);
				hostInfo.Element.PreviewMouseWheel -= new MouseWheelEventHandler(PreviewMouseWheelHandler);
				hostInfo.Element.SizeChanged -= new SizeChangedEventHandler(SizeChangedHandler);
				if (hostInfo.Window != null)
				{
					hostInfo.Window.LocationChanged -= new EventHandler(WindowLocationChangedHandler);
					hostInfo.Window.SizeChanged -= new SizeChangedEventHandler(SizeChangedHandler);
				}
			}
		}

		private void GotKeyboardFocusHandler(object sender, KeyboardFocusChangedEventArgs e)
		{
			WpfHostInfo hostInfo;
			// Only registered elements become active. Focus on any other element leaves activeHost
			// as it was.
			if (sender is FrameworkElement && hostTable.TryGetValue(sender as FrameworkElement, out hostInfo))
				activeHost = hostInfo;
		}

		private void LostKeyboardFocusHandler(object sender, KeyboardFocusChangedEventArgs e)
		{
			DoAction(delegate
				{
					if (activeHost != null)
					{
						// LostFocus is raised before activeHost is cleared, so the leaving host
						// still gets it. Later events are ignored until focus returns.
						RiseEvent(activeHost, "LostFocus");
						activeHost = null;
					}
				});
		}

		private void PreviewMouseMoveHandler(object sender, System.Windows.Input.MouseEventArgs e)
		{
			// Moves are ignored while no WPF host is active. The wheel handler applies the same
			// guard.
			if (ActiveWpfHost == null)
				return;

			DoAction(delegate
				{
					SWF.MouseEventArgs args = GetWinFormsMouseArgs(e);
					RiseEvent(activeHost, args, "MouseMove");
				});
		}

		private void MouseLeaveHandler(object sender, System.Windows.Input.MouseEventArgs e)
		{
			DoAction(delegate
			{
				if (activeHost != null)
					RiseEvent(activeHost, "MouseLeave");
			});
		}

		private void PreviewMouseDownHandler(object sender, MouseButtonEventArgs e)
		{
			DoAction(delegate
			{
				if (activeHost != null)
					RiseEvent(activeHost, "MouseButtonDown");
			});
		}

		private void PreviewMouseWheelHandler(object sender, MouseWheelEventArgs e)
		{
			if (ActiveWpfHost == null)
				return;

			DoAction(delegate
			{
				SWF.MouseEventArgs args = GetWinFormsMouseArgs(e);
				// When RiseEvent reports true, the WPF wheel event is marked handled.
				e.Handled = RiseEvent(activeHost, args, "MouseWheel");
			});
		}

		private void SizeChangedHandler(object sender, SizeChangedEventArgs e)
		{
			DoAction(delegate
			{
				if (activeHost != null)
					RiseEvent(activeHost, "PositionChanging");
			});
		}

		private void WindowLocationChangedHandler(object sender, EventArgs e)
		{
			DoAction(delegate
			{
				if (activeHost != null)
					RiseEvent(activeHost, "PositionChanging");
			});
		}

		// -- Public Methods

		public override void AddHost(IHostManager hostManager)
		{
			FrameworkElement element = (hostManager.Host as IWpfHost).HostElement;
			// The host must expose a non-null element through IWpfHost. The Guard rejects a null
			// element before anything is registered.
			Guard.ArgumentNotNull(element, "element");
			Window parentWindow = this.GetParentWindow(element);

			IntPtr hostHandle = ((SWF.IWin32Window)hostManager.Host).Handle;
			WpfHostInfo hostInfo = new WpfHostInfo(hostHandle, hostManager, element, parentWindow);
			Shell.Common.Tracer.WriteInfoLine("WpfMessagesProvider.AddHost: handle - {0}, wnd name - {1}, title - {2}, element name - {3}, host hash - {4}, control hash - {5}",
				hostHandle, parentWindow != null ? parentWindow.Name : "NULL", parentWindow != null ? parentWindow.Title : "NULL", element.Name, hostManager.Host.GetHashCode(), element.GetHashCode());
			try
			{
				// Dictionary.Add throws for a duplicate element before any event is subscribed, so
				// the first registration stays as it was. The exception is rethrown with host
				// details and the original as its inner exception.
				hostTable.Add(element, hostInfo);
				SubscribeHostEvents(hostInfo, true);
			}
			catch (ArgumentException e)
			{
				throw new ArgumentException(string.Format("Host already registered:\r\n  Host Handle - {0}\r\n  Window Name - {1}\r\n  Window Title - {2}\r\n  Element Name - {3}",
					hostHandle,
					parentWindow != null ? parentWindow.Name : "NULL",
					parentWindow != null ? parentWindow.Title : "NULL",
					element.Name),
					e);
			}
		}

		public override void RemoveHost(IHostManager hostManager)
		{
			FrameworkElement element = (hostManager.Host as IWpfHost).HostElement;
			WpfHostInfo info;
			// Null or unregistered elements are ignored without error.
			if (element != null && hostTable.TryGetValue(element, out info))
			{
				SubscribeHostEvents(info, false);
				hostTable.Remove(element);
				// activeHost is cleared only when it belongs to the manager being removed.
				if (activeHost != null && activeHost.HostManager == hostManager)
					activeHost = null;
				Window parentWindow = this.GetParentWindow(element);
				IntPtr hostHandle = ((SWF.IWin32Window)hostManager.Host).Handle;
				if (parentWindow != null)
					Shell.Common.Tracer.WriteInfoLine("WpfMessagesProvider.RemoveHost: handle - {0}, wnd name - {1}, title - {2}, element name - {3}, host hash - {4}, control hash - {5}",
						hostHandle, parentWindow.Name, parentWindow.Title, element.Name, hostManager.Host.GetHashCode(), element.GetHashCode());
				else
					Shell.Common.Tracer.WriteInfoLine("WpfMessagesProvider.RemoveHost: handle - {0}, element name - {1}, host hash - {2}, control hash - {3}, window - NULL",
						hostHandle, element.Name, hostManager.Host.GetHashCode(), element.GetHashCode());
			}
		}
	}
}
