/*
 * Event argument types for pending breakpoint notifications. The base pairs the debugger's
 * IBreakpoint with its VsDebugPendingBreakpoint. One derived type adds the bound breakpoint and
 * another adds the error breakpoint. Setters are private, so every value is fixed at construction.
 */
using System;
using System.Reflection;
using Microsoft.VisualStudio.Debugger.Interop;
using Devart.Shell.Debugger;

namespace Devart.Shell.Vs {
	[Obfuscation(Exclude = true, ApplyToMembers = false)]
	public class PendingBreakpointEventArgs : EventArgs {

		/// <summary>
		/// Both references are stored as given and may be null.
		/// </summary>
		public PendingBreakpointEventArgs(IBreakpoint realBreakpoint, VsDebugPendingBreakpoint vsBreakpoint) {
			this.RealBreakpoint = realBreakpoint;
			this.VsBreakpoint = vsBreakpoint;
		}

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		public IBreakpoint RealBreakpoint {
			get { return realBreakpoint; }
			private set { realBreakpoint = value; }
		}

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		public VsDebugPendingBreakpoint VsBreakpoint {
			get { return vsBreakpoint; }
			private set { vsBreakpoint = value; }
		}

		IBreakpoint realBreakpoint;
		VsDebugPendingBreakpoint vsBreakpoint;
	}

	[Obfuscation(Exclude = true, ApplyToMembers = false)]
	public class BreakpointBoundEventArgs : PendingBreakpointEventArgs {

		public BreakpointBoundEventArgs(IBreakpoint realBreakpoint, VsDebugPendingBreakpoint vsBreakpoint, 
			IDebugBoundBreakpoint2 boundBP)
		  : base(realBreakpoint, vsBreakpoint)  {
			// Used when a pending breakpoint binds and carries the resulting bound breakpoint.
			this.BoundBreakpoint = boundBP;
		}

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		public IDebugBoundBreakpoint2 BoundBreakpoint {
			get { return this.boundBreakpoint; }
			private set { boundBreakpoint = value; }
		}

		IDebugBoundBreakpoint2 boundBreakpoint;
	}

	[Obfuscation(Exclude = true, ApplyToMembers = false)]
	public class BreakpointErrorEventArgs : PendingBreakpointEventArgs {

		public BreakpointErrorEventArgs(IBreakpoint realBreakpoint, VsDebugPendingBreakpoint vsBreakpoint,
			IDebugErrorBreakpoint2 errorBP)
		  : base(realBreakpoint, vsBreakpoint) {
			// Used when binding fails and carries the error breakpoint describing the failure.
			this.ErrorBreakpoint = errorBP;
		}

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		public IDebugErrorBreakpoint2 ErrorBreakpoint {
			get { return this.errorBreakpoint; }
			private set { errorBreakpoint = value; }
		}

		IDebugErrorBreakpoint2 errorBreakpoint;
	}
}
