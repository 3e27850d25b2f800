/*
 * Places this object in the debugger's launch-hook chain. When profiling is enabled and all
 * targets pass the base check, it rewrites each target before forwarding the launch, then passes
 * the results to the base class. SetNextHook must run first.
 */
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.LinqInsight.VSPackage
{
	[Guid("09535741-8CBA-4596-BBEE-E0F0862475C1")]
	[ComVisible(true)]
	public sealed class DebugLaunchHook100 : DebugLaunchHook, IVsDebugLaunchHook
	{
		private IVsDebugLaunchHook nextHook;

		public int IsProcessRecycleRequired(VsDebugTargetProcessInfo[] pProcessInfo)
		{
			// Only the first process entry is checked; returning S_OK there answers without asking
			// the next hook.
			if (DebugLaunchHook.IsProcessRecycleRequired(pProcessInfo[0]))
				return 0;

			return nextHook.IsProcessRecycleRequired(pProcessInfo);
		}

		public int OnLaunchDebugTargets(uint DebugTargetCount, VsDebugTargetInfo3[] pDebugTargets, VsDebugTargetProcessInfo[] pLaunchResults)
		{
			if (IsProfilerEnabled())
			{
				// Zero targets leave this false, so the launch is forwarded unchanged.
				bool supported = DebugTargetCount > 0;

				for (int i = 0; i < DebugTargetCount && supported; i++)
				{
					var target = pDebugTargets[i];
					supported &= DebugLaunchHook.IsTargetSupported(target.dlo, target.bstrRemoteMachine,
					  target.guidLaunchDebugEngine, target.dwDebugEngineCount, target.pDebugEngines);
				}
				if (supported)
				{
					for (int i = 0; i < DebugTargetCount; i++)
					{
						pDebugTargets[i].bstrEnv = DebugLaunchHook.MergeProcessEnv(pDebugTargets[i].bstrEnv);
						pDebugTargets[i].LaunchFlags = DebugLaunchHook.MergeLaunchFlags(pDebugTargets[i].LaunchFlags);
					}

					int hr = nextHook.OnLaunchDebugTargets(DebugTargetCount, pDebugTargets, pLaunchResults);

					// Runs after the next hook has filled pLaunchResults.
					OnAfterLaunchDebugTargets(DebugTargetCount, pLaunchResults, true);
					return hr;
				}
			}

			return nextHook.OnLaunchDebugTargets(DebugTargetCount, pDebugTargets, pLaunchResults);
		}

		public int SetNextHook(IVsDebugLaunchHook pNextHook)
		{
			nextHook = pNextHook;
			return 0;
		}
	}
}
