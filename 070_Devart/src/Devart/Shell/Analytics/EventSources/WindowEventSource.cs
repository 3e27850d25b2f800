/*
 * Measures how long each tool window stays active and how many times it is activated, and reports
 * the totals to analytics on Dispose. Each tool window activation stops the tracker of the
 * previous window and starts the tracker keyed by the new hosted control's name, creating that
 * tracker on first use. Dispose sends one "ToolWindow" record per name, holding whole seconds and
 * the start count.
 */
using System;
using System.Collections.Generic;
using Devart.Shell.Analytics.Utils;

namespace Devart.Shell.Analytics.EventSources
{
#region Usings

	using Devart.Shell.Analytics;

#endregion

	[AnalyticsEventSource]
	internal sealed class WindowEventSource : IAnalyticsEventSource
	{
		public WindowEventSource()
		{
			serviceBinding = ServiceManager.DoWhenServiceCreated<IWindowService>(OnWindowServiceShow, OnWindowServiceHide);
		}

		public void Dispose()
		{
			IAnalyticsService service = ServiceManager.Analytics;
			foreach (KeyValuePair<string, Tracker> pair in this.statistics)
			{
				service.Track("ToolWindow", new StatContainer<string, int, int>(pair.Key, (int)pair.Value.Stop().TotalSeconds, pair.Value.StartedTimes));
			}

			serviceBinding?.Dispose();
		}

		private void windowService_WindowActivated(IWindow window)
		{
			// Other windows, and tool windows without a named hosted control, are ignored, so the
			// current tracker keeps running.
			if (!(window is IToolWindow toolWindow) || toolWindow.HostedControl == null || string.IsNullOrEmpty(toolWindow.HostedControl.Name))
				return;

			EndTracking(current);
			StartTracking((current = toolWindow.HostedControl.Name));
		}

		private void StartTracking(string name)
		{
			if (!statistics.TryGetValue(name, out Tracker tracker))
			{
				statistics.Add(name, tracker = new Tracker());
			}

			tracker.Start();
		}

		private void EndTracking(string name)
		{
			if (current != null)
			{
				statistics[name].Stop();
			}
		}

		private void OnWindowServiceShow(IWindowService s)
		{
			s.WindowActivated += windowService_WindowActivated;
		}

		private void OnWindowServiceHide(IWindowService s)
		{
			s.WindowActivated -= windowService_WindowActivated;
		}

		private readonly IDisposable serviceBinding;
		private string current;

		private readonly Dictionary<string, Tracker> statistics = new Dictionary<string, Tracker>();
	}
}
