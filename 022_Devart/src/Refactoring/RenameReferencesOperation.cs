/*
 * Runs a rename-references refactoring as an asynchronous operation: the constructor captures the
 * engine, location, options and the default owners for that location, DoOperation asks the engine
 * for the result, and OnCompleted puts that result into args.Parameter before the base completion
 * handling runs.
 */
namespace Refactoring
{
	using Devart.SytaTor;
	using Devart.SytaTor.LanguageService;
	using Devart.SytaTor.ZalbeLia.Refactor;
	using System.Drawing;
	using System.Windows.Forms;
	internal class RenameReferencesOperation : BaseTreeReceiverOperation
	{
		private UvJUl1dy2jCqRRtJGh.RefactoringEngine refactoringEngine;
		private System.Drawing.Point location;
		private RenameOptions options;
		private RefactoringResult result;
		private IDefaultNameMap defaultOwners;
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public RenameReferencesOperation(UvJUl1dy2jCqRRtJGh.RefactoringEngine engine, IZalbeLiaEnvironmentDescriptor environment, System.Drawing.Point location, RenameOptions options)
		{
			base.OnProgressChanged(-1);
			refactoringEngine = engine;
			this.location = location;
			this.options = options;
			// Default owners are resolved once here from the environment, before the operation
			// runs, and reused by DoOperation.
			defaultOwners = environment.GetDefaultOwners(location);
			base.SyntaxErrorMessage = Devart.SytaTor.ZalbeLiaSR.RefactoringImpossibleDueToError;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void OnCompleted(Devart.Shell.AsyncOperationEventArgs args)
		{
			args.Parameter = result;
			base.OnCompleted(args);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void DoOperation()
		{
			// Marquee style shows indeterminate progress, fitting a single engine call that
			// reports no steps.
			base.ProgressStyle = ProgressBarStyle.Marquee;
			base.ProgressName = Devart.SytaTor.ZalbeLiaSR.ResolvingReferencesMessage;
			result = refactoringEngine.f0vqWfj3FL(location, options, defaultOwners);
		}
	}
}
