using System.Collections.Generic;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Generators;

namespace Devart.SytaTor.ZalbeLia.Core.Features.MemberList
{
	/// <summary>
	/// Holds what a completion produced: the text to insert, an optional alias, the caret offset
	/// and routine-call details, which are null or false when the generator gives none.
	/// </summary>
	public class CompletionResultModel
	{
		
		public string Text { get; set; }

		
		public string Alias { get; set; }

		
		public List<CharInputPolicy> CharInputPolicies { get; set; }

		
		public int Offset { get; set; }

		
		public bool ShowParameters { get; set; }

		
		public bool CancelInput { get; set; }
	}
}
