/*
 * Lets code veto the closing of a shell window frame: handlers added through AddCloseHandler share
 * one CancelEventArgs per OnClose call, and if Cancel ends up true the close returns E_FAIL. The
 * other frame notifications are accepted with S_OK and take no action.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.ComponentModel;

internal sealed class WindowFrameNotifier : IVsWindowFrameNotify3
{
    private event EventHandler<CancelEventArgs> _Notify;

    public void AddCloseHandler(EventHandler<CancelEventArgs> value)
    {
        _Notify += value;
    }

    public void RemoveCloseHandler(EventHandler<CancelEventArgs> value)
    {
        _Notify -= value;
    }

    public int OnClose(ref uint pgrfSaveOptions)
    {
        var args = new CancelEventArgs();
        // Handlers run in the order they were added, so a later handler can reset a Cancel that an
        // earlier one set.
        if (_Notify != null) _Notify(this, args);
        if (args.Cancel) return VSConstants.E_FAIL;
        return VSConstants.S_OK;
    }

    public int OnDockableChange(int fDockable, int x, int y, int w, int h)
    {
        return VSConstants.S_OK;
    }

    public int OnMove(int x, int y, int w, int h)
    {
        return VSConstants.S_OK;
    }

    public int OnShow(int fShow)
    {
        return VSConstants.S_OK;
    }

    public int OnSize(int x, int y, int w, int h)
    {
        return VSConstants.S_OK;
    }

}
