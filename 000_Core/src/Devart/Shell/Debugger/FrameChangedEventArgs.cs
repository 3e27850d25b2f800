using System;

namespace Devart.Shell.Debugger
{
    /// <summary>Raised by a call stack manager when its current frame changes.</summary>
    public class FrameChangedEventArgs : EventArgs
    {
    }
}
