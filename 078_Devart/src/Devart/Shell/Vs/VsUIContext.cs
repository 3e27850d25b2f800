/*
 * Binds one named shell UI context to an IDE command UI context cookie. Activating, deactivating
 * or querying it sets or reads the IDE's own context state.
 */
using System;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Devart.Shell.Utils;

namespace Devart.Shell.Vs {
    sealed class VsUIContext : UIContext {
		private IVsMonitorSelection monitorSelection;
		private uint contextCookie;

		public VsUIContext(Guid id, string name, UIContextCollection collection, IVsServiceProvider serviceProvider) 
            : base(collection, name, id)
        {
			this.monitorSelection = serviceProvider.GetService(typeof(SVsShellMonitorSelection)) as IVsMonitorSelection;
			// An empty id gets no cookie, which leaves contextCookie at 0 for every later call.
			if (id != Guid.Empty)
				this.monitorSelection.GetCmdUIContextCookie(ref id, out this.contextCookie);
		}

		protected override void Activate() {
			this.monitorSelection.SetCmdUIContext(this.contextCookie, 1);
		}

		protected override void Deactivate() {
			this.monitorSelection.SetCmdUIContext(this.contextCookie, 0);
		}

		public override bool IsActive {
			get {
                // Any non-zero flag counts as active.
                int pfActive;
				this.monitorSelection.IsCmdUIContextActive(this.contextCookie, out pfActive);
				if (pfActive == 0)
					return false;
				return true;
			}
		}

		internal uint Cookie {
			get { return this.contextCookie; }
		}
    }
}
