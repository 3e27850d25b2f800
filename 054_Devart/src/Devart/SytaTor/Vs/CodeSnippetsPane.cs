/*
 * A tool-window pane, registered under its own Guid, whose constructor only picks index 0 of
 * bitmap resource 225 as its icon.
 */
using System;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio.Shell.Interop;

using Devart.Shell.Vs;

namespace Devart.SytaTor.Vs
{
    [Guid("4F1C24DB-B716-4A32-A7D9-43284312524D")]
    public class CodeSnippetsPane : VsToolWindowPane
    {
        public CodeSnippetsPane() : base()
        {
            BitmapIndex = 0;
            BitmapResourceID = 225;
        }
    }
}
