/*
 * Turns keyboard focus, mouse, size and location events from hosted WPF elements into named
 * messages for the base messages provider. AddHost maps each host's element to a record of its
 * handle, element and parent window, and subscribes to their events; RemoveHost unsubscribes and
 * drops the record. The record whose element last got keyboard focus becomes current, and messages
 * go only to that record; losing focus clears it. Each handler runs its work through
 * DoBatchOperation.
 */
using Devart;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell.Common;
using System;
using System.Collections.Generic;
using System.Windows;
using Input = System.Windows.Input;

namespace ZalbeLiaSql2005.wpf
{
    class WpfMessagesProvider : WindowMessagesProvider
    {
        /// <summary>
        /// Keyed by host element, one entry per registered host, so registering the same element
        /// twice fails.
        /// </summary>
        readonly Dictionary<FrameworkElement, WpfWindowInfo> _hostElements = new Dictionary<FrameworkElement, WpfWindowInfo>();

        public WpfMessagesProvider()
            : base()
        {
            Initialize();
        }

        WpfWindowInfo Current
        {
            get
            {
                return this.CurrentWindowInfo as WpfWindowInfo;
            }
        }

        /// <summary>
        /// Adds the WPF element and its parent window to the base record. Window is null when the
        /// element has no window and the application has no main window.
        /// </summary>
        class WpfWindowInfo : WindowInfo
        {
            public WpfWindowInfo(IntPtr handle, IHostManager host, FrameworkElement element, Window wnd)
                : base(handle, host)
            {
                this.Element = element;
                this.Window = wnd;
            }


            public FrameworkElement Element { get; private set; }
            public Window Window { get; private set; }
        }

        private Window GetParentWindow(FrameworkElement element)
        {
            // Falls back to the application's main window when the element is not inside a window.
            return Window.GetWindow(element) ?? Application.Current.MainWindow;
        }

        // Gets window-relative mouse event arguments
        private System.Windows.Forms.MouseEventArgs GetMouseEventArgs(Input.MouseEventArgs e)
        {
            // The button state comes from the WinForms static Control.MouseButtons, not from the
            // WPF event.
            var buttons = System.Windows.Forms.Control.MouseButtons;
            // Convert position to window coordinates
            var pos = GetElementPosition(e, (IInputElement)Current.Element.Parent);
            // Delta stays 0 for plain moves and carries the wheel delta only for wheel events,
            // such as 120 for one notch up.
            int delta = 0;
            if (e is Input.MouseWheelEventArgs)
            {
                delta = ((Input.MouseWheelEventArgs)e).Delta;
            }

            // The click count is always 0, and device coordinates are truncated to whole pixels.
            return new System.Windows.Forms.MouseEventArgs(buttons, 0, (int)pos.X, (int)pos.Y, delta);
        }

        private Point GetElementPosition(Input.MouseEventArgs e, IInputElement element)
        {
            // The position is converted from device-independent units to device pixels by the
            // transform's scale. For example, 100 units at a scale of 1.5 give 150. An element
            // with no presentation source gets its unscaled position.
            Point result = e.GetPosition(element);
            var s = PresentationSource.FromVisual((System.Windows.Media.Visual)element);
            if (s != null)
            {
                result.X = result.X * s.CompositionTarget.TransformToDevice.M11;
                result.Y = result.Y * s.CompositionTarget.TransformToDevice.M22;
            }
            return result;
        }

        /// <summary>
        /// Attach and detach must list the same handlers, or a removed host keeps the provider
        /// alive and sending messages. SizeChanged is wired on both element and window, when there is a window.
        /// </summary>
        void ConnectHandlers(WpfWindowInfo info, bool connect)
        {
            if (connect)
            {
                info.Element.GotKeyboardFocus += GotKeyboardFocus;
                info.Element.LostKeyboardFocus += LostKeyboardFocus;
                info.Element.MouseLeave += MouseLeave;
                info.Element.PreviewMouseMove += PreviewMouseMove;
                info.Element.PreviewMouseDown += PreviewMouseDown;
                info.Element.PreviewMouseWheel += PreviewMouseWheel;
                info.Element.SizeChanged += SizeChanged;
                if (info.Window != null)
                {
                    info.Window.LocationChanged += WindowLocationChanged;
                    info.Window.SizeChanged += SizeChanged;
                }
            }
            else
            {
                info.Element.GotKeyboardFocus -= GotKeyboardFocus;
                info.Element.LostKeyboardFocus -= LostKeyboardFocus;
                info.Element.PreviewMouseMove -= PreviewMouseMove;
                info.Element.MouseLeave -= MouseLeave;
                info.Element.PreviewMouseDown -= PreviewMouseDown;
                info.Element.PreviewMouseWheel -= PreviewMouseWheel;
                info.Element.SizeChanged -= SizeChanged;
                if (info.Window != null)
                {
                    info.Window.LocationChanged -= WindowLocationChanged;
                    info.Window.SizeChanged -= SizeChanged;
                }
            }
        }

        void GotKeyboardFocus(object sender, Input.KeyboardFocusChangedEventArgs e)
        {
            var el = sender as FrameworkElement;
            WpfWindowInfo info;
            if (el != null && this._hostElements.TryGetValue(el, out info))
            {
                // Focus entering a registered element makes that element's record current,
                // replacing any other host's record.
                this.CurrentWindowInfo = info;
            }
        }

