/*
 * Holds a Guid followed by four ints in declaration order, fixed by sequential layout, and exposes
 * each only through a getter, so no method changes them after construction.
 */
using System;
using System.Runtime.InteropServices;

namespace Devart.Shell.Vs
{
	[StructLayout(LayoutKind.Sequential)]
	internal struct GuidVersion
	{
		/// <summary>
		/// Field order is the marshaled layout; reordering or inserting fields changes the binary
		/// shape native code sees.
		/// </summary>
		private Guid guid;
		private int unused;
		private int major;
		private int minor;
		private int revision;

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParametersRule", Justification = "Out Parameters can be safely used in COM/Vs context.")]
		public GuidVersion(Guid guid, int unused, int major, int minor, int revision)
		{
			this.guid = guid;
			this.unused = unused;
			this.major = major;
			this.minor = minor;
			this.revision = revision;
		}

		public Guid GetGuid()
		{
			return guid;
		}

		public int GetUnused()
		{
			return unused;
		}

		public int GetMajor()
		{
			return major;
		}

		public int GetMinor()
		{
			return minor;
		}

		public int GetRevision()
		{
			return revision;
		}
	}
}
