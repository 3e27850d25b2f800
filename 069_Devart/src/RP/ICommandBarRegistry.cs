using Devart.Shell;

namespace RP
{
    /// <summary>
    /// Interface for command bars registry
    /// </summary>
    internal interface ICommandBarRegistry
    {
        /// <summary>
        /// Updates a status of a given command
        /// </summary>
        /// <param name="cmd">an instance of command to be updated</param>
        /// <param name="force">specifies if  the status of a command must be changed despite of the invisible state of the command</param>
        /// <param name="targets">list of related command targets items</param>
        void UpdateCommandStatus(ICommand cmd, bool force, System.Collections.Generic.IList<ICommandTargetItem> targets);
    }
}
