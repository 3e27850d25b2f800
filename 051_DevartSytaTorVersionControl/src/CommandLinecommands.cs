/*
 * Names six version-control actions, GetLatest through Revert, as enum values 0 to 5.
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
