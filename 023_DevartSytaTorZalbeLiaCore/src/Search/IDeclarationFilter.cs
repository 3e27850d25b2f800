/*
 * Filters declarations: Init takes the whole candidate list and IsAllowed judges one declaration
 * at a time.
 */
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.Core.Search
{
	public interface IDeclarationFilter
	{
		bool IsSingleScopeFilter { get; }

		void Init(IEnumerable<IDeclaration> wholeList);

		bool IsAllowed(IDeclaration declaration);
	}
}
