/*
 * Shares one PlinkProcess among clients identified by integer ids: Attach registers an id and
 * starts the process if it is not running, and Detach stops it once the last id is removed.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor;
namespace Devart.SytaTor.Connectivity
{
	internal class SharedPlinkProcess : IDisposable
	{
		private PlinkProcess process;
		private HashSet<int> clients = new HashSet<int>();
		public SharedPlinkProcess(IPlinkArgument argument)
		{
			process = new PlinkProcess(argument);
		}
		public void Dispose()
		{
			process.Dispose();
		}
		public bool HasNoClients
		{
			get
			{
				return clients.Count == 0;
			}
		}
		public void Attach(int client)
		{
			// A duplicate id is stored once, so a single Detach removes it.
			clients.Add(client);
			EnsureStarted();
		}
		public void Detach(int client)
		{
			clients.Remove(client);
			if (HasNoClients)
			{
				process.Stop();
			}
		}
		private void EnsureStarted()
		{
			if (!process.IsRunning)
			{
				process.Start();
			}
		}
	}
}
