/*
 * Installs a call-window-procedure hook on the calling thread and raises Changed whenever a hooked
 * message is WM_SETFOCUS. The constructor registers HookProc with SetWindowsHookEx. HookProc
 * unpacks each message into a CWPSTRUCT, guards against re-entry and hands it to ProcessMessage.
 * Dispose releases the hook handle once. Subscribers are added and removed without locks through
 * compare-and-swap loops on the changed field.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Devart.Common;
using Devart.Shell;
using static Devart.Common.UnsafeNativeMethods;

namespace Devart.Shell.UI
{
    /// <summary>
    /// Window procedure hook of the current thread that raises Changed when a window receives focus.
    /// </summary>
    sealed class EmacsCommandHook : IDisposable
    {
        const int WM_SETFOCUS = 0x0007;

        SafeHookHandle hookHandle;
        /// <summary>
        /// Held for the hook's lifetime so the garbage collector does not collect the delegate
        /// while native code still calls it through the registered pointer.
        /// </summary>
        Hook hookDelegate;
        // Whether wnd proc get message from self
        bool inHook;
        bool disposed;
        EventHandler changed;

        public EmacsCommandHook()
        {
            hookDelegate = new Hook(HookProc);
            // A null module with the current thread id hooks only this thread's window procedures.
            hookHandle = SetWindowsHookEx(HookType.CallWndProc, hookDelegate, IntPtr.Zero, GetCurrentThreadId());
        }

        public void Dispose()
        {
            // The disposed flag makes repeated Dispose calls do nothing.
            if (!disposed)
            {
                hookHandle.Dispose();
                hookHandle = null;
                disposed = true;
            }
        }

        int HookProc(int code, IntPtr wParam, IntPtr lParam)
        {
            int result = 0;
            bool callNext = true;

            // Only code 0 carries a message to inspect. The inHook flag skips messages that arrive
            // while a Changed handler is still running, so a handler that moves focus does not
            // recurse.
            if (code == 0 && !inHook && lParam != IntPtr.Zero)
            {
                try
                {
                    inHook = true;
                    NativeMethods.CWPSTRUCT message = (NativeMethods.CWPSTRUCT)Marshal.PtrToStructure(lParam, typeof(NativeMethods.CWPSTRUCT));

                    // ProcessMessage returns false in every case, so callNext stays true unless an
                    // exception is thrown.
                    callNext = !ProcessMessage(message);
                }
                catch (Exception ex)
                {
                    ServiceManager.HandleException(this, ex);
                    // A failure skips CallNextHook and makes HookProc return -1.
                    callNext = false;
                }
                finally
                {
                    inHook = false;
                }
            }

            if (callNext)
                hookHandle.CallNextHook(code, wParam, lParam);
            else
                result = -1; // prevent message processing
            return result;
        }

        bool ProcessMessage(NativeMethods.CWPSTRUCT message)
        {
            if ((WM_SETFOCUS == message.message))
            {
                OnChanged();
            }
            return false;
        }

        void OnChanged()
        {
            // Copying the field first means a handler removed by another thread between the null
            // check and the call cannot become a null invocation.
            EventHandler handler = changed;

            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public event EventHandler Changed
        {
            add
            {
                EventHandler previous;
                EventHandler current = changed;

                // The loop combines the handler with a snapshot and retries with the fresh value
                // when another thread changed the field in the meantime.
                do
                {
                    previous = current;
                    EventHandler combined = (EventHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref changed, combined, previous);
                }
                while ((object)current != previous);
            }
            remove
            {
                EventHandler previous;
                EventHandler current = changed;

                // This is the same retry loop as add, using Delegate.Remove.
                do
                {
                    previous = current;
                    EventHandler reduced = (EventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref changed, reduced, previous);
                }
                while ((object)current != previous);
            }
        }
    }
}
