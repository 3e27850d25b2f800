/*
 * Renames a declaration and its references, and can also rename whole-word matches of the name
 * inside comments and string literals. The interactive DoRename checks the declaration's root
 * scope and shows a rename dialog. It then passes the chosen options to the core DoRename, along
 * with a callback that can show a preview and cancel. The core overload resolves references and
 * builds RefactorResult items: the declaration, then each reference, then lexer-based text matches
 * from GetSearchResults. It sorts them, lets the callback veto, and replaces text across files
 * through RenameResults. Each editor's caret is saved in a "Caret" image-bar marker before the
 * replacement and restored after it, and then the project refresh starts.
 */
namespace Devart.SytaTor
{
  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using System.Windows.Forms;

  using Devart.Shell;
  using Devart.SytaTor.LanguageService;

  /// <summary>
  /// Renames declarations and their references
  /// </summary>
  internal sealed class CodeRefactoringService : ICodeRefactoring
  {
    /// <summary>
    /// Bitmask tested against d.Type in the core DoRename: any common bit makes references resolve
    /// by walking scopes instead of through the repository.
    /// </summary>
    private const long AnyVariableTypes = 35184372088858L;
    /// <summary>
    /// Values compared with SyntaxSchema.GetTokenInfo results to pick string-literal tokens (3) and
    /// comment tokens (4) for text matching.
    /// </summary>
    private const int StringConstantToken = 3;
    private const int CommentToken = 4;

    /// <summary>
    /// Passed to the rename dialog created in the interactive DoRename.
    /// </summary>
    private IIocContainer container;

    public CodeRefactoringService(IIocContainer c)
    {
      container = c;
    }

    /// <summary>
    /// Searches for a declaration with the specified name
    /// </summary>
    public static IDeclaration GetDeclarationByName(string Name, IDeclaration d, IScope scopeTo)
    {
      // True when d and scopeTo have different root scopes; then only the direct search below runs
      // and no recursion into other scopes happens.
      bool sameScope = d.Scope.RootScope != scopeTo.RootScope;
      // The paired type from GetReversedType is OR'ed into the search flags; when it is 0 only
      // d.Type is searched.
      IDeclarationList list = ((Scope)scopeTo).Search(Name, d.Type | GetReversedType(d.Type), true);

      if (list != null && list.Count > 0)
      {
        foreach (Declaration declaration in list)
        {
          // The first non-virtual declaration with exactly the same name (case-sensitive ==) and
          // the same Owner as d wins.
          if (!declaration.Virtual && Name == declaration.Name && ((Declaration)d).Owner == declaration.Owner)
            return declaration;
        }
      }

      // For the same root, the search recurses depth first. A non-root scope goes into its child
      // scopes, and a root scope goes into every other scope in its Repository. The first non-null
      // result is returned.
      if (!sameScope)
      {
        IRootScope rootScope = scopeTo as IRootScope;
        // A root scope takes the repository branch even when it has child scopes.
        if (scopeTo.ChildScopes != null && rootScope == null)
        {
          foreach (Scope scope in scopeTo.ChildScopes)
          {
            IDeclaration obsolete = GetDeclarationByName(Name, d, scope);
            if (obsolete != null)
              return obsolete;
          }
        }
        else if (rootScope != null)
        {
          foreach (Scope scope in (System.Collections.IEnumerable)rootScope.Repository)
          {
            if (rootScope != scope)
            {
              IDeclaration Declaration = GetDeclarationByName(Name, d, scope);
              if (Declaration != null)
                return Declaration;
            }
          }
        }
      }
      // Null when neither the direct search nor any recursion found a match.
      return null;
    }

