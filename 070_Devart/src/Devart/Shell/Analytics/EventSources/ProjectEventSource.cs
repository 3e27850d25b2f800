/*
 * Reports a "Project.Added" feature event to analytics each time the project service raises
 * ProjectAdded. The constructor registers a show callback that subscribes the handler and a hide
 * callback that unsubscribes it, and Dispose releases that registration.
 */
using System;
using Devart.Shell;
using Devart.Shell.Analytics.EventSources;

// ReSharper disable once CheckNamespace
using Devart.Shell.Analytics;

namespace Devart.Shell.Analytics.EventSources
{
	[AnalyticsEventSource]
	public sealed class ProjectEventSource : IAnalyticsEventSource
	{
		public ProjectEventSource()
		{
			serviceBinding = ServiceManager.DoWhenServiceCreated<IProjectService>(OnProjectServiceShow, OnProjectServiceHide);
		}

		public void Dispose()
		{
			serviceBinding?.Dispose();
		}

		private void ProjectService_ProjectAdded(IProject project)
		{
			ServiceManager.Analytics.TrackFeature("Project.Added");
		}

		private void OnProjectServiceShow(IProjectService s)
		{
			s.ProjectAdded += ProjectService_ProjectAdded;
		}

		private void OnProjectServiceHide(IProjectService s)
		{
			s.ProjectAdded -= ProjectService_ProjectAdded;
		}

		private IDisposable serviceBinding;
	}
}
