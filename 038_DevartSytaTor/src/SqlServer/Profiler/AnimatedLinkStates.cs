/*
 * Enumerates three states of an animation: not started, running, stopped.
 */
using System.Windows.Forms;
using Devart.Common;

namespace Devart.SytaTor.SqlServer.Profiler
{
    internal enum AnimatedLinkStates
    {
        Unstarted,
        Animating,
        Stopped
    }
}
