/*
 * Defines the view used to browse revision history. It holds data tables for revisions and for the
 * items in a revision, captions and images for a source file and a target file compared side by
 * side, an equality image and a comment. Results come back through the three Done callbacks, which
 * pass an exception or the two file texts, and GetSelectedRevisions reads the current selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using Devart.Shell.Controls;
using Devart.SytaTor.VersionControl.ViewModels;
using Devart.Shell;
using Devart.SytaTor.VersionControl;
using Devart.SytaTor.VersionControl.Controls;

namespace Devart.SytaTor.VersionControl {
	public interface IHistoryView {
		DataTable RevisionsDataSource { get; set; }
		DataTable RevisionItemsDataSource { get; set; }
		string SourceCaption { get; set; }
		string TargetCaption { get; set; }
		Image SourceImage { get; set; }
		Image TargetImage { get; set; }
		Image EqualityImage { get; set; }
		string Comment { get; set; }
		void CleanFilesText();
		IEnumerable<IRevision> GetSelectedRevisions(bool withFakeSelection);
		void OnGetRevisionsDone(Exception exception);
		void OnGetRevisionItemsDone(Exception exception);
		void OnGetFilesTextDone(string sourceText, string targetText);
	}
}
