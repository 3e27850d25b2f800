/*
 * Runs the rename reference search as a background operation and passes its RefactoringResult to
 * completion handlers. One public constructor works from a caret position and takes default owners
 * from the environment at that position; the other works from a known declaration. DoOperation
 * calls the matching RefactoringEngine.Find overload, and OnCompleted puts the stored result into
 * the event parameter before the base completion runs.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using Devart.SytaTor.ComponentModel.Interfaces;
using Devart.SytaTor.Interfaces;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.Resources;
using Devart.SytaTor.ZalbeLia.Options.Group;
using Devart.SytaTor.ZalbeLia.Refactor;
using Devart.SytaTor.ComponentModel;
using System.Runtime.CompilerServices;
using Devart.Shell;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Options;


namespace Devart.SytaTor.ZalbeLia.Refactor
{
	internal class RefactoringProgressOperation : BaseTreeReceiverOperation
	{
		#region private members

		private RefactoringEngine _engine;
		private Point _position;
		private RenameOptions _options;
		private IDefaultNameMap _defaultOwners;
		private IDeclaration _declaration;
		private RefactoringResult _result;
			
		[MethodImpl(MethodImplOptions.NoInlining)]
		public RefactoringProgressOperation(RefactoringEngine engine, IZalbeLiaEnvironmentDescriptor environment, Point position, RenameOptions options) : this(engine, options, environment.GetDefaultOwners(position))
		{
			_position = position;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public RefactoringProgressOperation(RefactoringEngine engine, IDeclaration declaration, RenameOptions options, IDefaultNameMap defaultOwners) : this(engine, options, defaultOwners)
		{
			// A non-null declaration here makes DoOperation skip the position search.
			_declaration = declaration;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private RefactoringProgressOperation(RefactoringEngine engine, RenameOptions options, IDefaultNameMap defaultOwners)
		{
            // Progress is reported as -1 before any field is assigned.
            OnProgressChanged(-1);
			_engine = engine;

			_options = options;
			_defaultOwners = defaultOwners;
			// This message is used if the operation meets a syntax error.
			base.SyntaxErrorMessage = ZalbeLiaSR.RefactoringImpossibleDueToError;
		}
		
		#endregion
		
		#region Overrides of TreeReceiverOperation

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnCompleted(AsyncOperationEventArgs e)
		{
			// The result is attached before base.OnCompleted, so handlers see it. It is null when
			// Find found nothing renameable.
			e.Parameter = _result;
			base.OnCompleted(e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void DoOperation()
		{
			this.ProgressStyle = ProgressBarStyle.Marquee;
			this.ProgressName = ZalbeLiaSR.ResolvingReferencesMessage;
			// A null _declaration selects the position overload. The marquee style is set first,
			// since this step has no measurable progress.
			_result = _declaration == null ? _engine.Find(_position, _options, _defaultOwners) : this._engine.Find(_declaration, _options, this._defaultOwners);
		}
		#endregion
	}
}
