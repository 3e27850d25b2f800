/*
 * Completion result for a routine call: the inherited text, alias and caret offset, plus
 * input-cancel and show-parameters flags and a list of completion policies.
 */
using System.Collections.Generic;
using Devart.SytaTor.Utils;
using CompletionPolicies;

namespace Devart.SytaTor.ZalbeLia
{
	internal class RoutineCallResult : AliasedResult
	{
		public bool CancelInput;
		public bool ShowParameters;
		public System.Collections.Generic.List<CompletionPolicy> Policies;

		public RoutineCallResult(string text, string alias, int caretOffset)
			: base(text, alias, caretOffset)
		{

		}
	}
}
