/*
 * Measures how long each named tool window stays active and reports the totals on dispose. It
 * subscribes to WindowActivated once the window service exists. Each activation stops the tracker
 * of the previous window and starts the tracker for the new one; trackers are kept per
 * hosted-control name. Dispose sends one ToolWindow event per tracked name, with whole seconds and
 * the start count, and then drops the subscription.
 */
using System;
using System.Collections.Generic;
using Devart.Shell.Analytics.Utils;

namespace Devart.Shell.Analytics.EventSources
{
	[AnalyticsEventSource]
	internal sealed class WindowEventSource : IAnalyticsEventSource
	{
		private readonly IDisposable subscribtion;
		private string prevActiveWindowName = null;

		private readonly Dictionary<string, Tracker> windowTrackers = new Dictionary<string, Tracker>();

		public WindowEventSource()
		{
			subscribtion = ServiceManager.DoWhenServiceCreated<IWindowService>(w =>
			{
				w.WindowActivated += OnWindowActivated;
			},
			w =>
			{
				w.WindowActivated -= OnWindowActivated;
			});
		}

		public void Dispose()
		{
            IAnalyticsService analytics = ServiceManager.Analytics;

			foreach (var item in windowTrackers)
			{
				analytics.Track("ToolWindow", new { Name = item.Key, Seconds = (int) item.Value.Stop().TotalSeconds, StartedTimes = item.Value.StartedTimes});
			}

			subscribtion?.Dispose();
		}

		private void OnWindowActivated(IWindow window)
		{
			IToolWindow toolWindow = window as IToolWindow;

			// Only tool windows whose hosted control has a name are counted; any other activation
			// leaves the current tracker running.
			if (toolWindow == null || toolWindow.HostedControl == null || string.IsNullOrEmpty(toolWindow.HostedControl.Name))
				return;

			StopTracker(prevActiveWindowName);
			StartTracker(prevActiveWindowName = toolWindow.HostedControl.Name);		
		}

		private void StartTracker(string name)
		{
			Tracker tracker;

			if (!windowTrackers.TryGetValue(name, out tracker))
			{
				windowTrackers.Add(name, tracker = new Tracker());
			}

			tracker.Start();
		}

		private void StopTracker(string name)
		{
			if (prevActiveWindowName != null)
			{
				windowTrackers[name].Stop();
			}
		}
	}
}
