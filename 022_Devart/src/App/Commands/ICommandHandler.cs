/*
 * Contract for handlers that report availability and update or invoke commands.
 */
using Devart.Shell;
namespace App.Commands
{
	internal interface ICommandHandler : ICommandTarget
	{
		bool IsAvaliable
		{
			get;
		}

		/// <summary>
		/// Status is passed by ref, so an implementation can replace the caller's status value.
		/// </summary>
		void UpdateCommand(ICommand command, ref CommandStatus status, object parameter);

		void InvokeCommand(ICommand command, ref CommandStatus status, object parameter);
	}
}
