/*
 * Receives frame notifications from the Visual Studio shell and lets subscribers veto a close
 * through the Close event; move, size, show and dock notifications are accepted and ignored.
 */
using System;
using System.ComponentModel;
using Microsoft.VisualStudio.Shell.Interop;

namespace YX
{
    internal sealed class WindowFrameNotify : IVsWindowFrameNotify3
    {
        public event EventHandler<CancelEventArgs> Close;

        public int OnClose(ref uint ioe)
        {
            CancelEventArgs args = new CancelEventArgs();
            if (Close != null)
            {
                Close(this, args);
            }
            // If any handler sets Cancel, OnClose returns a failure code instead of 0; with no
            // subscribers it returns 0.
            if (args.Cancel)
            {
                return unchecked((int)0x80004005u);
            }
            return 0;
        }

        public int OnDockableChange(int isFloat, int floatx, int floaty, int floatw, int floath)
        {
            return 0;
        }

        public int OnMove(int x, int y, int width, int height)
        {
            return 0;
        }

        public int OnShow(int fShow)
        {
            return 0;
        }

        public int OnSize(int x, int y, int width, int height)
        {
            return 0;
        }
    }
}
