using System;
using System.Collections.Generic;

namespace Devart.SytaTor.ScriptSupport
{
	/// <summary>
	/// Represents a connection to a single location of database objects.
	/// </summary>
	public class ScriptObjectSourceConnection : IDbObjectSourceConnection
	{
		/// <summary>
		/// Creates a new objetc.
		/// </summary>
		public ScriptObjectSourceConnection(IDbSource source, ILocation location)
		{
			Source = source;
			// Starts empty and is never null; callers fill it.
			DefaultOwners = new Dictionary<DbObjectType, string>();
			Location = location;
		}

		/// <summary>
		/// The database that serves a source of objects.
		/// </summary>
		public IDbSource Source { get; private set; }

		/// <summary>
		/// The location group that serves a source of objects.
		/// </summary>
		public ILocation Location { get; private set; }

		public bool IsOpened
		{
			// A script needs no live server, so the connection always reports open and Open and
			// Close do nothing.
			get { return true; }
		}

		public void Open()
		{
		}

		public void Close()
		{
		}

		public bool IsSameLocation(ILocation location)
		{
			// Two locations count as the same only when their monikers are equal; a null location
			// throws.
			return location.Moniker == Location.Moniker;
		}

        public Dictionary<DbObjectType, String> DefaultOwners { get; private set; }

		public IDbObjectModel InitialServer { get; set; }
	}
}
