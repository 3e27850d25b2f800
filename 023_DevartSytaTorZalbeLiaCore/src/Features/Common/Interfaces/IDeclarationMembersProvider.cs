/*
 * Returns the members under a declaration path, limited by a bit-set filter and search parameters.
 */
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common.Interfaces
{
	public interface IDeclarationMembersProvider
	{
		DeclarationModelListResult GetMembers(DeclarationPath path, BitSet membersFilter, ISearchStrategyParameters parameters);
	}
}
