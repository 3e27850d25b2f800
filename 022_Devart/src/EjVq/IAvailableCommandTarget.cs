/*
 * Command target contract that adds an availability flag, plus update and invoke calls that share
 * a by-reference status.
 */
using Devart.Shell;

namespace EjVq
{
	internal interface IAvailableCommandTarget : ICommandTarget
	{
		bool IsAvaliable { get; }

		void UpdateCommand(ICommand command, ref CommandStatus status, object anotherData);

		void InvokeCommand(ICommand command, ref CommandStatus status, object anotherData);
	}
}
