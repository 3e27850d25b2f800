/*
 * Extends an aliased completion result with flags and per-character policies that
 * RoutineCallGenerator fills in after formatting a routine call.
 */
using System.Collections.Generic;
using Devart.SytaTor.ZalbeLia;
namespace Devart.SytaTor.ZalbeLia
{
	internal class RoutineCallResult : AliasedResult
	{
		public bool CancelInput;

		public bool ShowParameters; 

		public List<Chars> Policies;

		public RoutineCallResult(string text, string alias, int caretOffset)
			:base(text, alias, caretOffset)
		{

		}
	}
}
