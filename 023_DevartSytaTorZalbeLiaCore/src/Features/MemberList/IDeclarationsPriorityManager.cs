/*
 * Ranks declarations. It gives a priority table keyed by bit sets for a code context id, and a
 * comparer built from the syntax and code contexts and local owners. Owner-level comparison stays
 * off unless asked for.
 */
using System.Collections.Generic;
using Devart.Shell.Common;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;

namespace Devart.SytaTor.ZalbeLia.Core.Features.MemberList
{
	public interface IDeclarationsPriorityManager
	{
		IDictionary<BitSet, int> GetPrioritiesDictionary(CodeContexts contextId);

		IComparer<IDeclaration> GetComparer(ISyntaxContext syntaxContext, ICodeContext codeContext, LocalOwners localOwners, bool canCompareByOwnerLevel = false);
	}
}
