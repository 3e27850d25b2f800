/*
 * Describes where a piece of script lives: a moniker, a text span, a provider id and a location
 * type, which is File by default. CreateNested builds child locations that link back to their
 * parent.
 */
using Devart.Shell;
using Devart.Shell.Interfaces;
using Devart.Shell.Utils;
using System;

namespace Devart.SytaTor.ScriptSupport
{
	public class ScriptLocation : IScriptLocation
	{
		private string moniker;

		private TextSpan span;

		/// <summary>
		/// Leaves the moniker and span at their defaults and ProviderId empty.
		/// </summary>
		public ScriptLocation()
		{
		}

		public ScriptLocation(string moniker, TextSpan span, Guid providerId)
		{
			this.moniker = moniker;
			this.span = span;
			ProviderId = providerId;
		}

		/// <summary>
		/// This body runs after the chained constructor, so the given type replaces the File
		/// default.
		/// </summary>
		public ScriptLocation(Guid providerId, string moniker, TextSpan span, LocationType type) : this(moniker, span, providerId)
		{
			this.type = type;
		}

		private LocationType type = LocationType.File;

		public Guid ProviderId { get; set; }

		public ILocation Parent { get; set; }

		public IScriptLocation CreateNested(TextSpan span)
		{
			// The child keeps this provider, moniker and type, and only the span changes.
			return new ScriptLocation(ProviderId, moniker, span, type) { Parent = this };
		}

		public LocationType Type
		{
			get
			{
				// File unless the location was made with another type (an editor's script).
				return type;
			}
		}

		public string Moniker
		{
			get
			{
				return this.moniker;
			}
			set
			{
				this.moniker = value;
			}
		}

		public TextSpan Span
		{
			get
			{
				return this.span;
			}
			set
			{
				this.span = value;
			}
		}
	}
}
