/*
 * Contract for a revision history view. A caller fills its revision and item tables, captions,
 * images and comment, and reads back the selected revisions. Loading of revisions, revision items
 * and file texts reports back through the Done callbacks, two of which take an exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Devart.Shell.Drawing;

namespace Devart.SytaTor.VersionControl
{
  /// <exclude />
  public interface IHistoryView
  {
    DataTable RevisionsDataSource { get; set; }

    DataTable RevisionItemsDataSource { get; set; }

    string SourceCaption { get; set; }

    string TargetCaption { get; set; }

    int SourceImageIndex { get; set; }

    int TargetImageIndex { get; set; }

    ImageDescriptor EqualityImage { get; set; }

    string Comment { get; set; }

    void CleanFilesText();

    IEnumerable<IRevision> GetSelectedRevisions(bool withFakeSelection);

    void OnGetRevisionsDone(Exception exception);

    void OnGetRevisionItemsDone(Exception exception);

    void OnGetFilesTextDone(string sourceText, string targetText);
  }
}
