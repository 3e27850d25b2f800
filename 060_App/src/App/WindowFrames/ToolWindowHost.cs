/*
 * Shows one tool window, identified by a GUID, through the package's UI shell service. ShowWindow
 * first makes sure a frame exists, force-creating it with FindToolWindow when none is cached. It
 * then shows the frame, and failing HRESULTs become exceptions. Dispose just drops both
 * references.
 */
using System;
using System.Windows.Forms;
using IServiceProvider = System.IServiceProvider;

namespace App.WindowFrames
{
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;

    internal sealed class ToolWindowHost : IDisposable
    {
        private Devart.LinqInsight.VSPackage.LinqInsightPackage package;

        private Guid toolWindowGuid;

        private IVsWindowFrame windowFrame;

        public void Dispose()
        {
            package = null;
            windowFrame = null;
        }

        internal ToolWindowHost(Devart.LinqInsight.VSPackage.LinqInsightPackage package, Guid toolWindowGuid)
        {
            this.package = (package);
            this.toolWindowGuid = (toolWindowGuid);
        }

        private void EnsureWindowFrame()
        {
            if (windowFrame == null)
                ErrorHandler.ThrowOnFailure((((IServiceProvider)package).GetService(typeof(SVsUIShell)) as IVsUIShell).FindToolWindow((uint)__VSFINDTOOLWIN.FTW_fForceCreate, ref toolWindowGuid, out windowFrame));

            // A lookup that reports success but returns no frame still ends in
            // NotSupportedException.
            if (windowFrame == null)
            {
                throw new NotSupportedException("Cannot create this window");
            }
        }

        internal void ShowWindow()
        {
            EnsureWindowFrame();
            ErrorHandler.ThrowOnFailure(windowFrame.Show());
        }
    }
}
