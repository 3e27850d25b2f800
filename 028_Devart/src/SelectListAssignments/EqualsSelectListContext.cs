/*
 * Provides a select-list expression context that overrides ForbiddenAutoCommitCharacters.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace SelectListAssignments
{
	internal class EqualsSelectListContext : SelectListExpressionContext
	{
		/// <summary>
		/// Each instance owns this list, which holds only '='. The getter returns this same
		/// instance every time.
		/// </summary>
		private List<char> forbiddenAutoCommitCharacters = new List<char>
		{
			'='
		};

		public override List<char> ForbiddenAutoCommitCharacters
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.forbiddenAutoCommitCharacters;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public EqualsSelectListContext(CodeContexts name)
			: base(name)
		{
		}
	}
}
