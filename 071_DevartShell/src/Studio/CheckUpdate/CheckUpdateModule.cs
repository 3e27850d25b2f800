/*
 * Plugs the update check into the shell. On attach it registers a Check Updates command and a
 * one-time timer that starts a check ten seconds later, both using a D85e instance created lazily
 * on first use. D85e reports back through Service_CheckUpdateDone, which compares versions and
 * then publishes an s7v9 event and opens the update dialog or a notification, or tells the user
 * the product is current. The SQLDataAccess IDE type gets neither the command handlers nor the
 * automatic check.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Devart.Shell.Core.Interfaces.Services.Command;
using Devart.Shell.Integration.Interfaces;
using Devart.Shell.Common;
using Devart.Shell.Core.Interfaces;
using Devart.Shell.Studio.Common;
using Devart.Shell.UI.Core.Helpers;
using DevExpress.Utils;
using Devart.Shell.UI.XtraEditors;
using C8g0;
using CommandHandler = Devart.Shell.CommandHandler;
using ModuleBase = Devart.Shell.Common.ModuleBase;

namespace Devart.Shell.Studio.CheckUpdate
{
	[SuppressMessage("ReSharper", "CheckNamespace")]
	[Guid("2F7A1995-9EB9-4297-83F2-403EF57480F7")]
	[Module("2F7A1995-9EB9-4297-83F2-403EF57480F7", true)]
    public class CheckUpdateModule : ModuleBase
	{
		private Lazy<D85e> service;

		private Timer checkUpdateTimer;

		public CheckUpdateModule()
		{
			// The completion handler is attached inside the factory, so results from checks
			// started by both the timer and the command reach Service_CheckUpdateDone.
			this.service = new Lazy<D85e>(() =>
			{
				var s = new D85e();
                s.M85W(this.Service_CheckUpdateDone); 
				return s;
			});
		}

		public override void Attach(Devart.Shell.Integration.Interfaces.IShellIntegration shellIntegration)
		{
			base.Attach(shellIntegration);

			if (Devart.Shell.ServiceManager.Shell.IdeType != IdeType.SQLDataAccess)
			{
				this.CommandTarget.RegisterCommandHandlers("CheckUpdates", "CheckUpdate",
					new CommandHandler(CheckUpdates_Invoke), new CommandHandler(CheckUpdates_Update));

				this.checkUpdateTimer = new Timer() {Interval = 10000};
                // The handler disposes its own timer on the first tick, so the automatic check
                // runs once per attach.
                this.checkUpdateTimer.Tick += (s, e) =>
                {
                    ((Timer)s).Dispose();
                    this.service.Value.X85Y(ServiceManager.Shell.ProductInfo);
                };

                this.checkUpdateTimer.Start();
			}
		}

        public override void RegisterCommands(Devart.Shell.Integration.Interfaces.ICommandsIntegration commands)
        {
            base.RegisterCommands(commands);

            commands.AddGroup("CheckUpdate");
            commands.Add("CheckUpdates", "CheckUpdate", "Help", ShellSR.CheckUpdatesCmdText,
                string.Empty, -1, CommandBehaviour.CommandTarget);
		}

        private void CheckUpdates_Update(ICommand command, ref CommandStatus status, object instance)
		{
			command.Visible = true;
			command.Enabled = !this.service.Value.V85P();
		}

		private void CheckUpdates_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
            this.service.Value.CheckUpdates(Devart.Shell.ServiceManager.Shell.ProductInfo, false);
        }

		private void Service_CheckUpdateDone(object sender, M7vd args)
		{
			if (args.Error != null)
			{
                Tracer.WriteErrorLine("Check update error: " + args.Error.Message);
				return;
			}

			if (args.W7vU() > args.v7vh().Version)
			{
                ((IEventAggregator)ServiceManager.Events).GetEvent<s7v9>().Publish(args);

				// When T7vM() is true, a notification that hides after 8000 ms opens the dialog
				// only if it is clicked; otherwise the dialog opens at once.
				if (args.T7vM())
				{
					string version = string.Format("{0}.{1}.{2}", args.W7vU().Major, args.W7vU().Minor, args.W7vU().Build);

					var notification = new NotificationInfo()
					{
						Caption = ShellSR.CheckUpdatesUpdateAvailable,
						Text = string.Format(ShellSR.CheckUpdateNewRelease, args.v7vh().GetString(ProductInfoString.ProductName), version),
						Image = Devart.Shell.ServiceManager.Images.GetImage(72, 48, 48),
						AutoHideDelay = 8000,
						ItemClick = _ =>
						{
							this.ShowUpdateForm(args);
						}
					};

					Devart.Shell.ServiceManager.GetService<INotificationService>()
						.ShowNotivication(notification);
				}
				else
				{
                    this.ShowUpdateForm(args);
                }
			}
			else if (!args.T7vM())
			{
				Devart.Shell.ServiceManager.Messages.ShowInformation(
					Devart.Shell.ServiceManager.MainWindow,
					ShellSR.ProductUpdate_LatestVersionMessage);
			}
		}

        private void ShowUpdateForm(M7vd args)
        {
            // The dialog's view model shares this module's D85e instance.
            new A7yH(new L7yf(args, service.Value)).ShowDialog(ServiceManager.MainWindow);
        }
	}
}
