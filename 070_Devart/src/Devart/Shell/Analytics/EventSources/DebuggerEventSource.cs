using System;
using Devart.Shell;
using Devart.Shell.Analytics.EventSources;
using Devart.Shell.Debugger;

// ReSharper disable once CheckNamespace
using Devart.Shell.Analytics;

namespace Devart.Shell.Analytics.EventSources
{
	[AnalyticsEventSource]
	public sealed class DebuggerEventSource : IAnalyticsEventSource
	{
		public DebuggerEventSource()
		{
			// The show callback subscribes and the hide callback unsubscribes, so the handler is
			// attached only while the debugger service exists.
			serviceBinding = ServiceManager.DoWhenServiceCreated<IDebuggerService>(OnDebuggerServiceShow, OnDebuggerServiceHide);
		}

		public void Dispose()
		{
			serviceBinding?.Dispose();
		}

		private void DebuggerService_Started(object sender, DebugEventArgs e)
		{
			// Every debug session is tracked, not only the first one,
			// to analyze the user experience better.
			if (e.Context != null)
			{
				// A null context is skipped, so a session without one is not counted.
				ServiceManager.Analytics.TrackFeature("Debug." + e.Context.TargetType);
			}
		}

		private void OnDebuggerServiceShow(IDebuggerService s)
		{
			s.Started += DebuggerService_Started;
		}

		private void OnDebuggerServiceHide(IDebuggerService s)
		{
			s.Started -= DebuggerService_Started;
		}

		private readonly IDisposable serviceBinding;
	}
}
