/*
 * A tool-window pane with no behaviour of its own beyond choosing index 3 of bitmap resource 210
 * as its icon.
 */
using System;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio.Shell.Interop;

using Devart.Shell.Vs;

namespace Devart.SytaTor.Vs
{
    [Guid("5AA2000E-7B79-405B-BDAC-A42D6C52097F")]
    public class SummaryPane : VsToolWindowPane
    {
        public SummaryPane() : base()
        {
            BitmapIndex = 3;
            BitmapResourceID = 210;
        }
    }
}
