/*
 * Bridges WPF input and layout events of registered host elements into the session handling of
 * HostProviderBase. AddHost wraps each host's element, handle and owner window in a HostEntry,
 * stores it by element and attaches handlers, and RemoveHost detaches them. Keyboard focus makes
 * an entry the active one in the base member H65rXB6pio. The mouse, size and location handlers
 * pass delegates to siwxthdfT1, and those delegates forward named notifications to that entry
 * through ihox7VDE1r or WvOxjW7TEf.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows;

using twh688lNw7gbeR4nv7f;
using Devart;
using Devart.Shell.Common;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;

namespace WpfHostIntegration
{
    class WpfMessagesProvider : HostProviderBase
    {
        /// <summary>
        /// A HostSession that also keeps the element and its owner window as found at registration,
        /// so that detaching later uses the same window the handlers were attached to.
        /// </summary>
        class HostEntry : HostProviderBase.HostSession
        {
            public HostEntry(IntPtr aParentHandle, IHostManager aHost, FrameworkElement aElement, Window aParentW) : base(aParentHandle, aHost)
            {
                HostElement = aElement;
                OwnerWindow = aParentW;
            }

            public FrameworkElement HostElement { get; private set; }
            public Window OwnerWindow { get; private set; }
        }

        /// <summary>
        /// Holds one entry per host element and lets the focus handler map a sender back to its
        /// entry. A second AddHost for the same element fails at Add.
        /// </summary>
        Dictionary<FrameworkElement, HostEntry> hostEntries = new Dictionary<FrameworkElement, HostEntry>();

        
        
        public WpfMessagesProvider()
        {
        }


        HostEntry GetCurrentEntry()
        {
            return base.H65rXB6pio as HostEntry;
        }


        /// <summary>
        /// Uses the element's containing window, falling back to the application's main window. The
        /// result can still be null, and callers check for that.
        /// </summary>
        Window GetOwnerWindow(FrameworkElement element)
        {
            return Window.GetWindow(element) ?? Application.Current.MainWindow;
        }

        /// <summary>
        /// Button state comes from the global WinForms Control.MouseButtons, not from the WPF args,
        /// and the click count is 0. The wheel delta is set only for wheel events and is otherwise
        /// 0. Coordinates are taken relative to the parent of the active entry's element and
        /// truncated to int, so an active entry is required.
        /// </summary>
        System.Windows.Forms.MouseEventArgs ConvertMouseArgs(System.Windows.Input.MouseEventArgs args)
        {
            System.Windows.Forms.MouseButtons buttons = System.Windows.Forms.Control.MouseButtons;
            System.Windows.Point position = GetDevicePosition(args, (IInputElement)GetCurrentEntry().HostElement.Parent);
            
            int delta = 0;
            
            System.Windows.Input.MouseWheelEventArgs wheelArgs = args as System.Windows.Input.MouseWheelEventArgs;
            if (wheelArgs != null)
            {
                delta = wheelArgs.Delta;
            }

            return new System.Windows.Forms.MouseEventArgs(buttons, 0, (int)position.X, (int)position.Y, delta);
        }

        /// <summary>
        /// Scales a WPF position from device-independent units to device pixels. For example, at
        /// 144 DPI M11 and M22 are 1.5, so (100, 40) becomes (150, 60). Without a presentation
        /// source, the unscaled position is returned.
        /// </summary>
        System.Windows.Point GetDevicePosition(MouseEventArgs args, IInputElement relativeTo)
        {
            var result = args.GetPosition(relativeTo);

            var source = System.Windows.PresentationSource.FromVisual((System.Windows.Media.Visual)relativeTo);
            if (source != null)
            {
                result.X *= source.CompositionTarget.TransformToDevice.M11;
                result.Y *= source.CompositionTarget.TransformToDevice.M22;
            }

            return result;
        }


        /// <summary>
        /// The owner window's SizeChanged also goes to OnSizeChanged, so resizing the element or
        /// the window gives the same notification. Detaching relies on the stored OwnerWindow, not
        /// a fresh lookup, so it removes handlers from the window they were attached to.
        /// </summary>
        void SubscribeEvents(HostEntry entry, bool subscribe)
        {
            if (subscribe)
            {
                entry.HostElement.GotKeyboardFocus += OnGotKeyboardFocus;
                entry.HostElement.LostKeyboardFocus += OnLostKeyboardFocus;
                entry.HostElement.MouseLeave += OnMouseLeave;
                entry.HostElement.PreviewMouseMove += OnPreviewMouseMove;
                entry.HostElement.PreviewMouseDown += OnPreviewMouseDown;
                entry.HostElement.PreviewMouseWheel += OnPreviewMouseWheel;
                entry.HostElement.SizeChanged += OnSizeChanged;

                if (entry.OwnerWindow != null)
                {
                    entry.OwnerWindow.LocationChanged += OnLocationChanged;
                    entry.OwnerWindow.SizeChanged += OnSizeChanged;
                }
            }
            else
            {
                entry.HostElement.GotKeyboardFocus -= OnGotKeyboardFocus;
                entry.HostElement.LostKeyboardFocus -= OnLostKeyboardFocus;
                entry.HostElement.PreviewMouseMove -= OnPreviewMouseMove;
                entry.HostElement.MouseLeave -= OnMouseLeave;
                entry.HostElement.PreviewMouseDown -= OnPreviewMouseDown;
                entry.HostElement.PreviewMouseWheel -= OnPreviewMouseWheel;
                entry.HostElement.SizeChanged -= OnSizeChanged;

                if (entry.OwnerWindow != null)
                {
                    entry.OwnerWindow.LocationChanged -= OnLocationChanged;
                    entry.OwnerWindow.SizeChanged -= OnSizeChanged;
                }
            }
        }


        /// <summary>
        /// Only an element registered in hostEntries becomes the active entry; focus landing
        /// anywhere else leaves the active entry as it was.
        /// </summary>
        void OnGotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            HostEntry entry;
            FrameworkElement element = sender as FrameworkElement;
            if (element != null && hostEntries.TryGetValue(element, out entry))
            {
                base.H65rXB6pio = entry;
            }
        }

        void OnLostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            // Captured now, before the delegate runs, so the delegate still knows which entry lost
            // focus even if H65rXB6pio has changed by then.
            HostEntry lostEntry = GetCurrentEntry();
            siwxthdfT1(() =>
            {
                // The entry that lost focus is told so, unless focus stayed inside its element; the
                // active entry is cleared only if no other entry got focus meanwhile.
                if (lostEntry == null || lostEntry.HostElement.IsKeyboardFocusWithin)
                    return;
                // The object casts make this a reference comparison.
                if ((object)H65rXB6pio == (object)lostEntry)
                    ProcessLostFocus();
                else
                    ihox7VDE1r(lostEntry, "LostFocus");
            });
        }

        void OnPreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // With no active entry there is nothing to forward, and ConvertMouseArgs needs one.
            // The delegate checks again because it acts on whatever entry is active when it runs.
            if (GetCurrentEntry() == null)
                return;
            siwxthdfT1(() =>
            {
                if (GetCurrentEntry() == null)
                    return;
                System.Windows.Forms.MouseEventArgs args = ConvertMouseArgs(e);
                WvOxjW7TEf<System.Windows.Forms.MouseEventArgs>(H65rXB6pio, args, "MouseMove");
            });
        }

        void OnMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            siwxthdfT1(ProcessMouseLeave);
        }

        void OnPreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            siwxthdfT1(ProcessMouseButtonDown);
        }

        void OnPreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            if (GetCurrentEntry() == null)
                return;
            siwxthdfT1(() =>
            {
                if (GetCurrentEntry() == null)
                    return;
                System.Windows.Forms.MouseEventArgs args = ConvertMouseArgs(e);
                // Marks the WPF event as handled according to the result WvOxjW7TEf returns for
                // the wheel notification.
                e.Handled = WvOxjW7TEf<System.Windows.Forms.MouseEventArgs>(H65rXB6pio, args, "MouseWheel");
            });
        }

        void OnSizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            siwxthdfT1(ProcessSizeChanged);
        }

        void OnLocationChanged(object sender, EventArgs e)
        {
            siwxthdfT1(ProcessLocationChanged);
        }

        /// <summary>
        /// The host must implement both IWpfHost, which gives the element, and the WinForms
        /// IWin32Window, which gives the handle. The trace line is written before registration, so
        /// it also appears for a duplicate.
        /// </summary>
        public override void AddHost(IHostManager hostManager)
        {
            FrameworkElement element = (hostManager.Host as IWpfHost).HostElement;
            Guard.ArgumentNotNull(element, "element");
            Window window = GetOwnerWindow(element);

            IntPtr handle = ((System.Windows.Forms.IWin32Window)hostManager.Host).Handle;
            HostEntry entry = new HostEntry(handle, hostManager, element, window);

            Tracer.WriteInfoLine("WpfMessagesProvider.AddHost: handle - {0}, wnd name - {1}, title - {2}, element name - {3}, host hash - {4}, control hash - {5}",
                                handle, window?.Name, window?.Title, element.Name, hostManager.Host.GetHashCode(), element.GetHashCode());
            try
            {
                hostEntries.Add(element, entry);
                SubscribeEvents(entry, true);
            }
            catch (ArgumentException exception)
            {
                throw new ArgumentException(
                    String.Format("Host already registered:\r\n  Host Handle - {0}\r\n  Window Name - {1}\r\n  Window Title - {2}\r\n  Element Name - {3}",
                                    handle, window?.Name, window?.Title, element.Name), 
                    exception);
            }
        }

        public override void RemoveHost(IHostManager hostManager)
        {
            IWpfHost wpfHost = hostManager.Host as IWpfHost;
            FrameworkElement element = wpfHost.HostElement;
            HostEntry entry;
            // Hosts that are unregistered or have no element are ignored. Handlers are detached
            // through the stored entry before that entry is dropped.
            if (wpfHost.HostElement != null && hostEntries.TryGetValue(element, out entry))
            {
                SubscribeEvents(entry, false);
                hostEntries.Remove(element);
                // The active session is cleared only when PTS9GS66DJ returns this same host
                // manager by reference, so another host's active entry stays in place.
                if (H65rXB6pio != null && (object)H65rXB6pio.PTS9GS66DJ() == (object)hostManager)
                {
                    H65rXB6pio = null;
                }
                
                Window ownerWindow = GetOwnerWindow(element);
                IntPtr h = ((System.Windows.Forms.IWin32Window)hostManager.Host).Handle;
                if(ownerWindow != null)
                    Tracer.WriteInfoLine("WpfMessagesProvider.RemoveHost: handle - {0}, wnd name - {1}, title - {2}, element name - {3}, host hash - {4}, control hash - {5}",
                                        h, ownerWindow.Name, ownerWindow.Title, element.Name, hostManager.Host.GetHashCode(), element.GetHashCode());
                else
                    Tracer.WriteInfoLine("WpfMessagesProvider.RemoveHost: handle - {0}, element name - {1}, host hash - {2}, control hash - {3}, window - NULL",
                                        h, element.Name, hostManager.Host.GetHashCode(), element.GetHashCode());
            }
        }


        /// <summary>
        /// After this clears the active entry, the mouse handlers do nothing until an element gets
        /// focus again.
        /// </summary>
        void ProcessLostFocus()
        {
            if (H65rXB6pio != null)
            {
                ihox7VDE1r(H65rXB6pio, "LostFocus");
                H65rXB6pio = null;
            }
        }


        void ProcessMouseLeave()
        {
            if (H65rXB6pio != null)
            {
                ihox7VDE1r(H65rXB6pio, "MouseLeave");
            }
        }

        void ProcessMouseButtonDown()
        {
            if (H65rXB6pio != null)
            {
                ihox7VDE1r(H65rXB6pio, "MouseButtonDown");
            }
        }

        /// <summary>
        /// Size and location changes both forward PositionChanging. Like the other Process methods,
        /// this does nothing without an active entry.
        /// </summary>
        void ProcessSizeChanged()
        {
            if (H65rXB6pio != null)
            {
                ihox7VDE1r(H65rXB6pio, "PositionChanging");
            }
        }

        void ProcessLocationChanged()
        {
            if (H65rXB6pio != null)
            {
                ihox7VDE1r(H65rXB6pio, "PositionChanging");
            }
        }
    }
}
