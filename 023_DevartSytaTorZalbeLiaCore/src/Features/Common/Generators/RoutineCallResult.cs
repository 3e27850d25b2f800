/*
 * Extends an aliased completion result with flags to cancel input and show parameters, plus a list
 * of character input policies.
 */
using System.Collections.Generic;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common.Generators
{
	internal class RoutineCallResult: AliasedResult
	{
		public RoutineCallResult(string text, string alias, int caretOffset) :
			base(text, alias, caretOffset)
		{
		}

		public bool CancelInput { get; set; }

		public bool ShowParameters { get; set; }

		public List<CharInputPolicy> Policies { get; set; }
	}
}