    /// <summary>
    /// Renames an object 
    /// </summary>
    /// <param name="d">A declaration to be renamed</param>
    /// <param name="editor">A text editor</param>
    /// <param name="service">A DbLanguageService of a current database</param>
    public string DoRename(IDeclaration d, ITextEditor editor, IDbLanguageService service)
    {
      RootScope objectRenameScope = (RootScope)d.Scope.RootScope;

      IDeclaration declaration = d;
      IDbLanguageService languageService = service;
      // Declarations whose root scope has no moniker or is a ServerDeclarationScope are refused
      // with an error message; an empty string signals this as well as a cancelled dialog.
      if (String.IsNullOrEmpty(objectRenameScope.Moniker) || objectRenameScope is ServerDeclarationScope)
      {
        ServiceManager.Messages.ShowError(null, ProviderSR.ServerDeclarationRenamingError);
        return string.Empty;
      }

      using (RenameForm renameForm = new CodeRefactorRenameForm(container, declaration))
      {
        if (renameForm.ShowDialog(ServiceManager.Windows.DialogOwner) != DialogResult.OK)
          return string.Empty;

        RenameOptions options = renameForm.Options;
        // The delegate is the BeforeRename callback: returning false stops the core overload
        // before any caret marker or text change.
        return DoRename(declaration, options.NewName, options.LookInComments, options.LookInStrings, editor, languageService,
          delegate(IList<IRefactorItem> resultsList)
          {
            // Without preview the callback returns true, so the rename goes ahead at once.
            if (options.ShowPreview)
              using (RenamePreviewForm previewForm = new CodeRefactorPreviewForm(declaration.Name, options.NewName, resultsList, languageService, options.LookInStrings, options.LookInComments))
              {
                if (previewForm.ShowDialog(ServiceManager.Windows.DialogOwner) != DialogResult.OK)
                  return false;
              }
            return true;
          });
      }
    }

    /// <summary>
    /// Renames an object 
    /// </summary>
    public string DoRename(IDeclaration d, string renameTo, bool lookInComments, bool lookInStrings, ITextEditor editor, IDbLanguageService service, BeforeRenameHandler BeforeRename)
    {
      RootScope rootScope = (RootScope)d.Scope.RootScope;
      IDbDeclarationRepository repository = rootScope.Repository;

      // For these types, reference resolution runs on the scope directly below the root, or on the
      // root itself when d is declared there.
      if ((d.Type & AnyVariableTypes) != 0)
      {
        IScope scope = d.Scope;
        if (scope != scope.RootScope)
          while (scope.ParentScope != scope.RootScope) scope = scope.ParentScope;

        ((Scope)scope).ResolveReferences();
      }
      else if (repository != null)
      {
        // d is passed by ref, so the repository may replace it for the rest of the method. The
        // flag is true when there is no editor or the editor shows a different file than the
        // declaration's.
        repository.ResolveDeclarationReferences(ref d, editor == null || editor.Document.Moniker != d.Scope.RootScope.Moniker);
      }

      List<RefactorResult> resultsList = new List<RefactorResult>();

      // The declaration itself is always the first item, so it gets renamed together with its
      // references.
      resultsList.Add(new RefactorResult(d));

      if (d.References != null)
      {
        foreach (IReference r in d.References)
          resultsList.Add(new RefactorResult(r, d));
      }

      // Text matches are searched only when at least one of the two options is set.
      if (lookInStrings || lookInComments)
      {
        resultsList.AddRange(GetSearchResults(d, lookInComments, lookInStrings));
      }

      foreach (RefactorResult result in resultsList)
      {
        result.RenameWithText = renameTo;
        if (result.Reference != null)
        {
          // The span comes from the name converter. StartOffset is derived back from EndOffset,
          // e.g. EndOffset 120 with span width 7 gives 113. Text matches keep the offsets set in
          // GetSearchResult.
          result.TextSpan = LanguageServiceBase.GetReferenceSpan(result.Reference, service.NameConverter);
          result.StartOffset = result.EndOffset - result.TextSpan.Size.Width;
        }
      }

      resultsList.Sort(new RefactorResultComparer());

      List<IRefactorItem> refactorItemsList = resultsList.ConvertAll<IRefactorItem>(
        delegate(RefactorResult result) { return result; });

      // The callback sees the sorted list; false returns an empty string and nothing is edited.
      if (BeforeRename != null && !BeforeRename(refactorItemsList))
      {
        return string.Empty;
      }

      // Carets to keep are recorded as markers before replacement and read back after it, so each
      // editor's caret is set from the marker after the text changes.
      Dictionary<ITextEditor, Point> caretMarkers = AddCaretMarkers(resultsList);
      foreach (KeyValuePair<ITextEditor, Point> pair in caretMarkers)
      {
        AddCaretMarker(pair.Key, pair.Value);
      }

      RenameResults(renameTo, resultsList, service);

      foreach (ITextEditor currentEditor in caretMarkers.Keys)
      {
        RestoreCaretPosition(currentEditor);
      }

      // The refresh goes to the editor document's project when an editor is present, otherwise to
      // the current project; the new name is returned either way.
      IProject project = null;
      if (editor != null && editor.Document != null)
      {
        project = editor.Document.Hierarchy as IProject;
      }
      else
      {
        project = ServiceManager.Projects.CurrentProject;
      }
      if (project != null)
      {
        project.StartRefresh(null);
      }
      return renameTo;
    }

