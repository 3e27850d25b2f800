/*
 * Command target contract that reports whether it is available and can update or invoke a command,
 * changing its status by reference.
 */
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Integration
{
	internal interface IAvailableCommandTarget : ICommandTarget
	{
		bool IsAvaliable { get; }

		void UpdateCommand(ICommand command, ref CommandStatus status, object parameter);

		void InvokeCommand(ICommand command, ref CommandStatus status, object parameter);
	}
}
