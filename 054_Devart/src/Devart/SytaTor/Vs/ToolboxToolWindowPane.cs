using System;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio.Shell.Interop;

using Devart.Shell.Vs;

namespace Devart.SytaTor.Vs
{
    [Guid("2E672CC2-AA16-4aa7-A9A7-8A86ED4C34D0")]
    public class ToolboxToolWindowPane : VsToolWindowPane
    {
        public ToolboxToolWindowPane() : base()
        {
            // Strip index 0 of bitmap resource 219 is used.
            BitmapIndex = 0;
            BitmapResourceID = 219;
        }
    }
}
