using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.Shell.Vs
{
    /// <summary>
    /// Output written from a non-UI thread reaches the pane only when flushed, so it can appear
    /// after later UI-thread writes. The Guid must stay fixed for lookups by id.
    /// </summary>
    [Guid("44BFFFCE-CC52-49d2-BA1B-BCF954BFCC83")]
    public interface IVsOutputService {
        //
        // Summary:
        //     Extends a Microsoft.VisualStudio.Shell.Interop.IVsThreadedOutputWindowPane to
        //     operate simlar to a DTE Microsoft.VisualStudio.Shell.Interop.IVsOutputWindowPane.
        //     If the caller is on a non-UI thread, then all output is accumulated and transferred
        //     to the given pane's UI thread by invoking its IVsThreadedPane.FlushToWindow(System.Boolean)
        //     method.
        //
        // Parameters:
        //   paneName:
        //     The output windows' name.
        //
        //   pane:
        //     The output windows' instance.
        void RedirectThreadOutput(string paneName, IVsOutputWindowPane pane);
    }
}
