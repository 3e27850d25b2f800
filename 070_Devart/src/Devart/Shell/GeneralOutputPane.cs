/*
 * Empty class whose attribute declares the "General" output pane, first in order, able to hold
 * errors and showing times.
 */
using Devart.Shell.SharedRes;

namespace Devart.Shell
{
    [OutputPane(Id = "General", CanContainErrors = true, Image = 24, Name = "OutputControlPaneGeneral", Resource = typeof(global::Devart.Shell.SharedRes.ShellSR), Order = 0, ShowTime = true)]
    internal class GeneralOutputPane
    {
    }
}
