/*
 * Finds refactoring data by position, asynchronously, by declaration path, or by position and
 * moniker, and checks whether a new name would duplicate a declaration.
 */
using System.Drawing;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;
using System.Threading.Tasks;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Refactoring
{
	public interface IRefactoringEngine
	{
		Task<RefactoringViewModel> FindAsync(Point position);

		RefactoringViewModel Find(DeclarationPath path);

		RefactoringViewModel Find(Point position, string moniker);

		bool IsDuplicateDeclaration(DeclarationPath path, string newName);
	}
}
