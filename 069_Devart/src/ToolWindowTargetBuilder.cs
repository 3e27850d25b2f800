/*
 * Adds tool window command target items only when ThemeHelper.CanBuildWindowItems allows it.
 * Otherwise ct is left unchanged.
 */
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.Studio.Services.CommandBars.CommandTargetBuilders;

internal class ToolWindowTargetBuilder : ToolWindowBuilder
{
    public override void Build(ICommand command, bool showDocumentWindows, IList<ICommandTargetItem> ct)
    {
        if (ThemeHelper.CanBuildWindowItems())
            base.Build(command, showDocumentWindows, ct);
    }
}
