/*
 * Adds an availability flag and command update and invoke operations to ICommandTarget.
 */
using Devart.Shell;

namespace ZalbeLiaInternal
{
    internal interface IAvailableCommandTarget : ICommandTarget
    {
        #region Properties

        bool IsAvaliable { get; }

        #endregion

        #region Operations

        /// <summary>
        /// Implementers may overwrite the status passed by reference.
        /// </summary>
        void UpdateCommand( ICommand command, ref CommandStatus invokeStatus, object invokeArg);
        void InvokeCommand(ICommand command, ref CommandStatus invokeStatus, object invokeArg);

        #endregion
    }
}
