/*
 * Keeps one main text span and any number of extra spans, and returns them as one sequence with
 * the main span first.
 */
using Devart.Shell;
using System.Collections.Generic;
using System.Linq;
namespace Devart.SytaTor.ZalbeLia.Core.Analysis
{
	internal class ExclusionZone
	{
		private readonly TextSpan                      mainSpan;

		private readonly IEnumerable<TextSpan>         additionalSpans;

		public                                         ExclusionZone(TextSpan mainSpan, IEnumerable<TextSpan> additionalSpans)
		{
			this.mainSpan         = mainSpan;
			// ToArray copies the extra spans, so later changes to the caller's sequence do not
			// change this zone.
			this.additionalSpans  = additionalSpans.ToArray<TextSpan>();
		}

		public IEnumerable<TextSpan>                   GetSpans()
		{
			yield return this.mainSpan;
			foreach (TextSpan item  in this.additionalSpans)
			{
				yield return item;
			}
			yield break;
		}
	}
}
