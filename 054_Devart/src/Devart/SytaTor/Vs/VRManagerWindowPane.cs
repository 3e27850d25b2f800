/*
 * A tool-window pane whose constructor sets just its icon, index 21 of bitmap resource 218.
 */
using System;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio.Shell.Interop;

using Devart.Shell.Vs;

namespace Devart.SytaTor.Vs
{
    [Guid("EE90919D-60F1-42b8-A35B-0FD1225171F0")]
    public class VRManagerWindowPane : VsToolWindowPane
    {
        public VRManagerWindowPane() : base()
        {
            BitmapIndex = 21;
            BitmapResourceID = 218;
        }
    }
}
