/*
 * Tracks distinct user ids sharing one tunnel object: adding any id starts it when nUL returns
 * false, and removing the last id calls aUy.
 */
using System;
using System.Collections.Generic;

using Devart.SytaTor;

namespace QZ
{
    internal class PlinkTunnelUsage : IDisposable
    {
        public PlinkTunnelUsage(IPlinkArgument argument)
		{
			this.tunnel = new wUk(argument);
		}
		public void Dispose()
		{
			this.tunnel.Dispose();
		}
		public bool IsUnused
		{
			get
			{
				return this.users.Count == 0;
			}
		}
		public void AddUser(int id)
		{
			// Duplicate ids collapse in the set, so one RemoveUser call undoes repeated adds.
			this.users.Add(id);
			this.EnsureStarted();
		}
		public void RemoveUser(int id)
		{
			this.users.Remove(id);
			if (this.IsUnused)
			{
				this.tunnel.aUy();
			}
		}
		private void EnsureStarted()
		{
			if (!this.tunnel.nUL())
			{
				this.tunnel.PU2();
			}
		}

		private wUk tunnel;
		private HashSet<int> users = new HashSet<int>();
    }
}
