/*
 * Runs an inline rename as an editable snippet. A rename request starts an asynchronous
 * RenameOperation at the caret. When it completes, the references in the active document become
 * snippet markers that the user edits in place. While the host is in Renaming mode, events are
 * filtered and the smart-tag window is shown or hidden depending on the typed name. Ending the
 * edit finishes or cancels the compound undo action opened before insertion and, for a real name
 * change, writes the new name into other documents; the preview path instead cancels the inline
 * edit and applies the dialog's chosen items.
 */
namespace RenameSnippets
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Windows.Forms;
	using System.Drawing;

	using Devart.SytaTor;
	using Devart.SytaTor.DeclarationRepository;
	using Devart.SytaTor.LanguageService.Syntax;
	using Devart.SytaTor.ZalbeLia;
	using Devart.SytaTor.ZalbeLia.Refactor;
	using Devart.Shell;
	using Devart.Shell.Common;
	using Devart.Shell.Common.AsyncOperation;
	using Devart.Shell.Common.Utils;
	using Devart.SytaTor;

	using RenameRefactoring;
	using SmartTagUi;
	using RenameOperations;

	internal class RenameSnippetController : SnippetControllerBase, IDisposable
	{
		#region Private Fields
		/// <summary>
		/// Serves three purposes: it runs the rename search through RenameOperation, checks whether
		/// an alias name is already referenced, and converts the marker text in GetNewName.
		/// </summary>
		private RenameRefactorer _duplicateChecker;
		/// <summary>
		/// Recreated by each StartRename. OldName is filled when the snippet is inserted, and
		/// NewName only once CanApply accepts a name, so NewName stays null until then.
		/// </summary>
		private RenameOptions _options;
		/// <summary>
		/// Set by the last completed rename operation. Its Declaration and Items feed snippet
		/// creation, name conversion, cross-document replacement and the preview.
		/// </summary>
		private RefactoringResult _refactoringResult;
		/// <summary>
		/// Opened in BeforeInsert so the inline edits can be finished or cancelled as one unit; it
		/// is cleared once either happens.
		/// </summary>
		private ICompoundAction _compoundAction;
		#endregion

		#region Constructors
		[MethodImpl(MethodImplOptions.NoInlining)]
		public RenameSnippetController(IIocContainer container, IZalbeLiaWindowHost window, IZalbeLiaEnvironmentDescriptor environment, 
			IHostManager hostManager, LayoutManager layoutManager)
			: base(container, window, environment, hostManager, layoutManager)
		{
			// Relies on the base constructor having set Window. Dispose removes the same handler.
			SubscribeWindowEvents();
			this._duplicateChecker = new RenameRefactorer(Container, environment);
		}
		#endregion

		#region Public Methods
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Dispose()
		{
			// The handler is only removed when a window exists; the cast matches the one in
			// SubscribeWindowEvents.
			if (Window != null)
			{
				((SmartTagWindow)Window).HYC5JayhUS -= new EventHandler(OnWindowPreviewRequested);
			}

			base.Dispose();
		}
		#endregion

		#region Protected Properties

		protected override bool IsEditingMode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.hostManager.Mode == CompletionMode.Renaming;
			}
		}

		#endregion

		#region Public Properties
		[MethodImpl(MethodImplOptions.NoInlining)]
		string GetActiveDocumentMoniker()
		{
			// With no active document this yields an empty moniker, so the moniker comparisons
			// below need no null handling.
			return Devart.Shell.ServiceManager.Documents.ActiveDocument == null ?
				string.Empty : Devart.Shell.ServiceManager.Documents.ActiveDocument.Moniker;
		}

		public override ZalbeLiaFeature Feature
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ZalbeLiaFeature.RenameOption;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override int InnerPreviewEvent(ZalbeLiaEventArgs args)
		{
			// Escape with a hidden window is passed on to be inserted as text. RefactorRename is
			// skipped in SnippetEditing mode and blocked otherwise, and every other event is
			// blocked while renaming and skipped otherwise. Only Escape with a visible window
			// reaches the base implementation.
			switch (args.EventId)
			{
				case ModelServiceConstants.Events.Escape:
					{
						if (!Window.Visible)
						{
							return (int)PreviewEventResult.DoInsertAsText;
						}
					}
					break;
				case ModelServiceConstants.Events.RefactorRename:
					{
						if (this.hostManager.Mode == CompletionMode.SnippetEditing)
						{
							return (int)PreviewEventResult.SkipEventHandling;
						}
						else
						{
							return (int)PreviewEventResult.BlockEvent;
						}
					}
				default:
					{
						if (IsEditingMode)
						{
							return (int)PreviewEventResult.BlockEvent;
						}
						else
						{
							return (int)PreviewEventResult.SkipEventHandling;
						}
					}
			}
			return base.InnerPreviewEvent(args);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool ProcessEvent(ZalbeLiaEventArgs args)
		{
			// The base result is kept unless the event is character typing, which always reports
			// true.
			bool res = base.ProcessEvent(args);
			switch (args.EventId)
			{
				case ModelServiceConstants.Events.RefactorRename:
					// Opens the preview if a rename is already being edited; otherwise starts a
					// new rename at the caret.
					OnRefactorRename();
					break;
				case ModelServiceConstants.Events.CharTyping:
				case ModelServiceConstants.Events.CharTyped:
					{
						res = true;
						break;
					}
				case ModelServiceConstants.Events.Enter:
				case ModelServiceConstants.Events.CompleteWord:
				case ModelServiceConstants.Events.MemberList:
					{
						args.Handled = true;
						break;
					}
				case ModelServiceConstants.Events.InsertSnippet:
					{
						// Inserting another snippet during a rename cancels it, rolling back the
						// compound action.
						if (IsEditingMode)
						{
							EndEditingMode(args, true);
						}
						break;
					}
			}

			// After every event, window visibility follows the typed name. An empty name or the
			// unchanged old name hides the window; any other name shows it at the marker start,
			// but only while the marker is on screen.
			if (IsEditingMode)
			{
				string name = GetNewName();
				if (string.IsNullOrEmpty(name) || name == this._options.OldName)
				{
					HideWindow();
				}
				else if (host.IsTextVisible(CurrentMarker.Span.Left, CurrentMarker.Span.Top))
				{
					layoutManager.ShowWindow(Window, CurrentMarker.Span.Start, PositionType.TextRelative);
				}
			}
			return res;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool OnUndo(ZalbeLiaEventArgs args)
		{
			// When the event id is Undo, the compound action is neither cancelled nor finished and
			// its reference is kept.
			if (IsEditingMode)
			{
				EndEditingMode(args, true);
			}
			return base.OnUndo(args);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool OnEscape(ZalbeLiaEventArgs args)
		{
			// Escape always takes the cancel path, so inline edits inside the compound action are
			// rolled back.
			EndEditingMode(args, true);
			return base.OnEscape(args);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool OnScrollHost(ZalbeLiaEventArgs args)
		{
			// Hides the window once the marker scrolls out of view; ProcessEvent shows it again on
			// a later event if the marker is visible. The method always returns false.
			if (Window.Visible && !host.IsTextVisible(CurrentMarker.Span.Left, CurrentMarker.Span.Top))
			{
				HideWindow();
			}
			return false;
		}

		#endregion

		#region Protected Methods

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void BeforeInsert()
		{
			base.BeforeInsert();

			// Opened before insertion so every text change made during the rename belongs to one
			// undoable action.
			this._compoundAction = host.StartCompoundAction(ZalbeLiaSR.RefactoringController_CompoundActionName);

			UpdateHintText();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void StartEditingMode()
		{
			// The mode is set first so IsEditingMode is already true inside the base call.
			hostManager.Mode = CompletionMode.Renaming;
			base.StartEditingMode();
		}

		#endregion

		#region Private Methods

		[MethodImpl(MethodImplOptions.NoInlining)]
		void EndEditingMode(ZalbeLiaEventArgs a, bool c)
		{
			// With c true the compound action is cancelled, undoing the edits; with c false it is
			// finished, keeping them. An Undo event skips both. The base end-of-editing logic and
			// HideWindow run in every case.
			if (_compoundAction != null && (a == null || a.EventId != ModelServiceConstants.Events.Undo))
			{
				if (c)
					_compoundAction.Cancel();
				else
					_compoundAction.Finish();
				_compoundAction = null;
			}

			base.EndEditingMode();
			HideWindow();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void EndEditingMode()
		{
			// Captured before the edit is ended so the cross-document step runs only if a rename
			// was in progress.
			bool wasMode = IsEditingMode;

			EndEditingMode(null, false);

			// The active document already holds the new name, so only items in other documents are
			// rewritten, each paired with the same name. For example, three references in two
			// other files give three addresses and three copies of NewName.
			if (wasMode && _options.NewName != null && _options.NewName != _options.OldName)
			{
				var list = _refactoringResult.Items.Where(new Func<CodeRefactorItem, bool>(IsInOtherDocument)).
					Select(item => item.Address).ToList();

				if (list.Count > 0)
				{
					FindReplaceUtils.ReplaceInFiles(list, Enumerable.Repeat(_options.NewName, list.Count).ToList(), false, false);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void SetTextToReferencesInternal(string replaceString)
		{
			// The replaceString argument is ignored; references receive the converted name from
			// GetNewName, and then the caret position is recorded.
			base.SetTextToReferencesInternal(GetNewName());
			SetSnippetDataCursorPosition(host.CaretPosition);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override SnippetGenerateResult GenerateSnippetResult(CodeSnippet snippet, Point startPoint)
		{
			int offset = host.LineColumnToOffset(startPoint);
			List<SnippetMacros> macros = new List<SnippetMacros>();
			// Each substitution position becomes one SnippetMacros entry, so a substitution with
			// two positions yields two entries sharing its id. The result carries the old name at
			// the caret offset.
			foreach (var s in snippet.Substitutions)
			{
				foreach (var m in s.Positions)
				{
					macros.Add(new SnippetMacros(s.Id, m.Position, m.Length));
				}
			}
			return new SnippetGenerateResult(_options.OldName, host.LineColumnToOffset(host.CaretPosition), macros);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool CanApply(ZalbeLiaEventArgs args)
		{
			var name = GetNewName();
			// Quotes are stripped only for the emptiness check; the comparison with OldName uses
			// the raw text.
			if (string.IsNullOrEmpty(NameConverter.ClearQuotes(name)) || name == _options.OldName)
			{
				ServiceManager.Messages.ShowMessage(host, ZalbeLiaSR.SpecifyNewName);
				return false;
			}

			// NewName is set before the duplicate check and stays set even if the user then
			// declines.
			_options.NewName = name;

			// Only alias declaration types are checked. If the new name is already referenced and
			// the user answers no, the rename is cancelled.
			if (DeclarationType.Aliases.Contains(_refactoringResult.Declaration.Type) && _duplicateChecker.IsNameReferenced(_refactoringResult.Declaration, _options.NewName)
				&& !ServiceManager.Messages.AskQuestion(host, String.Format(ProviderSR.RenameDuplicate, _options.NewName)))
			{
				EndEditingMode(null, true);
				return false;
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool OnCaretPositionChanged(CaretPosChangedZalbeLiaArgs args)
		{
			// When the text was not modified and Contains returns nonzero, the rename is committed
			// through EndEditingMode(), which also updates other documents.
			if (!args.TextModified && CurrentMarker.Span.Contains(args.CaretPosition) != 0)
			{
				EndEditingMode();
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void InsertSnippet(Point startPoint, Point endPoint)
		{
			base.InsertSnippet(startPoint, endPoint);
			SelectNext(true, false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool OnTabPressed(ZalbeLiaEventArgs args)
		{
			// Tab applies the changes instead of moving between fields.
			return ApplyChanges(args);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void StartRename(Point point)
		{
			// Fresh options are created for each rename. The operation runs as a text-editor
			// progress command and reports back through OnRenameOperationCompleted.
			this._options = new RenameOptions
			{
				ShowPreview = true,
			};
			var op = new RenameOperation(_duplicateChecker, environment, point, _options);
			op.Completed += new System.EventHandler<Devart.Shell.AsyncOperationEventArgs>(OnRenameOperationCompleted);
			ServiceManager.Commands.InvokeCommand(ModelServiceConstants.Commands.StartProgressOperation,
				ExecutionContexts.TextEditor, op);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void ApplyRenaming()
		{
			// Capacity is the full item count, but only items flagged PerformRenaming are added.
			// Each added address is paired with the new name at the same index.
			List<ITextAddress> list = new List<ITextAddress>(_refactoringResult.Items.Count());
			List<string> res = new List<string>(_refactoringResult.Items.Count());
			foreach (var item in _refactoringResult.Items)
			{
				if (item.PerformRenaming)
				{
					list.Add(item.Address);
					res.Add(_options.NewName);
				}
			}
			FindReplaceUtils.ReplaceInFiles(list, res, false, false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void InsertRenameSnippet()
		{
			// The snippet covers only references in the active document. The text in its range is
			// read as OldName before insertion changes it.
			CodeRefactoringSnippet snippet = new CodeRefactoringSnippet(host, _refactoringResult.Declaration, 
				_refactoringResult.Items.Where(new Func<CodeRefactorItem, bool>(IsInActiveDocument)));
			_options.OldName = host.GetTextInRange(snippet.Start, snippet.End);
			InsertSnippet(snippet, snippet.Start, snippet.End);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		string GetNewName()
		{
			try
			{
				// With no marker this returns null. If the conversion throws, an active rename is
				// cancelled and null is returned, which callers treat as no name.
				return CurrentMarker == null ? null : _duplicateChecker.r9ANKNRA58(
					host.GetTextInRange(CurrentMarker.Span.Start, CurrentMarker.Span.End), this._refactoringResult.Declaration.Type);
			}
			catch
			{
				if (IsEditingMode)
				{
					EndEditingMode(null, true);
				}
				return null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		Point GetCaretPositionAfterRename()
		{
			// The new caret X is the caret X plus two parts. The first is the sum of length
			// changes of references on the caret line left of the marker; the second is the
			// distance from the caret to the marker's right edge. Example: one earlier reference
			// growing from 4 to 7 characters adds 3, and a caret at X=10 with the marker's right
			// edge at 12 adds 2, giving X=15 on the same line.
			var s = _refactoringResult.Items.Where(new Func<CodeRefactorItem, bool>(IsBeforeMarkerOnCaretLine))
				.Sum(new Func<CodeRefactorItem, int>(GetLengthDelta));

			s += CurrentMarker.Span.Right - host.CaretPosition.X;

			return new Point(host.CaretPosition.X + s, host.CaretPosition.Y);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void ShowPreview()
		{
			// CanApply may itself cancel editing when a duplicate is declined; returning here
			// keeps that outcome.
			if (!CanApply(null))
				return;

			// Computed while CurrentMarker still exists, because the cancel below ends editing.
			var pt = GetCaretPositionAfterRename();

			// Inline edits are rolled back so the dialog's chosen items are applied to the
			// original text. The caret is restored even if ApplyRenaming throws.
			EndEditingMode(null, true);
			using (var form = new CodeRefactorPreviewForm(this.Container, this._options, this._refactoringResult.Items))
			{
				if (form.ShowDialog() == DialogResult.OK)
				{
					try
					{
						ApplyRenaming();
					}
					finally
					{
						host.CaretPosition = pt;
					}
					
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SubscribeWindowEvents()
		{
			(Window as SmartTagWindow).HYC5JayhUS += new EventHandler(OnWindowPreviewRequested);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateHintText()
		{
			var pr = Window as SmartTagWindow;

			IShortcutProvider provider = null;
			// Uses a registered shortcut provider when one exists, otherwise the local lookup.
			// Only the first shortcut string is shown; if there is none, the click hint is used.
			if (ServiceManager.IsServiceRegistered<IShortcutProvider>())
			{
				provider = ServiceManager.GetService<IShortcutProvider>();
			}
			string shortcut = provider != null ?
				provider.GetShortcutString("RefactorRename", "ZalbeLia")?.FirstOrDefault() :
				GetShortcutString("RefactorRename", "ZalbeLia")?.FirstOrDefault();

			if (shortcut != null)
			{
				pr.SetText(string.Format(ZalbeLiaSR.ShortcutToPreviewChanges, shortcut));
			}
			else
			{
				pr.SetText(ZalbeLiaSR.ClickToPreviewChanges);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		IEnumerable<string> GetShortcutString(string commandName, string commandContext)
		{
			// Any missing link in the chain (service, scheme, table, command or entry) returns
			// null, which UpdateHintText treats as having no shortcut.
			var shortCuts = ServiceManager.Shortcuts;
			if (shortCuts == null)
				return null;
			var activeScheme = shortCuts.ActiveScheme;
			if (activeScheme == null)
				return null;
			var table = activeScheme.ShortcutTables[ExecutionContexts.TextEditor];
			if (table == null)
				return null;
			var command = ServiceManager.Commands.FindCommand(commandName, commandContext);
			if (command == null)
				return null;
			var te = table.FindEntry(command);
			if (te == null)
				return null;
			List<string> convertedShortcuts = new List<string> { te.FirstKey.ToString() };
			if (te.SecondKey != System.Windows.Input.Key.None)
			{
				convertedShortcuts.Add(te.SecondKey.ToString());
			}

			return convertedShortcuts;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool OnRefactorRename()
		{
			if (IsEditingMode)
			{
				ShowPreview();
			}
			else
			{
				// Open windows are hidden before a new rename begins; both branches return false.
				layoutManager.HideAllWindows();
				StartRename(host.CaretPosition);
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OnWindowPreviewRequested(object s, EventArgs e)
		{
			ShowPreview();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnRenameOperationCompleted(object sender, AsyncOperationEventArgs args)
		{
			var op = (IAsyncOperation)sender;
			// The handler is detached on completion. A cancelled operation changes nothing. A
			// missing result, or a failed snippet insertion, is reported as no symbol to rename.
			op.Completed -= new EventHandler<AsyncOperationEventArgs>(OnRenameOperationCompleted);

			if (op.CancelRequested)
			{
				return;
			}

			_refactoringResult = args.Parameter as RefactoringResult;
			if (_refactoringResult != null)
			{
				try
				{
					InsertRenameSnippet();
				}
				catch
				{
					ServiceManager.Messages.ShowCustomMessage(host, ZalbeLiaSR.NoSymbolToRename, null,
						new[] { GlossaryRes.OkButton }, 0, 0, MessageBoxIcon.Asterisk);
				}
			}
			else
			{
				ServiceManager.Messages.ShowCustomMessage(host, ZalbeLiaSR.NoSymbolToRename, null,
					new[] { GlossaryRes.OkButton }, 0, 0, MessageBoxIcon.Asterisk);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		bool IsInOtherDocument(CodeRefactorItem a)
		{
			return a.Address.Moniker != GetActiveDocumentMoniker();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		bool IsInActiveDocument(CodeRefactorItem item)
		{
			return item.Address.Moniker == GetActiveDocumentMoniker();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		bool IsBeforeMarkerOnCaretLine(CodeRefactorItem a)
		{
			// Picks out references that GetCaretPositionAfterRename must account for: same
			// document, same line as the caret, starting left of the marker.
			return a.Address.Moniker == GetActiveDocumentMoniker()
				&& a.Address.TextSpan.Top == host.CaretPosition.Y && a.Address.TextSpan.Left < CurrentMarker.Span.Left;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		int GetLengthDelta(CodeRefactorItem item)
		{
			// Positive when the new name is longer than the reference text, for example 7 - 4 = 3.
			// NewName must already be set, which CanApply does.
			return _options.NewName.Length - item.Address.TextSpan.Size.Width;
		}
		#endregion
	}
}
