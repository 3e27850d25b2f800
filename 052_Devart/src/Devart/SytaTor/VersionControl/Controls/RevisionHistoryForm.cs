/*
 * A dialog that shows a repository's revision history and lets the user pick exactly one revision.
 * Initialize passes the stored container and the repository to the history view. The view's
 * selection-changed event keeps SelectedRevision and the Select button in step, so Select is
 * enabled only while a single revision is chosen.
 */
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.SytaTor.VersionControl.UI;
using System;
using System.Linq;
using System.Windows.Forms;

namespace Devart.SytaTor.VersionControl.Controls
{
  public partial class RevisionHistoryForm : SizeableDialog, IRevisionHistoryForm
  {    
    private readonly IIocContainer container;
    private IRevision selectedRevision;

    public RevisionHistoryForm(IIocContainer container)
    {
      this.container = container;
      InitializeComponent();
      InitializeResources();
    }

    public IRevision SelectedRevision
    {
      get { return selectedRevision; }
      private set { selectedRevision = value; }
    }

    protected override string HelpKeyword
    {
      get { return HelpKeywords.RevisionHistory; }
    }

    public void Initialize(IRepositoryInfo repositoryInfo)
    {
      this.historyView.Initialize(container, repositoryInfo, null);
      this.historyView.OnDefaultStyleChanged(ServiceManager.VisualStyle);
    }

    private void OnSelectedRevisionsChanged(object sender, EventArgs e)
    {
      var revisions = historyView.GetSelectedRevisions(false);
      // A null result, no selection, or several selected revisions all disable Select and clear
      // SelectedRevision, so an earlier pick is not kept.
      if (revisions == null || revisions.Count() != 1)
      {
        btSelect.Enabled = false;
        SelectedRevision = null;
        return;
      }

      btSelect.Enabled = true;
      SelectedRevision = revisions.First();
    }    

    private void HelpClick(object sender, EventArgs e)
    {
      ShowHelp();
    }
  }
}
