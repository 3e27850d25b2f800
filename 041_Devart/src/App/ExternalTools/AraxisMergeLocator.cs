using System.Runtime.CompilerServices;
using GCnTZepAXgp20gJe6a;

namespace App.ExternalTools
{
	internal sealed class AraxisMergeLocator : ExecutableLocatorBase
	{
private	static string executablePath;
		/// <summary>
		/// Constructor
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public AraxisMergeLocator() : base()
		{
HdcP9mSmU = "AraxisMerge70";
		}

		/// <summary>
		/// Looks up the application path by the class id of the automation object
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool TryLoadInstallPath()
		{
			// The install path is resolved from the GUID of the automation class and stored in the
			// static field, so all instances share it.
			mFvr9onu0(ref executablePath, typeof(Araxis.Merge70.Application2).GUID);
			// An empty or null path means the tool was not found.
			return !string.IsNullOrEmpty(executablePath);
		}

		/// <summary>
		/// Executable path
		/// </summary>
		protected override string ExecutablePath
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return executablePath; }
		}
	}
}
