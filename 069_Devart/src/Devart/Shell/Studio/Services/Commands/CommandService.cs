/*
 * Command service that supplies its own ordered set of command target builders. It also tells
 * whether keyboard focus lies in the main window's context.
 */
using System.Collections.Generic;
using Devart.Shell.Studio.Services.CommandBars;
using Devart.Shell.Studio.Services.CommandBars.CommandTargetBuilders;
using Devart.Shell.Studio.Services.KeyBindings;

namespace Devart.Shell.Studio.Services.Commands
{
    class CommandService : Services.CommandBars.CommandService
    {
	    protected override IEnumerable<ICommandTargetBuilder> CreateCommandTargetBuilders()
	    {
			return new ICommandTargetBuilder[]
				{
					new CommandFiltersBuilder(this.commandFilters),
					new StandaloneWindowBuilder(), 
					new KeyBindingBuilder(),
					new AcceleratorBuilder(),
					new CommandBuilder(),
				};
		}

		/// <summary>
		/// With no focused control the form is null, so the result is false unless
		/// ServiceManager.MainWindow is null too.
		/// </summary>
		internal static bool IsMainWindowContext()
		{
			var currentForm = Common.Utils.WinUtils.GetFocusedControl()?.FindForm();
			
			var isMainForm = currentForm == ServiceManager.MainWindow;
			var isModal = currentForm is Devart.Skin.Modern.ModernForm || currentForm is Devart.Skin.Metropolis.MetroForm;

			// A submenu popup is a separate form, so it counts only when its bar manager belongs
			// to the main window.
			var subMenuForm = currentForm as DevExpress.XtraBars.Forms.SubMenuControlForm;
			var isForSubWindow = subMenuForm != null && subMenuForm.Manager.Form == ServiceManager.MainWindow;

			return isMainForm || isModal || isForSubWindow;
		}
	}
}
