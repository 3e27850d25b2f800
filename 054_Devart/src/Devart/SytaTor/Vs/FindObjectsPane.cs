/*
 * A tool-window pane that only selects its icon, index 3 of bitmap resource 204, the strip
 * FindObjectResultsPane also draws from.
 */
using System;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio.Shell.Interop;

using Devart.Shell.Utils;
using Devart.Shell.Vs;

namespace Devart.SytaTor.Vs
{
    [Guid("DAF1E166-7DC0-453a-B77C-511B92EB5704")]
    public class FindObjectsPane : VsToolWindowPane
    {
        public FindObjectsPane() : base()
        {
            BitmapIndex = 3;
            BitmapResourceID = 204;
        }
    }
}
