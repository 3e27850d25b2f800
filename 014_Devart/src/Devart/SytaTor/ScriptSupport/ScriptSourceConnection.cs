/*
 * Wraps a script-based object source as a connection that needs no real opening. It keeps the
 * source, a location and a default-owner map set once at construction, and reports itself open at
 * all times.
 */
using System.Collections.Generic;
using Devart.SytaTor;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.ScriptSupport
{
	class ScriptSourceConnection : IDbObjectSourceConnection
	{
		private IDbSource m_source;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ScriptSourceConnection(IDbSource source, ILocation location)
		{
			Source = source;
			// Starts empty; the setter is private, so callers can only add entries to this one
			// dictionary.
			DefaultOwners = new Dictionary<DbObjectType, string>();
			Location = location;
		}

		public IDbSource Source
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return m_source;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set
			{
				m_source = value;
			}
		}

		public ILocation Location { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

		/// <summary>
		/// Always true, so callers never need to call Open first.
		/// </summary>
		public bool IsOpened { [MethodImpl(MethodImplOptions.NoInlining)] get { return true; } }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Open()
		{
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Close()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsSameLocation(ILocation o)
		{
			// Matches on Moniker only.
			return o.Moniker == Location.Moniker;
		}

		public Dictionary<DbObjectType, string> DefaultOwners { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

		/// <summary>
		/// Not set by the constructor; null until a caller assigns it.
		/// </summary>
		public IDbObjectModel InitialServer { get; set; }
	}
}
