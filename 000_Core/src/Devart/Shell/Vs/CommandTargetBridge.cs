using System;
using Microsoft.VisualStudio.OLE.Interop;

namespace Devart.Shell.Vs
{
  /// <summary>
  /// The OLE command target that a context menu shown by the host routes its commands through: the
  /// shell's command service updates and invokes them with the target that asked for the menu first.
  /// </summary>
  internal sealed class CommandTargetBridge : IOleCommandTarget
  {
    private readonly ICommandTarget primaryCommandTarget;

    public CommandTargetBridge(ICommandTarget primaryCommandTarget)
    {
      this.primaryCommandTarget = primaryCommandTarget;
    }

    public int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
    {
      return ((IVsCommandService)ServiceManager.Commands).QueryStatus(ref pguidCmdGroup, cCmds, prgCmds, pCmdText, primaryCommandTarget, null);
    }

    public int Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
    {
      return ((IVsCommandService)ServiceManager.Commands).Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut, primaryCommandTarget, null);
    }
  }
}
