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
	public class ScriptLocation : ILocation
	{
		private string moniker;

		private TextSpan span;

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
