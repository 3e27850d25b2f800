/*
 * Handles the "Close" command in the "Standard" group by closing the window given as the argument,
 * or else the active window.
 */
using System.Windows.Forms;
using Devart.Shell.Common;
using Devart.Shell.Core.Interfaces.Services.Command;

namespace Devart.Shell.Studio
{
	internal class ExitCommandHandler : ICommandHandler
	{
		private CommandTargetHelper commandService;
		private readonly WindowManager windowManager;

		public ExitCommandHandler(WindowManager windowManager)
		{
			this.commandService = new CommandTargetHelper();
			ServiceManager.UIShell.AddCommandsFilter(this.commandService);
			this.commandService.RegisterCommandHandler("Close", "Standard", this);
			this.windowManager = windowManager;
		}

		public void Invoke(ICommand command, ref CommandStatus status, object args)
		{
			IWindow window = (args as IWindow) ?? this.windowManager.ActiveWindow;
			if (window != null)
			{
				this.windowManager.Close(new IWindow[]{window});
			}
		}

		public void Update(ICommand command, ref CommandStatus status, object args)
		{
			// Enabled for an explicit window argument, or when the active window is a document
			// window and focus is inside the main form.
			command.Enabled = (args is IWindow) || (this.windowManager.ActiveWindow is IDocumentWindow && ((Control)this.windowManager.MainForm).ContainsFocus);
		}
	}
}
