/*
 * Runs the search for a rename's references as an asynchronous operation. One public constructor
 * starts from a point and the other from a known declaration. DoOperation resolves through the
 * refactorer, and OnCompleted hands the RefactoringResult to listeners as the event parameter.
 */
using System.Drawing;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia.Refactor;
using Devart.Shell;
using RenameRefactoring;

namespace RenameOperations {
	class RenameOperation : BaseTreeReceiverOperation
	{
		RenameRefactorer refactorer;
		Point position;
		RenameOptions options;
		IDefaultNameMap defaultOwners;
		IDeclaration declaration;
		RefactoringResult result;
		public RenameOperation(RenameRefactorer refactorer, IZalbeLiaEnvironmentDescriptor environment, Point position, RenameOptions options)
			: this(refactorer, options, environment.GetDefaultOwners(position))
		{
			this.position = position;
		}
		public RenameOperation(RenameRefactorer refactorer, IDeclaration declaration, RenameOptions options, IDefaultNameMap defaultOwners)
			: this(refactorer, options, defaultOwners)
		{
			this.declaration = declaration;
		}
		RenameOperation(RenameRefactorer refactorer, RenameOptions options, IDefaultNameMap defaultOwners)
		{
			// The private constructor sets up the progress state and the error message shared by
			// both public constructors.
			OnProgressChanged(-1);
			this.refactorer = refactorer;
			this.options = options;
			this.defaultOwners = defaultOwners;
			SyntaxErrorMessage = ZalbeLiaSR.RefactoringImpossibleDueToError;
		}
		protected override void OnCompleted(AsyncOperationEventArgs e)
		{
			// The result is null when no declaration that can be renamed was found.
			e.Parameter = result;
			base.OnCompleted(e);
		}
		protected override void DoOperation()
		{
			ProgressStyle = ProgressBarStyle.Marquee;
			ProgressName = ZalbeLiaSR.ResolvingReferencesMessage;
			// A null declaration means the position constructor was used, so the declaration is
			// first looked up at that point.
			result = declaration == null ?
				refactorer.RefactorAt(position, options, defaultOwners) :
				refactorer.Refactor(declaration, options, defaultOwners);
		}
	}
}
