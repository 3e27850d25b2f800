/*
 * Shows the tool window identified by the report GUID. ShowPane creates the frame through the
 * package's UI shell the first time and reuses the cached frame on later calls. Dispose drops the
 * package and frame references.
 */
using System;
using Devart.LinqInsight;
using Devart.LinqInsight.Profiler;
using Devart.LinqInsight.VSPackage;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace ToolWindowSupport
{
  internal sealed class ToolWindowHost : IDisposable
  {
    private LinqInsightPackage m_LinqInsightPackage;
    private Guid m_ReportGuid;
    private IVsWindowFrame m_PaneFrame;

    internal ToolWindowHost(LinqInsightPackage package, Guid reportGuid)
    {
      this.m_LinqInsightPackage = package;
      this.m_ReportGuid = reportGuid;
    }

    public void Dispose()
    {
      this.m_LinqInsightPackage = null;
      this.m_PaneFrame = null;
    }

    internal void ShowPane()
    {
      CreatePane();
      // Bring it up
      ErrorHandler.ThrowOnFailure(this.m_PaneFrame.Show());
    }
    /// <summary>
    /// FTW_fCreate makes the shell create the window when none exists yet. ThrowOnFailure turns a
    /// failed lookup into an exception, and a frame that is still null raises
    /// NotSupportedException.
    /// </summary>
    private void CreatePane()
    {
      if (m_PaneFrame == null)
      {
        IVsUIShell shell = ((IServiceProvider)this.m_LinqInsightPackage).GetService(typeof(SVsUIShell)) as IVsUIShell;
        ErrorHandler.ThrowOnFailure(shell.FindToolWindow((uint)__VSFINDTOOLWIN.FTW_fCreate, ref m_ReportGuid, out m_PaneFrame));
      }
      if (m_PaneFrame == null)
      {
        throw new NotSupportedException("Cannot create tool window");
      }
    }
  }
}
