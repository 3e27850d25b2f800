/*
 * Holds a found declaration together with its references and turns them into CodeRefactorItem
 * entries with editor addresses. Items is built on first read and then cached, with the
 * declaration's entry first and one entry per reference after it, in enumeration order. Each
 * address has its span adjusted for variable prefixes and, when the document is open, gets start
 * and end offsets from its text editor.
 */
using System.Collections;
using System.Collections.Generic;
using Devart.Shell;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.Common;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia.Refactor.Rename.Models;
using TextSpan = Devart.Shell.TextSpan;

namespace Devart.SytaTor.ZalbeLia.Refactor
{
  public class RefactoringResult
  {
    private IEnumerable<CodeRefactorItem> items;
    private IEnumerable<IReference> references;
    private RenameOptions options;

    public RefactoringResult(IDeclaration declaration, RenameOptions options, IEnumerable<IReference> references)
    {
      Declaration = declaration;
      this.references = references;
      this.options = options;
    }
    
    public IEnumerable<CodeRefactorItem> Items
    {
      get
      {
        if (items == null)
        {
          var list = new List<CodeRefactorItem>();
          // AddDeclaration returns null for a declaration outside a script or for a
          // ScriptVirtualOwner, and that null is still added as the first element.
          list.Add(AddDeclaration());
          // The references are enumerated only here; later reads of Items return the cached list.
          list.AddRange(FillReferences());
          items = list;
        }
        return items;
      }
    }

    public IDeclaration Declaration { get; private set; }

    private RefactorAddress CreateAddress(IScriptLocation location)
    {
      // A new span is built, so the adjustments below leave the location's own span untouched.
      var span = new TextSpan(location.Span.Start, location.Span.End);
      if (Declaration.Type == DeclarationType.MacrosVariable)
      {
        // Only references are trimmed, not the declaration itself: Left moves two columns right
        // and Right one column left, so a span from 10 to 17 becomes 12 to 16.
        if (location != Declaration.Location)
        {
          // @@{foo} не преобразуется конвертером
          span.Left += 2;
          span.Right--;
        }
      }
      else if (DeclarationType.UserVariable.Contains(Declaration.Type) || DeclarationType.Parameters.Contains(Declaration.Type))
      {
        // For an @-prefixed variable or parameter name, each address, for the declaration and its
        // references alike, starts one column later, so a span from 5 to 8 becomes 6 to 8.
        if (Declaration.Name.StartsWith("@"))
        {
          span.Left++;
        }
      }
      var address = new RefactorAddress(location.Moniker, span);
      // Editor data and offsets are filled in only when the document is open; otherwise the
      // address keeps just the moniker and the span.
      var moniker = ServiceManager.Documents.FindDocument(location.Moniker);
      if (moniker != null)
      {
        address.EditorFactoryId = moniker.EditorFactoryId;
        address.DocumentView = moniker.Window.ActiveView.Name;
        ITextEditor editor = moniker.Window.ActiveView.Control as ITextEditor;
        // Falls back to the text editor of a database object editor when the active view is not
        // itself a text editor.
        if (editor == null)
        {
          var support = moniker.Window.ActiveView.Control as Devart.SytaTor.DbObjects.IDbObjectEditorEx;
          editor = support == null ? null : support.TextEditor;
        }
        if (editor != null)
        {
          var start = span.Start;
          // Y is passed as the line and X as the column.
          address.StartOffset = editor.LineColumnToOffset(start.Y, start.X);
          var end = span.End;
          address.EndOffset = editor.LineColumnToOffset(end.Y, end.X);
        }
      }
      return address;
    }

    private CodeRefactorItem AddDeclaration()
    {
      if (Declaration.Location.Type == LocationType.Script && !(Declaration is ScriptVirtualOwner))
      {
        var address = CreateAddress((IScriptLocation)Declaration.Location);
        return new CodeRefactorItem(Declaration, address);
      }
      return null;
    }

    private IEnumerable<CodeRefactorItem> FillReferences()
    {
      foreach (var reference in references)
      {
        // Each reference location is cast to IScriptLocation, and addresses are built lazily as
        // the caller enumerates.
        var address = CreateAddress((IScriptLocation)reference.Location);
        yield return new CodeRefactorItem(reference, address);
      }
    }
  }
}
