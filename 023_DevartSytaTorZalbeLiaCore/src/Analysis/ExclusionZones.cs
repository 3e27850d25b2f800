/*
 * Pairs a sequence of exclusion zones with one overall text span. Both are stored as given and
 * exposed read-only, and the zone sequence is kept by reference rather than copied.
 */
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Core.Analysis
{
	internal class ExclusionZones
	{
		private readonly IEnumerable<ExclusionZone> zones;

		private readonly TextSpan               span;

		public                                  ExclusionZones(IEnumerable<ExclusionZone> zones, TextSpan span)
		{
			this.zones  = zones;
			this.span   = span;
		}

		public IEnumerable<ExclusionZone>       Zones
		{
			get
			{
				return this.zones;
			}
		}

		public TextSpan                         Span
		{
			get
			{
				return this.span;
			}
		}
	}
}
