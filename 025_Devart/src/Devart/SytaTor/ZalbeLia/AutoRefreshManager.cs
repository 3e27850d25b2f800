/*
 * Refreshes the database scope of the active editor on a timer while this process has the
 * foreground window. The constructor waits for ServiceCreated, and once an IZalbeLiaService
 * appears it unsubscribes, hooks EnabledChanged and OptionsChanged, and arms the timer. ResetTimer
 * runs the timer only when the AutoRefresh option is true and the service is enabled, with
 * AutoRefreshTriggerTime minutes as the period. Each tick updates the server scope for the
 * Database default owner at the caret position.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Devart.Common;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	public class AutoRefreshManager : IDisposable
	{
		private readonly string zalbeLiaGroupId;
		private Timer timer;
		private IZalbeLiaService zalbeLiaService;
		private object syncObject = new object();

		public AutoRefreshManager(string optionGroupId)
		{
			// The timer is created unarmed, so it does not tick until ResetTimer calls Change.
			timer = new Timer(OnTimerTick);

			zalbeLiaGroupId = optionGroupId;
			ServiceManager.ServiceCreated += ServiceManager_ServiceCreated;
		}

		/// <summary>
		/// Fires for every created service; only the first one implementing IZalbeLiaService is
		/// kept, after which this handler is detached.
		/// </summary>
		void ServiceManager_ServiceCreated(Guid serviceId, object service)
		{
			zalbeLiaService = service as IZalbeLiaService;
			if (zalbeLiaService != null)
			{
				ServiceManager.ServiceCreated -= ServiceManager_ServiceCreated;
				SubscribeEvents(true);
			}
		}

		private void SubscribeEvents(bool subscribe)
		{
			IOptionService optionService = ServiceManager.Options;

			if (subscribe)
			{
				zalbeLiaService.EnabledChanged += service_EnabledChanged;
				optionService.OptionsChanged += options_OptionsChanged;

				ResetTimer();
			}
			else
			{
				// Null checks matter here because Dispose may run before any IZalbeLiaService was
				// created.
				if (optionService != null)
				{
					optionService.OptionsChanged -= options_OptionsChanged;
				}
				if (zalbeLiaService != null)
				{
					zalbeLiaService.EnabledChanged -= service_EnabledChanged;
					zalbeLiaService = null;
				}
			}
		}

		private void ResetTimer()
		{
			bool autoRefresh = (bool)ServiceManager.Options.GetValue(zalbeLiaGroupId, "AutoRefresh");
			if (autoRefresh)
			{
				autoRefresh = ServiceManager.GetService<IZalbeLiaService>().Enabled;
			}
			if (autoRefresh)
			{
				int autoRefreshTriggerTime = (int)ServiceManager.Options.GetValue(zalbeLiaGroupId, "AutoRefreshTriggerTime");
				// The option is taken as whole minutes, so 5 gives a five-minute due time and
				// period.
				TimeSpan interval = new TimeSpan(0, autoRefreshTriggerTime, 0);
				timer.Change(interval, interval);
			}
			else
			{
				// -1 stops the timer until a later ResetTimer arms it again.
				timer.Change(-1, -1);
			}
		}

		void options_OptionsChanged(object sender, OptionsChangedEventArgs args)
		{
			if (zalbeLiaGroupId == args.OptionGroupId)
			{
				ResetTimer();
			}
		}

		protected virtual bool CheckConnection(IDataConnectionSupport connectionSupport)
		{
			return connectionSupport != null;
		}


		private void OnTimerTick(object state)
		{
			// A tick that finds the previous one still running returns at once rather than
			// waiting.
			if (!Monitor.TryEnter(syncObject))
			{
				return;
			}

			try
			{
				IntPtr windowHandle = UnsafeNativeMethods.GetForegroundWindow();
				int processId = 0;
				UnsafeNativeMethods.GetWindowThreadProcessId(windowHandle, out processId);
				// Skips refreshing unless the foreground window belongs to this process and the
				// shell is not unloading.
				if (Process.GetCurrentProcess().Id == processId && !ServiceManager.IsUnloading)
				{
					IZalbeLiaEnvironmentDescriptor descriptor;
					IZalbeLiaWindowHost windowHost = ServiceManager.GetService<IZalbeLiaService>().GetActiveHost(out descriptor);
					IZalbeLiaEnvironmentDescriptorEx descr = descriptor as IZalbeLiaEnvironmentDescriptorEx;
					string dbOwner;
					if (windowHost != null && descr != null && CheckConnection(descr.ConnectionSupport) && ServiceManager.TryGetService<IDeclarationRepository>() != null && descriptor.GetDefaultOwners(windowHost.CaretPosition).TryGetValue(DeclarationType.Database, out dbOwner))
					{
						ZalbeLiaUtils.UpdateServerScope(descr.ConnectionSupport, dbOwner, DeclarationUpdateType.Scope);
					}
				}
			}
			catch (Exception ex)
			{
				// Exceptions are traced and swallowed so a failing refresh does not end the timer
				// thread.
				Tracer.WriteException(ex);
			}
			finally
			{
				Monitor.Exit(syncObject);
			}
		}

		private void service_EnabledChanged(object sender, EventArgs e)
		{
			ResetTimer();
		}

		#region IDisposable Members

		public void Dispose()
		{
			ServiceManager.ServiceCreated -= ServiceManager_ServiceCreated;
			SubscribeEvents(false);

			timer.Dispose();
		}

		#endregion
	}
}
