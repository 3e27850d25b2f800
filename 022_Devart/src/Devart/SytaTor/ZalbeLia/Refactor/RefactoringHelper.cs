/*
 * Turns a declaration's script locations into refactor items and normalizes a new name before a
 * rename. CreateAddress narrows each span for some declaration kinds. When the document is open,
 * it also records the view name, the editor factory and the character offsets. GetRefactorItems
 * builds one address per location and marks exactly the location that equals the declaration's own
 * location as the declaration. Validate quotes or converts the name through the schema name
 * converter.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;
using Devart.SytaTor.ZalbeLia.Core.Features.Refactoring;
using Devart.SytaTor.ZalbeLia.Refactor.Rename.Models;
using Devart.Shell;
using Devart.Shell.Common;
using ITextEditor = Devart.Shell.ITextEditor;

namespace Devart.SytaTor.ZalbeLia.Refactor
{
	public class RefactoringHelper : IRefactoringHelper
	{
		private readonly ISchemaObjectNameConverter _nameConverter;

		public RefactoringHelper(IIocContainer container)
		{
			_nameConverter = container.Resolve<ISchemaObjectNameConverter>();
		}

		public ITextAddress CreateAddress(DeclarationPath path, IScriptLocation location)
		{
			TextSpan textSpan = new TextSpan(location.Span.Start, location.Span.End);
			if (path.Type == DeclarationType.MacrosVariable)
			{
				if (!location.Equals(path.Location))
				{
					// Applies only to occurrences other than the declaration. For example, columns
					// 10–20 become 12–19.
					textSpan.Left += 2;
					textSpan.Right--;
				}
			}
			else if (DeclarationType.UserVariable.Contains(path.Type) || DeclarationType.Parameters.Contains(path.Type))
			{
				// The check is on the declaration's name rather than on the span text, so every
				// location of this declaration is shifted.
				if (path.Name.StartsWith("@"))
				{
					textSpan.Left += 1;
				}
			}

			var moniker = location.Moniker;
			var refactorAddress = new RefactorAddress(moniker, textSpan);

			var doc = ServiceManager.Documents.FindDocument(moniker);
			if (doc != null)
			{
				refactorAddress.DocumentView = doc.Window.ActiveView.Name;
				refactorAddress.EditorFactoryId = doc.EditorFactoryId;

				// The editor is either the active view's control or the text editor of a database
				// object editor. If it is neither, the offsets are left unset.
				var editor = doc.Window.ActiveView.Control as ITextEditor ?? (doc.Window.ActiveView.Control as Devart.SytaTor.DbObjects.IDbObjectEditorEx)?.TextEditor;
				if (editor != null)
				{
					var start = textSpan.Start;
					// LineColumnToOffset takes the line (Y) first and then the column (X).
					refactorAddress.StartOffset = editor.LineColumnToOffset(start.Y, start.X);
					var end = textSpan.End;
					refactorAddress.EndOffset = editor.LineColumnToOffset(end.Y, end.X);
				}
			}

			return refactorAddress;
		}

		public IEnumerable<IRefactorItem> GetRefactorItems(RefactoringViewModel viewModel)
		{
			foreach (var location in viewModel.Locations)
			{
				var address = CreateAddress(viewModel.Path, location);

				// Only the location equal to the declaration's own location is marked as the
				// declaration; all others become references.
				var type = !location.Equals(viewModel.Path.Location) ? RefactorItemType.Reference : RefactorItemType.Declaration;

				yield return new CodeRefactorItem(type, viewModel.FullName, viewModel.Path.Type, location, address);
			}
		}

		public virtual string Validate(string newName, BitSet type)
		{
			var name = newName;
			// The name is returned unchanged if it is already quoted, if it is a quoted string for
			// an alias type, or if the type is a parameter.
			if (!_nameConverter.IsQuoted(newName) && ((!IsAllowedUnquotedKeywordRename(newName, type))) &&
				!DeclarationType.Parameters.Contains(type))
			{
				var opt = ServiceManager.Options.GetOptionGroup("ZalbeLiaOptions") as ZalbeLiaOptionGroup;
				// A missing option group gives Default. Only the Allways setting forces quoting.
				var options = opt != null && opt.QuoteIdentifiers == QuoteCondition.Allways ? ValidateOptions.Quote : ValidateOptions.Default;
				name = _nameConverter.Validate(newName, options);
			}

			return name;
		}

		/// <summary>
		/// A nonzero intersection means the type includes one of the alias kinds.
		/// </summary>
		private bool IsAllowedUnquotedKeywordRename(string text, BitSet type) => 
			(type & DeclarationType.Aliases) != BitSet.Empty && _nameConverter.IsStringQuoted(text);

		public virtual bool IsRenameAllowed(RefactoringViewModel viewModel)
		{
			return true;
		}
	}
}
