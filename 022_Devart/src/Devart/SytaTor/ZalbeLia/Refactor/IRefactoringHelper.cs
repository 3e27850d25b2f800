/*
 * Rename helper contract: validate a new name for a type set, build a text address from a path and
 * a location, list refactor items, and check whether a rename is allowed.
 */
using System.Collections.Generic;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;
using Devart.SytaTor.ZalbeLia.Core.Features.Refactoring;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.Refactor
{
    public interface IRefactoringHelper
	{
		string Validate(string newName, BitSet type);

		ITextAddress CreateAddress(DeclarationPath path, IScriptLocation location);

		IEnumerable<IRefactorItem> GetRefactorItems(RefactoringViewModel viewModel);

		bool IsRenameAllowed(RefactoringViewModel viewModel);
	}
}
