using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.LinqInsight.VSPackage
{
	/// <summary>
	/// Starts the programs that the debugger launches under the package's profiler while the
	/// profiler window is open: the CLR profiling variables are added to their environment.
	/// </summary>
	public class DebugLaunchHook
	{
		internal static readonly Guid ProfilerClsid = new Guid("0B2E5E0F-5D46-4E3A-9A43-2C7C4A1E6F11");
		private static readonly Guid ManagedEngine = new Guid("449EC4CC-30D2-4032-9256-EE18EB41B62B");
		private static readonly Guid ManagedOnlyEngine = new Guid("F200A7E7-DEA5-11D0-B854-00A0244A1DE2");
		private static readonly List<uint> profiledProcesses = new List<uint>();

		internal static bool ProfilerEnabled { get; set; }

		internal static IList<uint> ProfiledProcesses
		{
			get { return profiledProcesses; }
		}

		protected bool IsProfilerEnabled()
		{
			return ProfilerEnabled;
		}

		internal static bool IsProcessRecycleRequired(VsDebugTargetProcessInfo processInfo)
		{
			return false;
		}

		/// <summary>
		/// A program started on this machine with a managed debug engine.
		/// </summary>
		internal static bool IsTargetSupported(uint launchOperation, string remoteMachine, Guid launchEngine, uint engineCount, IntPtr engines)
		{
			if (launchOperation != (uint)DEBUG_LAUNCH_OPERATION.DLO_CreateProcess || !string.IsNullOrEmpty(remoteMachine))
				return false;
			if (launchEngine == ManagedEngine || launchEngine == ManagedOnlyEngine)
				return true;
			for (int i = 0; i < engineCount && engines != IntPtr.Zero; i++)
			{
				var bytes = new byte[16];
				System.Runtime.InteropServices.Marshal.Copy(engines + i * 16, bytes, 0, 16);
				var engine = new Guid(bytes);
				if (engine == ManagedEngine || engine == ManagedOnlyEngine)
					return true;
			}
			return false;
		}

		/// <summary>
		/// The environment block ("name=value" entries, each ended by a null character) with the
		/// profiler's variables set.
		/// </summary>
		internal static string MergeProcessEnv(string environment)
		{
			var entries = new List<string>();
			if (string.IsNullOrEmpty(environment))
				entries.AddRange(Environment.GetEnvironmentVariables().Keys.Cast<string>().Select(k => k + "=" + Environment.GetEnvironmentVariable(k)));
			else
				entries.AddRange(environment.Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries));
			var profiler = new Dictionary<string, string>
			{
				{ "COR_ENABLE_PROFILING", "1" },
				{ "COR_PROFILER", ProfilerClsid.ToString("B") },
				{ "COR_PROFILER_PATH", System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(DebugLaunchHook).Assembly.Location), "LinqInsightProfiler.dll") },
			};
			entries.RemoveAll(e => profiler.Keys.Any(k => e.StartsWith(k + "=", StringComparison.OrdinalIgnoreCase)));
			entries.AddRange(profiler.Select(p => p.Key + "=" + p.Value));
			return string.Join("\0", entries) + "\0\0";
		}

		internal static uint MergeLaunchFlags(uint launchFlags)
		{
			return launchFlags;
		}

		/// <summary>
		/// Keeps the ids of the processes started under the profiler.
		/// </summary>
		protected void OnAfterLaunchDebugTargets(uint targetCount, VsDebugTargetProcessInfo[] launchResults, bool profiled)
		{
			if (!profiled || launchResults == null)
				return;
			for (int i = 0; i < targetCount && i < launchResults.Length; i++)
				profiledProcesses.Add(launchResults[i].dwProcessId);
		}
	}
}
