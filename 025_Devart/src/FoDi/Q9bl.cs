/*
 * Forwards the two host calls to an n9bg handler chosen by the host manager's host type. Handlers
 * exist only for Visual Studio and NetBeans.
 */
namespace FoDi
{
	using Devart.SytaTor;
	using Devart.SytaTor.ZalbeLia;
	using System;
	using System.Collections.Generic;

	internal class Q9bl : n9bg, IDisposable
	{
		private Dictionary<ZalbeLiaHostType, n9bg> handlers = new Dictionary<ZalbeLiaHostType, n9bg>();

		public Q9bl()
		{
			this.handlers.Add(ZalbeLiaHostType.VisualStudio, new J9bz());
			this.handlers.Add(ZalbeLiaHostType.NetBeans, new i9JK());
		}

		public void l9Fy(IHostManager hostManager)
		{
			ZalbeLiaHostType key = hostManager.Host.HostType;
			// A host type with no handler throws KeyNotFoundException.
			this.handlers[key].l9Fy(hostManager);
		}

		public void u9Fd(IHostManager hostManager)
		{
			ZalbeLiaHostType key = hostManager.Host.HostType;
			this.handlers[key].u9Fd(hostManager);
		}

		public void Dispose()
		{
			foreach (n9bg current in this.handlers.Values)
			{
				current.Dispose();
			}
			this.handlers.Clear();
		}
	}
}
