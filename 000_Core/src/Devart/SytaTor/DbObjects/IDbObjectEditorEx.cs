using System;
using System.Collections.Generic;
using Devart.Shell;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>
  /// The pages, the local object and the text editor of a designer (IDbObjectEditor) that its
  /// document drives.
  /// </summary>
  public interface IDbObjectEditorEx
  {
    /// <summary>The designer's own text editor (a control), or null.</summary>
    ITextEditor TextEditor { get; }

    /// <summary>The copy of the object that the designer edits.</summary>
    IDbObject LocalObject { get; }

    IEditorPage ActiveEditorPage { get; set; }

    /// <summary>Set while a text error blocks the refresh of the designer from the text.</summary>
    bool IsBlockedByTextError { get; set; }

    IObjectRepository Repository { get; set; }

    bool Loading { get; }

    ISchemaComparisonOptions SynchronizationOptions { get; }

    ISchemaComparisonOptions MinimalSynchronizationOptions { get; }

    event EventHandler<EventArgs<object>> SelectedObjectChanged;

    void FullDescribeObject();

    object LoadEditorPage(IDbObject dbObject, string pageName);

    void ActivatePage(string pageName);

    void UpdateSelectedObject();

    IList<IEditorPageInfo> GetEditorPages();

    IList<string> GetPageNames();

    string GetScriptChanges(bool toUpdateDatabase, bool withRefactoring);

    TextSpan GetLocation(IDbObject dbObject);

    bool IsPathSupported(NavigationPath path);

    void BeginLoading();

    void EndLoading();
  }
}