        void LostKeyboardFocus(object sender, Input.KeyboardFocusChangedEventArgs e)
        {
            // Sends LostFocus to the current record and then clears it, so mouse moves and wheel
            // events are ignored until focus returns.
            DoBatchOperation(LostFocus);
        }

        void PreviewMouseMove(object sender, Input.MouseEventArgs e)
        {
            // Skips the event when nothing is current or the current record is not a WPF record.
            if (this.Current == null)
                return;

            DoBatchOperation(() =>
            {
                var args = GetMouseEventArgs(e);
                SendMessage(this.CurrentWindowInfo, args, "MouseMove");
            });
        }

        void MouseLeave(object sender, Input.MouseEventArgs e)
        {
            DoBatchOperation(MouseLeaved);
        }

        void PreviewMouseDown(object sender, Input.MouseButtonEventArgs e)
        {
            DoBatchOperation(MouseButtonPressed);
        }

        void PreviewMouseWheel(object sender, Input.MouseWheelEventArgs e)
        {
            if (this.Current == null)
                return;

            DoBatchOperation(() =>
            {
                var args = GetMouseEventArgs(e);
                // The WPF event is marked handled when the base reports the message as consumed,
                // which stops further routing of the wheel event.
                e.Handled = SendMessage(this.CurrentWindowInfo, args, "MouseWheel");
            });
        }

        void SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Size changes of both the element and its window send PositionChanging.
            DoBatchOperation(PositionChanging);
        }

        void WindowLocationChanged(object sender, EventArgs e)
        {
            DoBatchOperation(PositionChanging);
        }

        public override void AddHost(IHostManager host)
        {
            var element = (host.Host as IWpfHost).HostElement;
            // A host whose element is null is rejected before anything is recorded.
            Guard.ArgumentNotNull(element, nameof(element));

            var wnd = this.GetParentWindow(element);
            // The handle is read from the host as a WinForms window.
            IntPtr handle = ((System.Windows.Forms.IWin32Window)host.Host).Handle;
            var windowInfo = new WpfWindowInfo(handle, host, element, wnd);
            Tracer.WriteInfoLine("WpfMessagesProvider.AddHost: handle - {0}, wnd name - {1}, title - {2}, element name - {3}, host hash - {4}, control hash - {5}",
                    handle, wnd?.Name, wnd?.Title, element.Name, host.Host.GetHashCode(), element.GetHashCode());

            try
            {
                // Add throws ArgumentException for an element already present, and that is
                // rethrown with the host's details. This happens before any handlers are
                // connected, so the first registration stays intact.
                this._hostElements.Add(element, windowInfo);
                // The first registered host becomes current until focus moves to another one.
                if (this.CurrentWindowInfo == null)
                    this.CurrentWindowInfo = windowInfo;
                ConnectHandlers(windowInfo, true);
            }
            catch (ArgumentException ex)
            {
                throw new ArgumentException(string.Format("Host already registered:\r\n  Host Handle - {0}\r\n  Window Name - {1}\r\n  Window Title - {2}\r\n  Element Name - {3}",
                    handle, wnd?.Name, wnd?.Title, element.Name), innerException: ex);
            }
        }

        public override void RemoveHost(IHostManager host)
        {
            var element = (host.Host as IWpfHost).HostElement;
            WpfWindowInfo info;
            if (element != null && this._hostElements.TryGetValue(element, out info))
            {
                // Handlers are detached before the entry is removed, so the element stops sending
                // messages through this provider.
                ConnectHandlers(info, false);
                this._hostElements.Remove(element);

                // The current record is cleared only when it belongs to the removed host.
                if (this.CurrentWindowInfo != null && this.CurrentWindowInfo.Host == host)
                    this.CurrentWindowInfo = null;

                // The window is looked up again here only for the trace line.
                var wnd = this.GetParentWindow(element);
                IntPtr handle = ((System.Windows.Forms.IWin32Window)host.Host).Handle;
                if (wnd != null)
                {
                    Tracer.WriteInfoLine("WpfMessagesProvider.RemoveHost: handle - {0}, wnd name - {1}, title - {2}, element name - {3}, host hash - {4}, control hash - {5}",
                            handle, wnd.Name, wnd.Title, element.Name, host.Host.GetHashCode(), element.GetHashCode());
                }
                else
                    Tracer.WriteInfoLine("WpfMessagesProvider.RemoveHost: handle - {0}, element name - {1}, host hash - {2}, control hash - {3}, window - NULL",
                            handle, element.Name, host.Host.GetHashCode(), element.GetHashCode());
            }
        }

        void LostFocus()
        {
            if (this.CurrentWindowInfo != null)
            {
                base.SendMessage(this.CurrentWindowInfo, "LostFocus");
                this.CurrentWindowInfo = null;
            }
        }

        void MouseLeaved()
        {
            // Nothing is sent while no record is current; the same check guards the messages
            // below.
            if (this.CurrentWindowInfo != null)
                base.SendMessage(this.CurrentWindowInfo, "MouseLeave");
        }

        void MouseButtonPressed()
        {
            if (this.CurrentWindowInfo != null)
                base.SendMessage(this.CurrentWindowInfo, "MouseButtonDown");
        }

        void PositionChanging()
        {
            if (this.CurrentWindowInfo != null)
                base.SendMessage(this.CurrentWindowInfo, "PositionChanging");
        }
    }
}
