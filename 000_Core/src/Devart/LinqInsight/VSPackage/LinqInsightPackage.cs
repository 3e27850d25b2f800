using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using Devart.LinqInsight.Profiler;
using Devart.LinqInsight.VSPackage.UI;
using EnvDTE;
using LinqInsight.VisualStudio.Build;
using LinqInsight.VisualStudio.SourceInfo;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using VsExtensions;

namespace Devart.LinqInsight.VSPackage
{
	/// <summary>
	/// The Visual Studio package: Visual Studio creates it, sites it and calls Initialize, which
	/// registers its commands (run the LINQ query at the caret, open the LINQ Interactive and the
	/// profiler windows) with the host's command routing.
	/// </summary>
	[PackageRegistration(UseManagedResourcesOnly = true)]
	[ProvideToolWindow(typeof(LINQInteractiveWindowPane))]
	[ProvideToolWindow(typeof(ProfilerWindowPane))]
	[Guid(PackageGuidString)]
	public sealed class LinqInsightPackage : Package
	{
		public const string PackageGuidString = "3F0C7B9D-2E1A-4F6B-8C5D-9A7E1B2C3D4E";

		private App.WindowFrames.ToolWindowHost interactiveWindow;
		private App.WindowFrames.ToolWindowHost profilerWindow;
		private SolutionBuildListener buildListener;
		private StatusReporter statusReporter;
		private ServiceHolder<LINQInteractiveWindowPane> interactivePane;

		protected override void Initialize()
		{
			base.Initialize();
			var dte = GetService(typeof(SDTE)) as DTE;
			statusReporter = new StatusReporter(this);
			interactiveWindow = new App.WindowFrames.ToolWindowHost(this, typeof(LINQInteractiveWindowPane).GUID);
			profilerWindow = new App.WindowFrames.ToolWindowHost(this, typeof(ProfilerWindowPane).GUID);
			interactivePane = new ServiceHolder<LINQInteractiveWindowPane>(() => (LINQInteractiveWindowPane)FindToolWindow(typeof(LINQInteractiveWindowPane), 0, true));
			var buildManager = GetService(typeof(SVsSolutionBuildManager)) as IVsSolutionBuildManager;
			// Without a solution build manager (a host with no solutions) the run command stays
			// disabled.
			if (dte != null && buildManager != null)
				buildListener = new SolutionBuildListener(dte, new SourceCodeInfoProvider(this), buildManager, statusReporter, interactivePane, new ViewState(dte));

			var commands = GetService(typeof(IMenuCommandService)) as IMenuCommandService;
			if (commands != null)
			{
				commands.AddCommandSet1(CommandIds.RunQuery, OnRunQuery, OnRunQueryStatus);
				commands.AddCommandSet1(CommandIds.ShowInteractiveWindow, (sender, e) => interactiveWindow.ShowWindow(), null);
				commands.AddCommandSet1(CommandIds.ShowProfilerWindow, OnShowProfiler, null);
			}
		}

		private void OnRunQuery(object sender, EventArgs e)
		{
			try
			{
				buildListener.ExecuteActiveDocument();
			}
			catch (Exception exception)
			{
				statusReporter.Fqp8Lq4wYp(exception.Message);
			}
		}

		private void OnRunQueryStatus(object sender, EventArgs e)
		{
			((OleMenuCommand)sender).Enabled = buildListener != null && buildListener.CanExecute();
		}

		/// <summary>
		/// Programs that the debugger starts while the profiler window is open run under the
		/// profiler.
		/// </summary>
		private void OnShowProfiler(object sender, EventArgs e)
		{
			DebugLaunchHook.ProfilerEnabled = true;
			profilerWindow.ShowWindow();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (buildListener != null)
					buildListener.Dispose();
				interactiveWindow.Dispose();
				profilerWindow.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
