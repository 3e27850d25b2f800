using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;

namespace Devart.LinqInsight.Profiler
{
	/// <summary>
	/// The profiler tool window: the processes that run under the profiler and the stack filter
	/// that hides system frames from the operations they report.
	/// </summary>
	[Guid("7C2B9E41-6A3D-4F58-B1E0-2D4C6A8F9B14")]
	public sealed class ProfilerWindowPane : ToolWindowPane
	{
		private readonly ListBox processes = new ListBox { Dock = DockStyle.Fill };

		public ProfilerWindowPane() : base(null)
		{
			Caption = "LINQ Profiler";
			Filter = FrameFilterFactory.Create();
		}

		internal DTO.FilterSnapshot Filter { get; private set; }

		public override IWin32Window Window
		{
			get
			{
				processes.Items.Clear();
				foreach (uint id in VSPackage.DebugLaunchHook.ProfiledProcesses)
					processes.Items.Add(id);
				return processes;
			}
		}
	}
}
