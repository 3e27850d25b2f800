/*
 * Runs the reference search for a rename as a background progress operation. Both public
 * constructors go through the private one, which stores the engine, options and default owners and
 * sets the syntax-error message. One then records a caret position, with default owners taken from
 * the environment at that position; the other records a known declaration. DoOperation picks the
 * matching Find overload, and OnCompleted hands the result to listeners through e.Parameter.
 */
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.Shell;
using System.Windows.Forms;

namespace Devart.SytaTor.ZalbeLia.Refactor
{
    class RefactoringProgressOperation : BaseTreeReceiverOperation
    {
        RefactoringEngine engine;
        Point position;
        RenameOptions options;
        IDefaultNameMap defaultOwners;
        IDeclaration declaration;

        RefactoringResult result;

        public RefactoringProgressOperation(RefactoringEngine engine, IZalbeLiaEnvironmentDescriptor environment, Point position, RenameOptions options) :
            this(engine, options, environment.GetDefaultOwners(position))
        {
            this.position = position;
        }
        public RefactoringProgressOperation(RefactoringEngine engine, IDeclaration declaration, RenameOptions options, IDefaultNameMap defaultOwners) :
            this(engine, options, defaultOwners)
        {
            this.declaration = declaration;
        }
        RefactoringProgressOperation(RefactoringEngine engine, RenameOptions options, IDefaultNameMap defaultOwners)
        {
            OnProgressChanged(-1);
            this.engine = engine;
            this.options = options;
            this.defaultOwners = defaultOwners;
            this.SyntaxErrorMessage = ZalbeLiaSR.RefactoringImpossibleDueToError;
        }

        protected override void OnCompleted(AsyncOperationEventArgs e)
        {
            // A null result, which Find returns when nothing renamable is found, is passed on as
            // is.
            e.Parameter = result;
            base.OnCompleted(e);
        }

        protected override void DoOperation()
        {
            ProgressStyle = ProgressBarStyle.Marquee;
            ProgressName = ZalbeLiaSR.ResolvingReferencesMessage;
            // A missing declaration means the operation was built from a position, so the search
            // starts there.
            result = declaration == null ? engine.Find(position, options, defaultOwners) : engine.Find(declaration, options, defaultOwners);
        }
    }
}