    /// <summary>
    /// Maps 2 to 8 and back, and 128 to 256 and back; any other value, including combined flags,
    /// gives 0.
    /// </summary>
    private static Int64 GetReversedType(Int64 lt)
    {
      switch (lt)
      {
        case 2: return 8;
        case 8: return 2;
        case 128: return 256;
        case 256: return 128;
      }

      return 0;
    }

    /// <summary>
    /// Zero-width image-bar marker whose "Caret" tooltip is what RestoreCaretPosition searches for.
    /// </summary>
    private static void AddCaretMarker(ITextEditor editor, Point point)
    {
      ITextMarker marker = editor.Markers.Add(TextMarkerType.Imagebar, new Devart.Shell.TextSpan(point, point));
      marker.ToolTip = "Caret";
    }

    /// <summary>
    /// Moves the caret to the first image-bar marker with tooltip "Caret" and deletes that marker
    /// so a later rename cannot pick it up again; with no such marker the caret stays put.
    /// </summary>
    private static void RestoreCaretPosition(ITextEditor editor)
    {
      ITextMarker marker = null;
      for (int i = 0; i < editor.Markers.Count; i++)
      {
        ITextMarker tM = editor.Markers[i];
        if (tM.MarkerType == TextMarkerType.Imagebar
          && tM.ToolTip == "Caret")
        {
          marker = tM;
          break;
        }
        if (marker != null)
        {
          break;
        }
      }
      if (marker != null)
      {
        editor.CaretPosition = marker.TextSpan.Start;
        marker.Delete();
      }
    }

    /// <summary>
    /// Walks the items that will be renamed, grouping consecutive items by document moniker, and
    /// picks one caret point per open editor. Example: caret at (10,5) and an item from (8,5) to
    /// (12,5) puts the caret inside the old name, so (12,5) is kept. Otherwise the editor's current
    /// caret is kept.
    /// </summary>
    private static Dictionary<ITextEditor, Point> AddCaretMarkers(List<RefactorResult> resultsList)
    {
      Dictionary<ITextEditor, Point> caretMarkers = new Dictionary<ITextEditor, Point>();
      ITextEditor currentEditor = null;
      Point? newPoint;
      newPoint = null;
      foreach (RefactorResult result in resultsList)
      {
        if (result.PerformRenaming)
        {
          // A moniker change stores the point collected for the previous editor before switching.
          if (currentEditor == null || currentEditor.Document.Moniker != result.Moniker)
          {
            if (currentEditor != null && newPoint != null)
            {
              caretMarkers[currentEditor] = newPoint.Value;
              newPoint = null;
            }
            IDocument document = ServiceManager.Documents.FindDocument(result.Moniker);
            // Null when the document is not open or its active view is not a text editor; that
            // document's items are then skipped.
            currentEditor = document != null ? document.Window.ActiveView.Control as ITextEditor : null;
          }

          if (currentEditor != null)
          {
            Point itemPoint = result.TextSpan.Start;
            // Only X is checked here; the line is compared only for the end point.
            if (itemPoint.X < currentEditor.CaretPosition.X)
            {
              itemPoint = result.TextSpan.End;
              if (itemPoint.X > currentEditor.CaretPosition.X && itemPoint.Y == currentEditor.CaretPosition.Y)
              {
                newPoint = result.TextSpan.End;
                continue;
              }
            }
            if (newPoint == null)
            {
              newPoint = currentEditor.CaretPosition;
            }
          }
        }
      }
      if (currentEditor != null && newPoint != null)
      {
        caretMarkers[currentEditor] = newPoint.Value;
      }
      return caretMarkers;
    }

