/*
 * Defines six version-control operations as enum values numbered 0 to 5 in declaration order.
 */
namespace Devart.SytaTor.VersionControl
{
    public enum CommandLineCommands
    {
        GetLatest,
        Commit,
        Add,
        Edit,
        Delete,
        Revert
    }
}
