/*
 * Event data pairing two objects, stored as connection and command, that are fixed at construction
 * and returned unchanged by the getters.
 */
using System;

namespace Devart.Data.Oracle
{
	internal class ConnectionEventArgs : EventArgs
	{
		private s connection;
		private v command;

		internal ConnectionEventArgs(s hsa, v hsc)
		{
			this.connection = hsa;
			this.command = hsc;
		}

		public s GetConnection()
		{
			return this.connection;
		}

		public v GetCommand()
		{
			return this.command;
		}
	}
}
