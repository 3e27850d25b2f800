using Devart.Shell;
using Devart.Shell.Interfaces;
using Devart.Shell.Utils;
using System;

namespace Devart.SytaTor.ScriptSupport
{
	/// <summary>
	/// Location inside a script file; Type is fixed, so only Moniker and Span vary between
	/// instances.
	/// </summary>
	public class ScriptLocation : IScriptLocation
	{
		private string moniker;

		private TextSpan span;

		public ScriptLocation()
		{
		}

		public ScriptLocation(string moniker, TextSpan span, Guid providerId)
		{
			this.moniker = moniker;
			this.span = span;
			ProviderId = providerId;
		}

		public ScriptLocation(Guid providerId, string moniker, TextSpan span, LocationType type) : this(moniker, span, providerId)
		{
		}

		public Guid ProviderId { get; set; }

		public ILocation Parent { get; set; }

		public IScriptLocation CreateNested(TextSpan span)
		{
			return new ScriptLocation(moniker, span, ProviderId) { Parent = this };
		}

		public LocationType Type
		{
			get
			{
				// Always File, regardless of what Moniker holds.
				return LocationType.File;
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
