/*
 * Builds the list of edit locations for a rename. The list holds the declaration's own position
 * followed by each reference, and each location becomes a RefactorAddress. The address holds the
 * text span and, when the document is open with a text editor, the matching start and end offsets.
 * Items is computed on first read and cached.
 */
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Refactor {
	class RefactoringResult
	{
		IEnumerable<CodeRefactorItem> items;
		IEnumerable<IReference> references;
		RenameOptions options;
		IDeclaration declaration;
		public RefactoringResult(IDeclaration declaration, RenameOptions options, IEnumerable<IReference> references)
		{
			Declaration = declaration;
			this.references = references;
			this.options = options;
		}
		public IEnumerable<CodeRefactorItem> Items
		{
			get {
				// The first read enumerates the references and stores the list, so later reads
				// return that same list.
				if (items == null) {
					List<CodeRefactorItem> a = new List<CodeRefactorItem>();
					// AddDeclaration returns null when the declaration is not in a file or is a
					// ScriptVirtualOwner, and that value is still added as the first entry.
					a.Add(AddDeclaration());
					a.AddRange(FillReferences());
					items = a;
				}
				return items;
			}
		}
		public IDeclaration Declaration
		{
			get { return declaration; }
			private set { declaration = value; }
		}
		RefactorAddress CreateAddress(IScriptLocation location)
		{
			TextSpan textSpan = new TextSpan(location.Span.Start, location.Span.End);
			if (Declaration.Type == DeclarationType.MacrosVariable) {
				// Only reference locations are narrowed here, checked by object identity against
				// the declaration's location; a span from 10 to 17 becomes 12 to 16.
				if ((object)location != Declaration.Location) {
					textSpan.Left += 2;
					textSpan.Right--;
				}
			} else if (DeclarationType.UserVariable.Contains(Declaration.Type) ||
			           DeclarationType.Parameters.Contains((Declaration.Type))) {
				// For user variables and parameters whose declared name starts with "@", the span
				// start moves right by one.
				if (Declaration.Name.StartsWith("@"))
					textSpan.Left++;
			}
			RefactorAddress refactorAddress = new RefactorAddress(location.Moniker, textSpan);
			IDocument document = ServiceManager.Documents.FindDocument(location.Moniker);
			if (document != null) {
				refactorAddress.EditorFactoryId = document.EditorFactoryId;
				refactorAddress.DocumentView = document.Window.ActiveView.Name;
				// The editor comes either from the active view control itself or from the Editor
				// of an ITextEditSupport control.
				ITextEditor editor = document.Window.ActiveView.Control as ITextEditor ??
				                     (document.Window.ActiveView.Control as ITextEditSupport)?.Editor;
				if (editor != null) {
					var startPoint = textSpan.Start;
					// The span point's Y is passed as the line and X as the column.
					refactorAddress.StartOffset = editor.LineColumnToOffset(startPoint.Y, startPoint.X);
					var endPoint = textSpan.End;
					refactorAddress.EndOffset = editor.LineColumnToOffset(endPoint.Y, endPoint.X);
				}
			}
			return refactorAddress;
		}
		CodeRefactorItem AddDeclaration()
		{
			if (Declaration.Location.Type == LocationType.File &&
			    !(Declaration is ScriptVirtualOwner)) {
				RefactorAddress address = CreateAddress((IScriptLocation)Declaration.Location);
				return new CodeRefactorItem(Declaration, address);
			}
			return null;
		}
		IEnumerable<CodeRefactorItem> FillReferences()
		{
			foreach (IReference reference in references) {
				RefactorAddress address = CreateAddress((IScriptLocation)reference.Location);
				yield return new CodeRefactorItem(reference, address);
			}
		}
	}
}