    private static List<RefactorResult> GetSearchResults(IDeclaration d, bool searchInComment, bool searchInStrings)
    {
      // Scans every repository file, or only the declaration's own file when there is no
      // repository.
      RootScope rootScope = (RootScope)d.Scope.RootScope;
      IDbDeclarationRepository repository = rootScope.Repository;
      IDbLanguageService service = ((Scope)rootScope).LanguageService;
      List<RefactorResult> results = new List<RefactorResult>();

      List<string> filesList = new List<string>();
      if (repository == null)
      {
        filesList.Add(rootScope.Moniker);
      }
      else
      {
        filesList = repository.FileList;
      }

      string[] equalNames = ((SqlSyntaxSchema)service.SyntaxSchema).GetEqualNames(d as Declaration);

      using (SqlLexer lexer = (SqlLexer)service.CreateLexer())
      {
        foreach (string fileName in filesList)
        {
          // Files the lexer cannot load are skipped.
          if (lexer.LoadCurrentText(fileName))
          {
            lexer.Reset();
            while (lexer.NextToken() != Antlr.Runtime.Token.EOF)
            {
              int tokenInfo = service.SyntaxSchema.GetTokenInfo(lexer.Token);

              // String tokens that the root scope already knows as a declaration (at the token
              // start) or a reference (at the token end) are left out.
              if ((tokenInfo == CommentToken && searchInComment) ||
                (tokenInfo == StringConstantToken && searchInStrings && ((Scope)rootScope).FindDeclaration(lexer.StartOffset) == null && ((Scope)rootScope).FindReference(lexer.EndOffset, true) == null))
              {
                GetSearchResult(lexer, results, fileName, equalNames);
              }
            }
          }
        }
      }
      return results;
    }

    /// <summary>
    /// Adds a result for each whole-word match of any equal name within the current token, scanning
    /// left to right.
    /// </summary>
    private static void GetSearchResult(SqlLexer lexer, List<RefactorResult> results, string fileName, string[] equalNames)
    {
      int tokenInfo = lexer.LanguageService.SyntaxSchema.GetTokenInfo(lexer.Token);
      Devart.Shell.FindReplaceOptions options = Devart.Shell.FindReplaceOptions.MatchWholeWord;

      string newEqualName;
      // With a single name, KeepCase is added when the name converter's validated form differs
      // from it.
      if (equalNames.Length == 1)
      {
        newEqualName = lexer.LanguageService.NameConverter.Validate(equalNames[0], ValidateOptions.All);
        if (newEqualName != equalNames[0])
          options |= FindReplaceOptions.KeepCase;
      }
      int startSearch = 0;

      string tokenString = lexer.TokenString;
      // Each pass takes the first name found from startSearch and resumes after its end. It stops
      // when no name matches or the search passed its bound.
      while (startSearch < tokenString.Length)
      {
        bool isMatch = false;
        foreach (string equalName in equalNames)
        {
          Devart.Shell.Utils.FindReplaceUtils frutils = new Devart.Shell.Utils.FindReplaceUtils(equalName, options, null, tokenString);
          frutils.StartOffset = (int)startSearch;
          Devart.Shell.Utils.TextAddress ResultTextAddress = frutils.GetFirst();
          if (ResultTextAddress != null)
          {
            if (frutils.BoundPassed)
              break;
            // Example: TokenPosition (10,4), StartOffset 200 and a match at 3..8 give the span X
            // 13..18 on Y 4 and the offsets 203..208.
            TextSpan TextSpan = new TextSpan(lexer.TokenPosition.X + ResultTextAddress.StartOffset, lexer.TokenPosition.Y, lexer.TokenPosition.X + ResultTextAddress.EndOffset, lexer.TokenPosition.Y);
            int StartOffset = lexer.StartOffset;
            Devart.Shell.Utils.TextAddress ta = new Devart.Shell.Utils.TextAddress(fileName, TextSpan, StartOffset + ResultTextAddress.StartOffset, StartOffset + ResultTextAddress.EndOffset);
            startSearch = ResultTextAddress.EndOffset;
            results.Add(new RefactorResult((tokenInfo == StringConstantToken ? RefactorResultType.StringMatch : RefactorResultType.CommentMatch), ta, lexer.CurrentLine));
            isMatch = true;
            break;
          }
        }
        if (!isMatch)
          return;
      }
    }

    /// <summary>
    /// Collects only the items marked for renaming, with their replacement texts in a parallel
    /// list, and replaces them all in one ReplaceInFiles call.
    /// </summary>
    private static void RenameResults(string renameTo, List<RefactorResult> resultsList, IDbLanguageService languageService)
    {
      List<Devart.Shell.ITextAddress> selectionsToProcess = new List<Devart.Shell.ITextAddress>(resultsList.Count);
      List<string> newContent = new List<string>(resultsList.Count);

      foreach (RefactorResult item in resultsList)
      {
        if (item.PerformRenaming)
        {
          selectionsToProcess.Add(item);
          newContent.Add(item.RenameWithText);
        }
      }

      Devart.Shell.Utils.FindReplaceUtils.ReplaceInFiles(selectionsToProcess, newContent, false);
    }
  }
}
