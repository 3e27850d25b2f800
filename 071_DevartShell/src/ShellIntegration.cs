/*
 * Supplies an empty IShellIntegration implementation that adds no members.
 */
using Devart.Shell.Integration.Interfaces;

namespace Devart.Shell
{
    internal sealed class ShellIntegration : IShellIntegration
    {
    }
}
