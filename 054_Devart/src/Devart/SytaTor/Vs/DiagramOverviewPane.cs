/*
 * A tool-window pane whose constructor sets only its icon, index 7 of bitmap resource 214,
 * matching DbDataWindowPane.
 */
using System;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio.Shell.Interop;

using Devart.Shell.Vs;

namespace Devart.SytaTor.Vs
{
    [Guid("9217A6FD-24D6-4369-B2CA-8A5B46339C04")]
    public class DiagramOverviewPane : VsToolWindowPane
    {
        public DiagramOverviewPane() : base()
        {
            BitmapIndex = 7;
            BitmapResourceID = 214;
        }
    }
}
