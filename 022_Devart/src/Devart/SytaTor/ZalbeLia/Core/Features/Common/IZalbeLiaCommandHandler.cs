/*
 * Command target with an availability flag, plus update and invoke steps that both write the
 * status by reference.
 */
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common
{
	internal interface IZalbeLiaCommandHandler : ICommandTarget
	{
		bool IsAvaliable { get; }
		void UpdateCommand(ICommand command, ref CommandStatus status, object argument);
		void InvokeCommand(ICommand command, ref CommandStatus status, object argument);
	}	
}
