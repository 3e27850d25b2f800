/*
 * Wraps one shell command UI context so the base UIContext can switch it through the selection
 * monitor: the constructor fetches IVsMonitorSelection and turns the id into a cookie, and
 * Activate, Deactivate and IsActive each pass that cookie back to the monitor.
 */
using System;
using Devart.Shell;
using Devart.Shell.Vs;
using System.Diagnostics;
using Microsoft.VisualStudio.Shell.Interop;

[DebuggerDisplay("Name={Name}, ID={Id}")]
internal sealed class CommandUIContext : UIContext
{
	private IVsMonitorSelection monitor;
	private uint cookie;

	public CommandUIContext(Guid id, string name, UIContextCollection collection, IVsServiceProvider serviceProvider)
		: base(collection, name, id)
	{
		this.monitor = serviceProvider.GetService(typeof(SVsShellMonitorSelection)) as IVsMonitorSelection;
		// An empty id skips the lookup, so the cookie stays 0.
		if (id != Guid.Empty) 
			this.monitor.GetCmdUIContextCookie(ref id, out this.cookie);
	}

	protected override void Activate()
	{
		this.monitor.SetCmdUIContext(cookie, 1);
	}

	protected override void Deactivate()
	{
		this.monitor.SetCmdUIContext(cookie, 0);
	}

	public override bool IsActive
	{
		get
		{
			int active;
			this.monitor.IsCmdUIContextActive(cookie, out active);
			if (active == 0)
				return false;
			return true;
		}
	}

	internal uint GetContextCookie()
	{
		return cookie;
	}
}
