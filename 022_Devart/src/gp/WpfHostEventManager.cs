/*
 * Tracks the WPF elements that host editors, mapping each FrameworkElement to a WpfHostInfo, and
 * forwards their focus, mouse and window-move events under event names such as "MouseMove" and
 * "LostFocus". nqw registers a host, subscribes to its events and makes it current if none is
 * current; pqH unsubscribes it and removes it. The current host lives in qcx: it is set when a
 * registered element gains keyboard focus and cleared on lost focus or removal. Handlers wrap
 * their work in actions passed to fcW. Mouse events are converted to WinForms MouseEventArgs in
 * device pixels.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;

namespace gp
{
    internal class WpfHostEventManager : Bco
    {
        /// <summary>
        /// Keyed by host element. Registering the same element twice makes Dictionary.Add in nqw
        /// throw.
        /// </summary>
        private readonly Dictionary<FrameworkElement, WpfHostInfo> hosts = new Dictionary<FrameworkElement, WpfHostInfo>();

        public WpfHostEventManager()
        {
            this.Lct();
        }

        private WpfHostInfo CurrentHost
        {
            get
            {
                // Returns null when qcx is empty or holds a Bco.SHo that is not a WpfHostInfo.
                return this.qcx as WpfHostInfo;
            }
        }

        private Window GetHostWindow(FrameworkElement element)
        {
            // Falls back to the application's main window when the element is not inside a Window.
            return (Window.GetWindow(element) ?? System.Windows.Application.Current.MainWindow);
        }

        private System.Windows.Forms.MouseEventArgs ToFormsMouseEventArgs(System.Windows.Input.MouseEventArgs args)
        {
            // The buttons come from WinForms' global Control.MouseButtons state rather than from
            // the WPF arguments. The click count is always 0, and the delta is nonzero only for
            // wheel events.
            System.Windows.Forms.MouseButtons mouseButtons = System.Windows.Forms.Control.MouseButtons;
            // The position is taken relative to the parent of the current host element and is
            // truncated to int when the result is built.
            System.Windows.Point position = this.GetDevicePosition(args, (IInputElement)this.CurrentHost.Element.Parent);
            int delta = 0;
            MouseWheelEventArgs mouseWheelEventArgs = args as MouseWheelEventArgs;
            if (mouseWheelEventArgs != null)
            {
                delta = mouseWheelEventArgs.Delta;
            }
            return new System.Windows.Forms.MouseEventArgs(mouseButtons, 0, (int)position.X, (int)position.Y, delta);
        }

        private System.Windows.Point GetDevicePosition(System.Windows.Input.MouseEventArgs args, IInputElement relativeTo)
        {
            System.Windows.Point position = args.GetPosition(relativeTo);
            PresentationSource presentationSource = PresentationSource.FromVisual((System.Windows.Media.Visual)relativeTo);
            if (presentationSource != null)
            {
                // M11 and M22 scale DIPs to device pixels. At 150% scaling, (100, 40) becomes
                // (150, 60). Without a presentation source, the position stays in DIPs.
                position.X *= presentationSource.CompositionTarget.TransformToDevice.M11;
                position.Y *= presentationSource.CompositionTarget.TransformToDevice.M22;
            }
            return position;
        }

        /// <summary>
        /// Attaches or detaches the same set of handlers. Because each is a delegate to a method on
        /// this instance, -= removes the matching handler. LocationChanged is skipped when
        /// HostWindow is null.
        /// </summary>
        private void Subscribe(WpfHostInfo host, bool subscribe)
        {
            if (subscribe)
            {
                host.Element.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(this.Element_GotKeyboardFocus);
                host.Element.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(this.Element_LostKeyboardFocus);
                host.Element.MouseLeave += new System.Windows.Input.MouseEventHandler(this.Element_MouseLeave);
                host.Element.PreviewMouseMove += new System.Windows.Input.MouseEventHandler(this.Element_PreviewMouseMove);
                host.Element.PreviewMouseDown += new MouseButtonEventHandler(this.Element_PreviewMouseDown);
                host.Element.PreviewMouseWheel += new MouseWheelEventHandler(this.Element_PreviewMouseWheel);
                if (host.HostWindow != null)
                    host.HostWindow.LocationChanged += new EventHandler(this.Window_LocationChanged);
                return;
            }
            host.Element.GotKeyboardFocus -= new KeyboardFocusChangedEventHandler(this.Element_GotKeyboardFocus);
            host.Element.LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(this.Element_LostKeyboardFocus);
            host.Element.PreviewMouseMove -= new System.Windows.Input.MouseEventHandler(this.Element_PreviewMouseMove);
            host.Element.MouseLeave -= new System.Windows.Input.MouseEventHandler(this.Element_MouseLeave);
            host.Element.PreviewMouseDown -= new MouseButtonEventHandler(this.Element_PreviewMouseDown);
            host.Element.PreviewMouseWheel -= new MouseWheelEventHandler(this.Element_PreviewMouseWheel);
            if (host.HostWindow != null)
                host.HostWindow.LocationChanged -= new EventHandler(this.Window_LocationChanged);
        }

        private void Element_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            WpfHostInfo host;
            // Only registered elements become current; focus moving to an unknown element leaves
            // qcx unchanged.
            if (element != null && this.hosts.TryGetValue(element, out host))
            {
                this.qcx = host;
            }
        }

        private void Element_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            this.fcW(new Action(this.OnLostFocus));
        }

        private void Element_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // ToFormsMouseEventArgs reads CurrentHost.Element, so the event is forwarded only when
            // a current host exists.
            if (this.CurrentHost != null)
            {
                this.fcW(() => this.AcR<System.Windows.Forms.MouseEventArgs>(this.qcx, this.ToFormsMouseEventArgs(e), "MouseMove"));
            }
        }

        private void Element_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.fcW(new Action(this.OnMouseLeave));
        }

        private void Element_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.fcW(new Action(this.OnMouseButtonDown));
        }

        private void Element_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (this.CurrentHost != null)
            {
                // AcR's boolean result becomes e.Handled, which lets the receiver consume the WPF
                // wheel event.
                this.fcW(() => e.Handled = this.AcR<System.Windows.Forms.MouseEventArgs>(this.qcx, this.ToFormsMouseEventArgs(e), "MouseWheel"));
            }
        }

        private void Window_LocationChanged(object sender, EventArgs e)
        {
            this.fcW(new Action(this.OnPositionChanging));
        }

        public override void nqw(IZalbeLiaWindowHost host, IHostEventEmitter eventEmitter)
        {
            IWpfHost wpfHost = host as IWpfHost;
            if (wpfHost == null)
            {
                // Only IWpfHost hosts are accepted; any other host type raises
                // NotSupportedException.
                throw new NotSupportedException("The host of type " + host.GetType().Name + " is not supported because it is not a wpf host!");
            }
            FrameworkElement hostElement = wpfHost.HostElement;
            Window window = this.GetHostWindow(hostElement);
            WpfHostInfo hostInfo = new WpfHostInfo(host.EditorHandle, eventEmitter, hostElement, window);
            this.hosts.Add(hostElement, hostInfo);
            // The first host registered becomes current, and it stays current until focus changes
            // or it is removed.
            if (this.qcx == null)
            {
                this.qcx = hostInfo;
            }
            this.Subscribe(hostInfo, true);
        }

        public override void pqH(IZalbeLiaWindowHost host)
        {
            IWpfHost wpfHost = host as IWpfHost;
            WpfHostInfo hostInfo;
            // Hosts that are not IWpfHost, have no element or were never registered are ignored.
            if (wpfHost != null && wpfHost.HostElement != null && this.hosts.TryGetValue(wpfHost.HostElement, out hostInfo))
            {
                this.Subscribe(hostInfo, false);
                this.hosts.Remove(wpfHost.HostElement);
                // Clears qcx when the removed host was current, so later events are not sent to
                // it.
                if ((object)this.qcx == hostInfo)
                {
                    this.qcx = null;
                }
            }
        }

        private void OnLostFocus()
        {
            // Sends "LostFocus" to the current host and then clears it. The other On* methods send
            // their event but keep the current host.
            if (this.qcx != null)
            {
                this.ocd(this.qcx, "LostFocus");
                this.qcx = null;
            }
        }

        private void OnMouseLeave()
        {
            if (this.qcx != null)
            {
                this.ocd(this.qcx, "MouseLeave");
            }
        }

        private void OnMouseButtonDown()
        {
            if (this.qcx != null)
            {
                this.ocd(this.qcx, "MouseButtonDown");
            }
        }

        private void OnPositionChanging()
        {
            if (this.qcx != null)
            {
                this.ocd(this.qcx, "PositionChanging");
            }
        }

        /// <summary>
        /// Holds a host's element, its window and the emitter's moniker, which is read once at
        /// construction.
        /// </summary>
        private class WpfHostInfo : Bco.SHo
        {
            private readonly string moniker;

            public WpfHostInfo(IntPtr editorHandle, IHostEventEmitter eventEmitter, FrameworkElement element, Window hostWindow) : base(editorHandle, eventEmitter)
            {
                this.Element = element;
                this.HostWindow = hostWindow;
                this.moniker = eventEmitter.Moniker;
            }

            public FrameworkElement Element { get; private set; }

            public Window HostWindow { get; private set; }

            public override string ToString()
            {
                // Builds a multi-line description for diagnostics. A null HostWindow leaves the
                // title empty.
                return string.Format("\r\nMoniker:      {0},\r\nElement Name: {1},\r\nElement Hash: {2},\r\nWindow Title: {3},\r\nHost Handle:  {4}\r\n", new object[]
                {
                    this.moniker,
                    this.Element.Name,
                    this.Element.GetHashCode(),
                    this.HostWindow?.Title,
                    this.SHt()
                });
            }
        }
    }
}
