/*
 * Defines one engine class per supported version of the external merge application, each with a
 * fixed ProgId and its own static install path. IsInstalled asks
 * DiffNativeEngine.QueryInstallLocation to fill that path from the GUID of the version's COM
 * application class, then reports whether the path is non-empty. ExecutablePath returns whatever
 * the last query stored. The merge control chooses its interop path by which of these classes it
 * receives.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Devart.Common;

namespace Devart.Shell.TextCompare
{
	sealed class DiffAraxisMergeEngine : DiffNativeEngine
	{
		private static string installPath;

		public DiffAraxisMergeEngine()
		{
			this.ProgId = "AraxisMerge60";
		}

		internal static bool IsInstalled
		{
			get
			{
				DiffNativeEngine.QueryInstallLocation(ref installPath, typeof(Araxis.Merge60.Application).GUID);
				// The static field is shared by all instances of this class, so one query's result
				// serves every instance.
				return !string.IsNullOrEmpty(installPath);
			}
		}

		protected override string ExecutablePath
		{
			get { return installPath; }
		}
	}

	sealed class DiffAraxisMergeEngine65 : DiffNativeEngine
	{
		private static string installPath;

		public DiffAraxisMergeEngine65()
		{
			this.ProgId = "AraxisMerge65";
		}

		internal static bool IsInstalled
		{
			get
			{
				DiffNativeEngine.QueryInstallLocation(ref installPath, typeof(Araxis.Merge65.Application).GUID);
				return !string.IsNullOrEmpty(installPath);
			}
		}

		protected override string ExecutablePath
		{
			get { return installPath; }
		}
	}

	sealed class DiffAraxisMergeEngine70 : DiffNativeEngine
	{
		private static string installPath;

		public DiffAraxisMergeEngine70()
		{
			this.ProgId = "AraxisMerge70";
		}

		internal static bool IsInstalled
		{
			get
			{
				DiffNativeEngine.QueryInstallLocation(ref installPath, typeof(Araxis.Merge70.Application).GUID);
				return !string.IsNullOrEmpty(installPath);
			}
		}

		protected override string ExecutablePath
		{
			get { return installPath; }
		}
	}
	/// <summary>
	/// Shares the AraxisMerge70 ProgId with DiffAraxisMergeEngine70 but checks installation through
	/// the Application2 class GUID.
	/// </summary>
	sealed class DiffAraxisMergeEngine70Silent : DiffNativeEngine
	{
		private static string installPath;

		public DiffAraxisMergeEngine70Silent()
		{
			this.ProgId = "AraxisMerge70";
		}

		internal static bool IsInstalled
		{
			get
			{
				DiffNativeEngine.QueryInstallLocation(ref installPath, typeof(Araxis.Merge70.Application2).GUID);
				return !string.IsNullOrEmpty(installPath);
			}
		}

		protected override string ExecutablePath
		{
			get { return installPath; }
		}
	}
}
